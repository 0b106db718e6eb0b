/*
 * Builds M-Files search conditions: one matches a lookup-type property against an item ID, the
 * other excludes deleted objects.
 */
using System;
using VaultMap.Caching;
using VaultMap.Helpers;

namespace VaultMap.Search
{
    class MFilesSearchConditions
    {
        internal static MFilesAPI.SearchCondition LookupEqualCondition(int propDef, int lookupId)
        {
            // Reading the property definition goes through SystemVault.SingleInstance, so this
            // call may connect to or switch the vault first.
            var propDefType = PropertyCache.GetPropertyDefFromCache(SystemVault.SingleInstance, propDef).DataType;

            var c = new MFilesAPI.SearchCondition();
            c.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeEqual;
            c.Expression.DataPropertyValuePropertyDef = propDef;

            // Accepts only lookup, multi-select lookup and ACL properties; the value is stored
            // with the property's own data type.
            if (propDefType == MFilesAPI.MFDataType.MFDatatypeLookup || propDefType == MFilesAPI.MFDataType.MFDatatypeMultiSelectLookup || propDefType == MFilesAPI.MFDataType.MFDatatypeACL)
            {
                c.TypedValue.SetValue(propDefType, lookupId);
            }
            else
            {
                // Any other data type throws; the message labels the lookup ID as the object.
                throw new Exception(string.Format("Type not lookup for propdef {0} and object {1}", propDef, lookupId));
            }

            return c;
        }

        internal static MFilesAPI.SearchCondition NotDeletedCondition()
        {
            var c = new MFilesAPI.SearchCondition();
            c.ConditionType = MFilesAPI.MFConditionType.MFConditionTypeEqual;
            // Tests the deleted status flag rather than a property, and the condition matches when
            // that flag is false.
            c.Expression.DataStatusValueType = MFilesAPI.MFStatusType.MFStatusTypeDeleted;
            c.TypedValue.SetValue(MFilesAPI.MFDataType.MFDatatypeBoolean, false);

            return c;
        }
    }
}
