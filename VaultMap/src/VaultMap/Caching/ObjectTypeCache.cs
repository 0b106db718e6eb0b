/*
 * Caches object type lookups from the vault's ObjectTypeOperations in the global cache, under keys
 * made of a prefix and an ID or alias. Resolving a type by alias first caches the alias-to-ID
 * mapping and then reuses the ID-keyed entry for the type itself. Since keys omit the vault,
 * entries filled through one vault are returned whichever vault is passed afterwards.
 */
using MFilesAPI;
using System;
using System.Runtime.Caching;

namespace VaultMap.Caching
{
    internal static class ObjectTypeCache
    {
        /// <summary>
        /// With these prefixes, type 3 sits under CacheObjectTypePrefix3, its admin data under
        /// CacheObjectTypeAdminPrefix3, and alias Y under CacheObjectTypeByAliasPrefixY.
        /// </summary>
        const string objTypePrefix = "CacheObjectTypePrefix";
        const string objTypeByAliasPrefix = "CacheObjectTypeByAliasPrefix";
        const string objTypeAdminPrefix = "CacheObjectTypeAdminPrefix";

        internal static ObjType GetObjectTypeFromCache(IVault vault, int objTypeID)
        {
            Func<ObjType> addDataFactory = () => { return vault.ObjectTypeOperations.GetObjectType(objTypeID); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{objTypePrefix}{objTypeID}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (ObjType)result;
        }

        internal static ObjType GetObjectTypeByAliasFromCache(IVault vault, string objTypeAlias)
        {
            Func<int> addDataFactory = () => { return vault.ObjectTypeOperations.GetObjectTypeIDByAlias(objTypeAlias); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{objTypeByAliasPrefix}{objTypeAlias}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return GetObjectTypeFromCache(vault, (int)result); // The cached int.
        }

        internal static int GetObjectTypeIDByAliasFromCache(IVault vault, string objTypeAlias)
        {
            Func<int> addDataFactory = () => { return vault.ObjectTypeOperations.GetObjectTypeIDByAlias(objTypeAlias); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            // The same key as in GetObjectTypeByAliasFromCache, so whichever method runs first
            // stores the ID that the other one then reads.
            var cacheKey = $"{objTypeByAliasPrefix}{objTypeAlias}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (int)result;
        }

        internal static ObjTypeAdmin GetObjectTypeAdminFromCache(IVault vault, int objTypeID)
        {
            Func<ObjTypeAdmin> addDataFactory = () => { return vault.ObjectTypeOperations.GetObjectTypeAdmin(objTypeID); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{objTypeAdminPrefix}{objTypeID}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (ObjTypeAdmin)result;
        }
    }
}
