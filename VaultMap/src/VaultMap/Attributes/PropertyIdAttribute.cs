/*
 * Marks a member with a fixed property definition ID that needs no vault lookup.
 */
using System;

namespace VaultMap.Attributes
{
  public class PropertyIdAttribute : Attribute
  {
    public PropertyIdAttribute(int id)
    {
      _id = id;
    }

    private int _id { get; set; }

    public int ID
    {
      get
      {
        return _id;
      }
    }
  }
}
