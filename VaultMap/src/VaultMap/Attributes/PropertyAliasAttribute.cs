/*
 * Marks a member with a property alias. Each read of ID looks the alias up in the property cache
 * of the shared system vault.
 */
using System;

namespace VaultMap.Attributes
{
  public class PropertyAliasAttribute : Attribute
  {
    public PropertyAliasAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; set; }

    public int ID
    {
      get
      {
        return VaultMap.Caching.PropertyCache.GetPropertyDefIDByAliasFromCache(VaultMap.Helpers.SystemVault.SingleInstance, Name);
      }
    }
  }
}
