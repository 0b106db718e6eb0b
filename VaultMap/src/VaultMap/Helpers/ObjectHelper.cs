/*
 * Maps model classes to vault objects by reflection. The ClassAlias attribute gives the class ID.
 * The class cache turns that ID into the object type that every lookup needs. PropertyAlias,
 * PropertyId and PropertyOption attributes tie model properties to property definitions and to the
 * object ID. Reads fetch the latest ObjVer, may reuse a cached model when UseObjectCaching is on,
 * and otherwise fill a new instance through GetPropertyValue. Writes build PropertyValues through
 * CreateAndAddPropertyValue, then create or check out, set the values and check in, and undo the
 * checkout on failure. Every method works on the shared SystemVault.SingleInstance.
 */
namespace VaultMap.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using MFilesAPI;
    using VaultMap.Attributes;
    using VaultMap.Caching;
    using VaultMap.Search;

    /// <summary>
    /// Helper class for Objects.
    /// </summary>
    internal static class ObjectHelper
    {
        /// <summary>
        /// Builds the ObjID from type and ID and asks the vault for the latest version. Any
        /// exception, such as a missing object, is swallowed and turned into null, so a null result
        /// is the only sign of failure.
        /// </summary>
        internal static ObjVer GetLatestObjVer(int objectType, int objectId)
        {
            var objID = new ObjID();

            objID.SetIDs(objectType, objectId);

            ObjVer returnObjVer = null;

            // GetLatestObjectVersion and DeleteObject test the result for null before using it.
            try
            {
                returnObjVer = SystemVault.SingleInstance.ObjectOperations.GetLatestObjVer(objID, true, false);
            }
            catch (Exception)
            {
                returnObjVer = null;
            }

            return returnObjVer;
        }

        /// <summary>
        /// Reads the class ID from the model's ClassAlias attribute. It returns null when the
        /// attribute is absent, so a model without it can never be loaded.
        /// </summary>
        internal static dynamic GetLatestObjectVersion(int objectId, Type modelType)
        {
            ClassAliasAttribute classAlias = modelType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                return null;
            }
            else
            {
                // The three-argument overload takes the class ID first, so objectId moves to the
                // second position here.
                int classID = classAlias.ID;

                return GetLatestObjectVersion(classID, objectId, modelType);
            }
        }

        /// <summary>
        /// Builds a new instance of modelType and fills each property marked with PropertyAlias or
        /// PropertyId from the object's current properties. A property marked with the ObjectID
        /// option receives objectId instead. Needs a public parameterless constructor on modelType.
        /// Returns null when the object cannot be found.
        /// </summary>
        internal static dynamic GetLatestObjectVersion(int classID, int objectId, Type modelType)
        {
            // The class definition supplies the object type, because an object ID is looked up
            // together with its object type.
            var classObjectType = ObjectClassCache.GetObjectClassFromCache(SystemVault.SingleInstance, classID);
            var objectType = classObjectType.ObjectType;

            // Get the actual version
            ObjVer objectVer = GetLatestObjVer(objectType, objectId);

            if (objectVer == null)
            {
                return null;
            }

            if (SystemVault.UseObjectCaching)
            {
                // The cache key is object type plus object ID, not the model type, so two model
                // classes mapped to the same object share one cache entry, which only the model
                // class it was made for takes.
                var objectCache = ObjectValueCache.GetObjectValueFromCache(objectType, objectId);

                // A cached entry is reused only when its version equals the latest one. For
                // example, cached version 3 against latest version 4 falls through, rebuilds the
                // model and replaces the entry below.
                if (objectCache != null)
                {
                    // If the versions and model classes are same, we can use the cached object
                    if (objectCache.Version == objectVer.Version && objectCache.ObjectValue.GetType() == modelType)
                    {
                        return objectCache.ObjectValue;
                    }
                }
            }

            // Get the properties of the object
            PropertyValues objectProperties = SystemVault.SingleInstance.ObjectPropertyOperations.GetProperties(objectVer, false);

            object returnObject = Activator.CreateInstance(modelType);

            foreach (PropertyInfo property in modelType.GetProperties())
            {
                // Attributes are matched by exact type, so a subclass of these attribute types
                // reaches none of the branches. Inherited attributes are included because of the
                // true argument.
                foreach (var attribute in property.GetCustomAttributes(true))
                {
                    Type attributeType = attribute.GetType();

                    if (attributeType == typeof(PropertyAliasAttribute))
                    {
                        var propertyAlias = attribute as PropertyAliasAttribute;

                        if (propertyAlias != null)
                        {
                            var propertyID = propertyAlias.ID;

                            // The runtime type of the value must be assignable to the property, or
                            // SetValue throws. For example, a multi-select lookup yields a
                            // List<int> and a lookup yields an int item ID.
                            dynamic propertyValue = GetPropertyValue(objectProperties, propertyID);

                            property.SetValue(returnObject, propertyValue);
                        }
                    }
                    else if (attributeType == typeof(PropertyIdAttribute))
                    {
                        var propertyId = attribute as PropertyIdAttribute;

                        if (propertyId != null)
                        {
                            var propertyID = propertyId.ID;

                            dynamic propertyValue = GetPropertyValue(objectProperties, propertyID);

                            property.SetValue(returnObject, propertyValue);
                        }
                    }
                    else if (attributeType == typeof(PropertyOptionAttribute))
                    {
                        var propertyOption = attribute as PropertyOptionAttribute;

                        if (propertyOption != null)
                        {
                            // Only the ObjectID option is acted on here, and the property receives
                            // objectId as an int. Other option values leave the property at its
                            // default.
                            if (propertyOption.PropertyOption == PropertyOption.ObjectID)
                            {
                                property.SetValue(returnObject, objectId);
                            }
                        }
                    }
                }
            }

            // The entry is written after every fetch, so it always holds the model built from the
            // newest version seen.
            if (SystemVault.UseObjectCaching)
            {
                ObjectValueCacheItem objectCache = new ObjectValueCacheItem()
                {
                    ObjectValue = returnObject,
                    Version = objectVer.Version
                };

                ObjectValueCache.AddObjectValueToCache(objectType, objectId, objectCache);
            }

            return returnObject;

        }

        /// <summary>
        /// Loads every non-deleted object of the model's class. A model without ClassAlias yields
        /// an empty list, while Search returns null in that case.
        /// </summary>
        internal static List<dynamic> GetLatestObjectVersionsByClass(Type modelType)
        {
            List<dynamic> returnList = new List<dynamic>();

            ClassAliasAttribute classAlias = modelType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                return returnList;
            }

            int classID = classAlias.ID;

            SearchConditions searchConditions = new SearchConditions();
            // Add with index -1 appends the condition, and the conditions in the collection must
            // all hold together.
            searchConditions.Add(-1, MFilesSearchConditions.LookupEqualCondition((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass, classID));
            searchConditions.Add(-1, MFilesSearchConditions.NotDeletedCondition());

            // The plain overload passes no result limit or timeout of its own, unlike the Ex call
            // in Search.
            var results = SystemVault.SingleInstance.ObjectSearchOperations.SearchForObjectsByConditions(searchConditions, MFSearchFlags.MFSearchFlagNone, true);

            // Vault result collections are indexed from 1, so the loop runs from 1 through Count
            // inclusive.
            for (int i = 1; i <= results.Count; i++)
            {
                var foundObject = results[i];
                var objectVer = foundObject.ObjVer;

                // Each hit costs another latest-version lookup and a property fetch. An entry can
                // be null if the object cannot be found at load time.
                returnList.Add(GetLatestObjectVersion(classID, objectVer.ID, modelType));
            }

            return returnList;
        }

        /// <summary>
        /// Restricts the search to the model's class and to non-deleted objects, then adds the
        /// caller's conditions. Returns null when the model has no ClassAlias.
        /// </summary>
        internal static List<dynamic> Search(Type modelType, SearchConditions searchConditions)
        {
            ClassAliasAttribute classAlias = modelType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                return null;
            }

            int classID = classAlias.ID;

            SearchConditions classSearchConditons = new SearchConditions();
            classSearchConditons.Add(-1, MFilesSearchConditions.LookupEqualCondition((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass, classID));
            classSearchConditons.Add(-1, MFilesSearchConditions.NotDeletedCondition());

            // The caller's conditions are appended after the class and not-deleted conditions, so
            // they narrow the result and can never widen it past the class.
            foreach (SearchCondition condition in searchConditions)
            {
                classSearchConditons.Add(-1, condition);
            }

            // The Ex overload adds a maximum result count of 500 and a search timeout of 60
            // seconds, so at most 500 objects are loaded.
            var results = SystemVault.SingleInstance.ObjectSearchOperations.SearchForObjectsByConditionsEx(classSearchConditons, MFSearchFlags.MFSearchFlagNone, true, 500, 60);

            var returnList = new List<dynamic>();

            for (int i = 1; i <= results.Count; i++)
            {
                var foundObject = results[i];
                var objectVer = foundObject.ObjVer;

                returnList.Add(GetLatestObjectVersion(classID, objectVer.ID, modelType));
            }

            return returnList;
        }

        /// <summary>
        /// Writes the model to the vault and returns the object ID, or -1 if the model has no
        /// ClassAlias. Only PropertyAlias properties are written, and PropertyId properties are
        /// ignored.
        /// </summary>
        internal static int SaveObject(bool createNewObject, object objectToSave)
        {
            Type objectType = objectToSave.GetType();

            ClassAliasAttribute classAlias = objectType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                return -1;
            }

            int classID = classAlias.ID;
            int objectID = -1;

            var propVals = new PropertyValues();

            // New objects need their class set. A PropertyAlias that maps the class definition
            // later replaces this value, because CreateAndAddPropertyValue removes earlier entries
            // for the same definition.
            if (createNewObject)
            {
                propVals = CreateAndAddPropertyValue((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass, classID, propVals);
            }

            // When updating, the ID is read from a property that carries PropertyOption, whatever
            // its option value. If several properties carry it, the last one enumerated wins.
            foreach (PropertyInfo property in objectType.GetProperties())
            {
                foreach (var attribute in property.GetCustomAttributes(true))
                {
                    var propertyAlias = attribute as PropertyAliasAttribute;

                    if (propertyAlias != null)
                    {
                        var propertyID = propertyAlias.ID;

                        // Get the value
                        dynamic propertyValue = property.GetValue(objectToSave);

                        // If type is multiselectlookup, check if property value is null -> if it's make it empty array instead
                        PropertyDef propDef = PropertyCache.GetPropertyDefFromCache(SystemVault.SingleInstance, propertyID);

                        // The empty array becomes an empty Lookups collection in
                        // CreateAndAddPropertyValue, not a NULL value.
                        if (propDef.DataType == MFDataType.MFDatatypeMultiSelectLookup)
                        {
                            if (propertyValue == null) propertyValue = new int[0];
                        }

                        // Create the property value
                        propVals = CreateAndAddPropertyValue(propertyID, propertyValue, propVals);
                    }

                    // The cast needs an int property; any other property type throws
                    // InvalidCastException here.
                    if (!createNewObject && attribute is PropertyOptionAttribute)
                    {
                        objectID = (int)property.GetValue(objectToSave);
                    }
                }
            }

            // Get the object type
            var classObjectType = ObjectClassCache.GetObjectClassFromCache(SystemVault.SingleInstance, classID);
            var objectMFilesType = classObjectType.ObjectType;

            ObjVer objectVer = null;

            // The new object comes back checked out, so CheckIn has to follow before the version
            // is final.
            if (createNewObject)
            {
                objectVer = SystemVault.SingleInstance.ObjectOperations.CreateNewObject(objectMFilesType, propVals).ObjVer;

                // If check-in fails, the checkout is undone so the new object is not left checked
                // out.
                try
                {
                    objectVer = SystemVault.SingleInstance.ObjectOperations.CheckIn(objectVer).ObjVer;
                }
                catch (Exception)
                {
                    SystemVault.SingleInstance.ObjectOperations.UndoCheckout(objectVer);
                    throw;
                }
            }
            else
            {
                // The latest version is fetched only to get the ObjID for CheckOut. Its result is
                // used without a null check.
                objectVer = GetLatestObjVer(objectMFilesType, objectID);

                // CheckOut runs before the try block, so a failed checkout has nothing to undo.
                objectVer = SystemVault.SingleInstance.ObjectOperations.CheckOut(objectVer.ObjID).ObjVer;

                try
                {
                    objectVer = SystemVault.SingleInstance.ObjectPropertyOperations.SetProperties(objectVer, propVals).ObjVer;

                    objectVer = SystemVault.SingleInstance.ObjectOperations.CheckIn(objectVer).ObjVer;
                }
                catch (Exception ex)
                {
                    SystemVault.SingleInstance.ObjectOperations.UndoCheckout(objectVer);
                    throw ex;
                }
            }

            return objectVer.ID;
        }

        /// <summary>
        /// Updates several objects of one model type with batch calls: a single checkout, a single
        /// property set and a single check-in. The dictionary key is the object ID, and each value
        /// must be an instance of modelType for GetValue to work. Throws when the model has no
        /// ClassAlias.
        /// </summary>
        internal static void UpdateObjects(Dictionary<int, object> objectsToSaveByID, Type modelType)
        {
            ClassAliasAttribute classAlias = modelType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                throw new Exception("Class doesn't have defined alias.");
            }

            int classID = classAlias.ID;

            var objVers = new ObjVers();
            var propValsOfObjects = new SetPropertiesParamsOfMultipleObjects();

            // Keyed by object ID so that each checked-out ObjVer below can find its own values.
            // The dictionary keys guarantee one entry per ID.
            Dictionary<int, PropertyValues> propValsByObjID = new Dictionary<int, PropertyValues>();

            // The PropertyValues are built per object before anything is checked out, so a mapping
            // error here leaves every object untouched.
            foreach (var objectKeyValue in objectsToSaveByID)
            {
                PropertyValues updateObjPropVals = new PropertyValues();

                foreach (PropertyInfo property in modelType.GetProperties())
                {
                    foreach (var attribute in property.GetCustomAttributes(true))
                    {
                        var propertyAlias = attribute as PropertyAliasAttribute;

                        if (propertyAlias != null)
                        {
                            var propertyID = propertyAlias.ID;

                            // Get the value
                            dynamic propertyValue = property.GetValue(objectKeyValue.Value);

                            // If type is multiselectlookup, check if property value is null -> if it's make it empty array instead
                            PropertyDef propDef = PropertyCache.GetPropertyDefFromCache(SystemVault.SingleInstance, propertyID);

                            if (propDef.DataType == MFDataType.MFDatatypeMultiSelectLookup)
                            {
                                if (propertyValue == null) propertyValue = new int[0];
                            }

                            // Create the property value
                            updateObjPropVals = CreateAndAddPropertyValue(propertyID, propertyValue, updateObjPropVals);
                        }
                    }
                }

                var objectClassObjectType = ObjectClassCache.GetObjectClassFromCache(SystemVault.SingleInstance, classID);
                var objectObjectType = objectClassObjectType.ObjectType;

                // The key is used as the object ID, and no ID property inside the model is read
                // here.
                ObjVer updObjVer = GetLatestObjVer(objectObjectType, objectKeyValue.Key);

                objVers.Add(-1, updObjVer);

                // Adding to the dictionary throws if the same ObjVer ID comes back twice.
                propValsByObjID.Add(updObjVer.ID, updateObjPropVals);
            }

            // Checkout
            objVers = SystemVault.SingleInstance.ObjectOperations.CheckOutMultipleObjects(objVers.GetAllDistinctObjIDs()).GetAsObjVers();

            // The checked-out ObjVers carry new version numbers, so the values are matched by
            // object ID and not by the ObjVers built earlier.
            for (int i = 1; i <= objVers.Count; i++)
            {
                var objVer = objVers[i];
                var setPropParams = new SetPropertiesParams();

                setPropParams.ObjVer = objVer;
                // The matching above holds because all objects share one object type, so the ID
                // alone identifies each object.
                setPropParams.PropertyValuesToSet = propValsByObjID[objVer.ID];

                propValsOfObjects.Add(-1, setPropParams);
            }

            // If setting or check-in fails, the checkouts are undone so no object is left checked
            // out.
            try
            {
                // Update
                SystemVault.SingleInstance.ObjectPropertyOperations.SetPropertiesOfMultipleObjects(propValsOfObjects);

                // Checkin
                objVers = SystemVault.SingleInstance.ObjectOperations.CheckInMultipleObjects(objVers).GetAsObjVers();
            }
            catch (Exception)
            {
                // On failure every version in objVers has its checkout undone before the exception
                // is rethrown.
                foreach (ObjVer objVer in objVers)
                {
                    SystemVault.SingleInstance.ObjectOperations.UndoCheckout(objVer);
                }
                throw;
            }
        }

        /// <summary>
        /// Takes the ID from the PropertyOption property and the object type from the class. If the
        /// object cannot be found, the method returns and nothing is deleted.
        /// </summary>
        internal static void DeleteObject(object objectToDelete)
        {
            var objectID = GetObjectID(objectToDelete);

            var objVer = GetLatestObjVer(GetObjectType(objectToDelete), objectID);

            // GetLatestObjVer returns null on any failure, so a missing object is skipped
            // silently.
            if (objVer != null)
            {
                SystemVault.SingleInstance.ObjectOperations.DeleteObject(objVer.ObjID);
            }
        }

        /// <summary>
        /// Reads one property from an object's values and substitutes a typed default when the
        /// value is empty. Negative definition IDs yield null. The data type comes straight from
        /// the vault here, while writes use PropertyCache.
        /// </summary>
        internal static dynamic GetPropertyValue(PropertyValues propVals, int propDefId)
        {
            dynamic propValue = null;

            // For example, a definition ID of -1 returns null before the vault is asked anything.
            if (propDefId < 0)
            {
                return propValue;
            }

            // Get the datatype
            MFDataType propDefDataType = MFDataType.MFDatatypeUninitialized;

            PropertyValue propVal = null;

            // A failure at any step leaves propValue null. If GetPropertyDef itself failed, the
            // data type stays uninitialized and the switch below throws "Unhandled type".
            try
            {
                propDefDataType = SystemVault.SingleInstance.PropertyDefOperations.GetPropertyDef(propDefId).DataType;

                propVal = propVals.SearchForProperty(propDefId);
                propVal.PropertyDef = propDefId;

                propValue = propVal.TypedValue.Value;
            }
            catch (System.Exception)
            {
                propValue = null;
            }

            // find the datatype of the property, so we can find out the type of value to get
            switch (propDefDataType)
            {
                // Empty values arrive either as null or as DBNull, so each scalar case tests both.
                // For example, an unset Boolean becomes false.
                case MFDataType.MFDatatypeBoolean:
                    if (propValue == null || System.DBNull.Value.Equals(propValue))
                    {
                        propValue = false;
                    }
                    break;
                case MFDataType.MFDatatypeInteger:
                case MFDataType.MFDatatypeInteger64:
                    if (propValue == null || System.DBNull.Value.Equals(propValue))
                    {
                        propValue = 0;
                    }
                    break;
                // An empty floating value becomes the int 0, not a double, so the target property
                // must accept that value.
                case MFDataType.MFDatatypeFloating:
                    if (propValue == null || System.DBNull.Value.Equals(propValue))
                    {
                        propValue = 0;
                    }
                    break;
                case MFDataType.MFDatatypeText:
                case MFDataType.MFDatatypeMultiLineText:
                    if (propValue == null || System.DBNull.Value.Equals(propValue))
                    {
                        propValue = "";
                    }
                    break;
                // Empty date and time values of all four date types become DateTime.MinValue.
                case MFDataType.MFDatatypeDate:
                case MFDataType.MFDatatypeTime:
                case MFDataType.MFDatatypeTimestamp:
                case MFDataType.MFDatatypeFILETIME:
                    if (propValue == null || System.DBNull.Value.Equals(propValue))
                    {
                        propValue = DateTime.MinValue;
                    }
                    break;
                // Returns the item ID of the single lookup. A missing or empty value throws inside
                // the try and yields -1.
                case MFDataType.MFDatatypeLookup:
                case MFDataType.MFDatatypeACL:
                    try
                    {
                        propValue = propVal.TypedValue.GetValueAsLookup().Item;
                    }
                    catch (Exception)
                    {
                        propValue = -1;
                    }

                    break;
                // Returns a List<int> of item IDs. It is empty when the property is missing or
                // NULL, because the enumeration throws and the catch resets the list.
                case MFDataType.MFDatatypeMultiSelectLookup:
                    List<int> value = new List<int>();

                    // When propVal is null the check short-circuits, and the following try then
                    // fails and is caught, so the result is still an empty list.
                    if (propVal == null || propVal.TypedValue.IsNULL())
                    {
                        value = new List<int>();
                    }

                    try
                    {
                        value = new List<int>();

                        foreach (Lookup item in propVal.TypedValue.GetValueAsLookups())
                        {
                            value.Add(item.Item);
                        }
                    }
                    catch (Exception)
                    {
                        value = new List<int>();
                    }

                    propValue = value;

                    break;
                // Any data type without a case, such as an uninitialized one from a failed
                // definition lookup, throws here.
                default:
                    throw new System.Exception("Unhandled type: " + propDefDataType.ToString());
            }

            return propValue;
        }

        /// <summary>
        /// Builds a typed PropertyValue for one definition and adds it to propVals, creating the
        /// collection if it is null. The collection is returned, so callers assign the result back.
        /// </summary>
        internal static PropertyValues CreateAndAddPropertyValue(int propDefId, dynamic value, PropertyValues propVals)
        {
            if (propVals == null)
            {
                propVals = new PropertyValues();
            }

            // The data type comes from PropertyCache and decides how value is converted.
            MFDataType propDefDataType = PropertyCache.GetPropertyDefFromCache(SystemVault.SingleInstance, propDefId).DataType;

            // Get the value
            PropertyValue propVal = new PropertyValue();
            propVal.PropertyDef = propDefId;

            switch (propDefDataType)
            {
                case MFDataType.MFDatatypeBoolean:
                    if (value != null)
                    {
                        propVal.TypedValue.SetValue(propDefDataType, value);
                    }
                    else
                    {
                        propVal.TypedValue.SetValueToNULL(propDefDataType);
                    }
                    break;
                // Numbers never become NULL: a null integer or floating value is written as 0.
                case MFDataType.MFDatatypeInteger:
                case MFDataType.MFDatatypeInteger64:
                    if (value != null)
                    {
                        propVal.TypedValue.SetValue(propDefDataType, value);
                    }
                    else
                    {
                        propVal.TypedValue.SetValue(propDefDataType, 0);
                    }
                    break;
                case MFDataType.MFDatatypeFloating:
                    if (value != null)
                    {
                        propVal.TypedValue.SetValue(propDefDataType, value);
                    }
                    else
                    {
                        propVal.TypedValue.SetValue(propDefDataType, 0);
                    }
                    break;
                case MFDataType.MFDatatypeText:
                case MFDataType.MFDatatypeMultiLineText:
                    if (value != null)
                    {
                        propVal.TypedValue.SetValue(propDefDataType, value);
                    }
                    else
                    {
                        propVal.TypedValue.SetValueToNULL(propDefDataType);
                    }
                    break;
                case MFDataType.MFDatatypeDate:
                case MFDataType.MFDatatypeTime:
                case MFDataType.MFDatatypeTimestamp:
                case MFDataType.MFDatatypeFILETIME:
                    if (value != null)
                    {
                        propVal.TypedValue.SetValue(propDefDataType, value);
                    }
                    else
                    {
                        propVal.TypedValue.SetValueToNULL(propDefDataType);
                    }
                    break;
                // Only positive IDs become a lookup. For example, 5 sets item 5, while 0, -1 or
                // null clear the property to NULL.
                case MFDataType.MFDatatypeLookup:
                case MFDataType.MFDatatypeACL:
                    // "value" is assumed to be the list item id of the lookup object
                    int lookupID = -1;

                    // The value must be castable to int, or the cast throws.
                    if (value != null)
                    {
                        lookupID = (int)value;
                    }

                    if (lookupID > 0)
                    {
                        Lookup lookupVariable = new Lookup();

                        lookupVariable.Item = (int)value;

                        propVal.TypedValue.SetValueToLookup(lookupVariable);
                    }
                    else
                    {
                        propVal.TypedValue.SetValueToNULL(propDefDataType);
                    }
                    break;
                // Any IEnumerable value gives one lookup per element, with each element cast to
                // int. An empty collection gives an empty Lookups, while null gives NULL.
                case MFDataType.MFDatatypeMultiSelectLookup:
                    // "value" is assumed to be an array/queue/list/etc which contains the item id of listitems
                    if (value != null)
                    {
                        Lookups lookupArray = new Lookups();

                        if (value is System.Collections.IEnumerable)
                        {
                            foreach (var item in value)
                            {
                                Lookup itemLookup = new Lookup();

                                int lookupItemId = (int)item;

                                itemLookup.Item = lookupItemId;

                                lookupArray.Add(-1, itemLookup);
                            }
                        }
                        else
                        {
                            // A single non-enumerable value is turned into a one-item lookup list
                            // through Convert.ToInt32.
                            Lookup itemLookup = new Lookup();

                            dynamic lookupItemId = Convert.ToInt32(value);

                            itemLookup.Item = lookupItemId;

                            lookupArray.Add(-1, itemLookup);
                        }

                        propVal.TypedValue.SetValueToMultiSelectLookup(lookupArray);
                    }
                    else
                    {
                        propVal.TypedValue.SetValueToNULL(propDefDataType);
                    }
                    break;
                default:
                    throw new System.Exception("Create PropertyValue failed for: PropDef" + propDefId.ToString() + " DataType: " + propDefDataType.ToString());
            }

            // Add the property to propertyvalues
            int indexOfProp = 999;

            // Removes every existing entry for the same definition before the append, so each
            // definition appears once and the latest call wins.
            do
            {
                indexOfProp = propVals.IndexOf(propVal.PropertyDef);

                if (indexOfProp > -1)
                {
                    propVals.Remove(indexOfProp);
                }
            } while (indexOfProp > -1);


            // Index -1 appends the new value at the end.
            propVals.Add(-1, propVal);

            return propVals;
        }

        /// <summary>
        /// Retrieves the ID of the object from the property marked with the property option attribute.
        /// </summary>
        private static int GetObjectID(object objectToProcess)
        {
            // -1 is returned when the model has no ClassAlias or no property with PropertyOption.
            var returnObjID = -1;
            var objectType = objectToProcess.GetType();

            ClassAliasAttribute classAlias = objectType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                return returnObjID;
            }

            // The first property carrying PropertyOption is used, whatever its option value, and
            // its value must be an int.
            foreach (PropertyInfo property in objectType.GetProperties())
            {
                PropertyOptionAttribute propertyOption = property.GetCustomAttribute(typeof(PropertyOptionAttribute)) as PropertyOptionAttribute;
                if (propertyOption != null)
                {
                    returnObjID = (int)property.GetValue(objectToProcess);
                    break;
                }
            }

            return returnObjID;
        }

        /// <summary>
        /// Finds the object type through the class cache. Returns -1 when the model has no
        /// ClassAlias.
        /// </summary>
        private static int GetObjectType(object objectToProcess)
        {
            var returnObjType = -1;
            var objectType = objectToProcess.GetType();

            ClassAliasAttribute classAlias = objectType.GetCustomAttribute(typeof(ClassAliasAttribute)) as ClassAliasAttribute;

            if (classAlias == null)
            {
                return returnObjType;
            }

            int classID = classAlias.ID;

            // Get the object type
            var classObjectType = ObjectClassCache.GetObjectClassFromCache(SystemVault.SingleInstance, classID);
            // This is the same class-to-object-type lookup that the load and save paths perform.
            returnObjType = classObjectType.ObjectType;

            return returnObjType;
        }
    }
}
