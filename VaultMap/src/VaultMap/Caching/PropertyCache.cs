/*
 * Caches property definition lookups from the vault's PropertyDefOperations in the global cache,
 * under a prefix followed by an ID or alias. An alias goes first to an alias-to-ID entry, which
 * both alias methods share, and the definition is then read through its ID entry, so one
 * definition is stored once whether it was reached by ID or by alias. Keys leave out the vault, so
 * one vault's entries answer calls that pass any other vault.
 */
using MFilesAPI;
using System;

namespace VaultMap.Caching
{
    internal static class PropertyCache
    {
        // We need to use a slightly different cache key for property IDs by alias.
        const string propDefPrefix = "CachePropertyPrefix";
        const string propDefByAliasPrefix = "CachePropertyByAliasPrefix";
        const string propDefAdminPrefix = "CachePropertyAdminPrefix";

        internal static PropertyDef GetPropertyDefFromCache(IVault vault, int propDefID)
        {
            Func<PropertyDef> addDataFactory = () => { return vault.PropertyDefOperations.GetPropertyDef(propDefID); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{propDefPrefix}{propDefID}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (PropertyDef)result;
        }

        internal static PropertyDef GetPropertyDefByAliasFromCache(IVault vault, string propDefAlias)
        {
            Func<int> addDataFactory = () => { return vault.PropertyDefOperations.GetPropertyDefIDByAlias(propDefAlias); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{propDefByAliasPrefix}{propDefAlias}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);

            // For alias Z mapped to 25, this reads CachePropertyByAliasPrefixZ and then
            // CachePropertyPrefix25.
            return GetPropertyDefFromCache(vault, (int)result);
        }

        internal static int GetPropertyDefIDByAliasFromCache(IVault vault, string propDefAlias)
        {
            Func<int> addDataFactory = () => { return vault.PropertyDefOperations.GetPropertyDefIDByAlias(propDefAlias); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            var cacheKey = $"{propDefByAliasPrefix}{propDefAlias}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);

            // The entry comes back as a boxed object, and the cast unboxes it to the int the
            // factory returned.
            return (int)result;
        }

        internal static PropertyDefAdmin GetPropertyDefAdminFromCache(IVault vault, int propDefID)
        {
            Func<PropertyDefAdmin> addDataFactory = () => { return vault.PropertyDefOperations.GetPropertyDefAdmin(propDefID); };
            var cachePolicy = CachePolicyFactory.GetCachePolicy();
            // Admin data for property 25 goes under CachePropertyAdminPrefix25, apart from the
            // plain definition under CachePropertyPrefix25.
            var cacheKey = $"{propDefAdminPrefix}{propDefID}";
            var result = GlobalCache.SingleInstance.GetOrAdd(cacheKey, addDataFactory, cachePolicy);
            return (PropertyDefAdmin)result;
        }
    }
}
