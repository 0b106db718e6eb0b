/*
 * Stores a class alias on an attribute; ID turns it into an object class ID through the shared
 * cache on every read.
 */
using System;
using MFilesAPI;

namespace VaultMap.Attributes
{
    public class ClassAliasAttribute : Attribute
    {
        public ClassAliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public int ID
        {
            get { return Caching.ObjectClassCache.GetObjectClassIDByAliasFromCache(Helpers.SystemVault.SingleInstance, Name); }
        }
    }
}
