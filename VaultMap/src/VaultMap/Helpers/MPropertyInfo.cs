/*
 * Holds a property alias and resolves its ID and data type through the property cache on each
 * read.
 */
using VaultMap.Caching;

namespace VaultMap.Helpers
{
    public class MPropertyInfo
    {
        public MPropertyInfo(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; set; }
        public int ID
        {
            get { return PropertyCache.GetPropertyDefIDByAliasFromCache(SystemVault.SingleInstance, Alias); }
        }

        public int DataType
        {
            // Reads ID first, then the cached definition for that ID.
            get { return (int)(PropertyCache.GetPropertyDefFromCache(SystemVault.SingleInstance, ID).DataType); }
        }
    }
}
