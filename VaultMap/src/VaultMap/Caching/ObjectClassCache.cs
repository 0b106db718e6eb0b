/*
 * Caches object class lookups from the vault's ClassOperations in the global cache, each under a
 * string key made of a prefix and an ID or alias. An alias is cached as an alias-to-ID entry that
 * both alias methods share, and the class is then fetched through its ID entry. Keys hold no vault
 * identity, so an entry read through one vault is returned for any vault passed later.
 */
using MFilesAPI;
using System;
using System.Runtime.Caching;

namespace VaultMap.Caching
{
    internal static class ObjectClassCache
    {
        /// <summary>
        /// Distinct prefixes keep the three kinds of entry apart: class 7 is stored under
        /// CacheObjectClassPrefix7 and its admin data under CacheObjectClassAdminPrefix7.
        /// </summary>
        const string objectClassPrefix = "CacheObjectClassPrefix";
        const string objectClassByAliasPrefix = "CacheObjectClassByAliasPrefix";
        const string objectClassAdminPrefix = "CacheObjectClassAdminPrefix";

        internal static ObjectClass GetObjectClassFromCache(IVault vault, int objectClassID)
        {
            Func<ObjectClass> addDataFactory = () => { return vault.ClassOperations.GetObjectClass(objectClassID); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{objectClassPrefix}{objectClassID}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (ObjectClass)result;
        }

        internal static ObjectClass GetObjectClassByAliasFromCache(IVault vault, string objectClassAlias)
        {
            Func<int> addDataFactory = () => { return vault.ClassOperations.GetObjectClassIDByAlias(objectClassAlias); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = objectClassByAliasPrefix + objectClassAlias;
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            // One call uses two entries: alias X reads CacheObjectClassByAliasPrefixX, holding an
            // int such as 12, then CacheObjectClassPrefix12, holding the class.
            return GetObjectClassFromCache(vault, (int)result);
        }

        internal static int GetObjectClassIDByAliasFromCache(IVault vault, string objectClassAlias)
        {
            Func<int> addDataFactory = () => { return vault.ClassOperations.GetObjectClassIDByAlias(objectClassAlias); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = objectClassByAliasPrefix + objectClassAlias;
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (int)result;
        }

        internal static ObjectClassAdmin GetObjectClassAdminFromCache(IVault vault, int objectClassID)
        {
            Func<ObjectClassAdmin> addDataFactory = () => { return vault.ClassOperations.GetObjectClassAdmin(objectClassID); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{objectClassAdminPrefix}{objectClassID}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (ObjectClassAdmin)result;
        }

    }
}
