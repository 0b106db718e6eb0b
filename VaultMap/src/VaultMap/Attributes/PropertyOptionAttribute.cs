/*
 * Tags a member with a PropertyOption. ObjectID, its only value, is 1, so the default of 0 matches
 * no option.
 */
using System;

namespace VaultMap.Attributes
{
  public class PropertyOptionAttribute : Attribute
  {
    public PropertyOptionAttribute(PropertyOption propertyOption)
    {
      this.PropertyOption = propertyOption;
    }

    public PropertyOption PropertyOption { get; set; }
  }

  public enum PropertyOption
  {
    ObjectID = 1
  }
}
