/*
 * Wraps MemoryCache.Default, so any CacheService instance reads and writes one process-wide store,
 * and supplies the single expiry policy its callers use. GetOrAdd reads a key, runs the factory
 * only on a miss, stores the result and reads the key again.
 */
using MFilesAPI;
using System;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace VaultMap.Caching
{
    internal static class CachePolicyFactory
    {
        internal static CacheItemPolicy GetCachePolicy()
        {
            // Sliding expiry means an entry stays as long as it is read at least once every 365
            // days, unless it is removed sooner.
            return new CacheItemPolicy
            {
                SlidingExpiration = TimeSpan.FromDays(365),
            };
        }
    }

    internal class CacheService
    {
        internal dynamic Get<T>(string cacheKey)
        {
            return MemoryCache.Default.Get(cacheKey, null);
        }

        internal void Add(string cacheKey, object cacheData, CacheItemPolicy cacheItemPolicy)
        {
            MemoryCache.Default.Add(cacheKey, cacheData, cacheItemPolicy, null);
        }

        internal void Remove(string cacheKey)
        {
            MemoryCache.Default.Remove(cacheKey, null);
        }

        /// <summary>
        /// Removes every entry, as the entries of one vault do not hold for another.
        /// </summary>
        internal void Clear()
        {
            foreach (var item in MemoryCache.Default)
            {
                Remove(item.Key);
            }
        }

        internal dynamic GetOrAdd<T>(string cacheKey, Func<T> addDataFactory, CacheItemPolicy cacheItemPolicy)
        {
            if (Get<T>(cacheKey) == null)
            {
                T result = addDataFactory();
                Add(cacheKey, result, cacheItemPolicy);
            }

            // Returns what is stored rather than result, so if another caller added the key in
            // between, its entry is what comes back.
            return Get<T>(cacheKey);
        }
    }
}
