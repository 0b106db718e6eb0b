/*
 * Stores per-object values in the global cache, keyed by object type and object ID. Lookups only
 * read, returning null on a miss, and nothing here fetches from a vault.
 */
using MFilesAPI;
using System;
using System.Runtime.Caching;

namespace VaultMap.Caching
{
    internal static class ObjectValueCache
    {
        const string objValuePrefix = "CacheObjectValuePrefix";

        internal static ObjectValueCacheItem GetObjectValueFromCache(int objTypeID, int objectID)
        {
            var cacheKey = $"{objValuePrefix}-{objTypeID}-{objectID}";
            var result = GlobalCache.SingleInstance.Get<ObjectValueCacheItem>(cacheKey);
            return (ObjectValueCacheItem)result;
        }

        internal static void AddObjectValueToCache(int objTypeID, int objectID, ObjectValueCacheItem objectValue)
        {
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            // Type 0 and object 42 give CacheObjectValuePrefix-0-42; MemoryCache.Add keeps an
            // existing entry, so re-adding the same object does not replace it.
            var cacheKey = $"{objValuePrefix}-{objTypeID}-{objectID}";
            GlobalCache.SingleInstance.Add(cacheKey, objectValue, cachePolicy);
        }

    }

    internal class ObjectValueCacheItem
    {
        internal object ObjectValue { get; set; }
        internal int Version { get; set; }
    }

}
