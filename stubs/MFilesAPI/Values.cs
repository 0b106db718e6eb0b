// Stand-in for the vault server's client API (there is no COM and no server here): property
// values, which keep the CLR type they were set with.
using System;
using System.Collections.Generic;

namespace MFilesAPI
{
	public enum MFBuiltInPropertyDef
	{
		MFBuiltInPropertyDefClass = 100,
	}

	public class PropertyValues : VaultCollection<PropertyValue>
	{
		/// <summary>
		/// The 1-based index of the value of the property definition, or -1.
		/// </summary>
		public int IndexOf(int PropertyDef)
		{
			int index = Items.FindIndex(x => x.PropertyDef == PropertyDef);
			return index < 0 ? -1 : index + 1;
		}

		public void Remove(int Index)
		{
			Items.RemoveAt(Index - 1);
		}

		/// <summary>
		/// Throws when the property definition has no value here.
		/// </summary>
		public PropertyValue SearchForProperty(int PropertyDef)
		{
			int index = IndexOf(PropertyDef);
			if (index < 0)
				throw new ArgumentException($"No value of property {PropertyDef}.");

			return this[index];
		}

		internal PropertyValues Copy()
		{
			var result = new PropertyValues();
			foreach (PropertyValue propertyValue in this)
			{
				var copy = new PropertyValue { PropertyDef = propertyValue.PropertyDef };
				copy.TypedValue.SetValue(propertyValue.TypedValue.DataType, propertyValue.TypedValue.Value);
				result.Add(-1, copy);
			}

			return result;
		}
	}

	public class PropertyValue
	{
		public int PropertyDef { get; set; }

		public TypedValue TypedValue { get; } = new TypedValue();

		/// <summary>
		/// The same typed value as TypedValue.
		/// </summary>
		public TypedValue Value
		{
			get { return TypedValue; }
		}
	}

	public class TypedValue
	{
		internal MFDataType DataType { get; private set; }

		/// <summary>
		/// As it was set, or null when it is NULL.
		/// </summary>
		public object Value { get; private set; }

		public void SetValue(MFDataType DataType, object Value)
		{
			this.DataType = DataType;
			this.Value = Value;
		}

		public void SetValueToNULL(MFDataType DataType)
		{
			SetValue(DataType, null);
		}

		public void SetValueToLookup(Lookup Value)
		{
			SetValue(MFDataType.MFDatatypeLookup, Value);
		}

		public void SetValueToMultiSelectLookup(Lookups Value)
		{
			SetValue(MFDataType.MFDatatypeMultiSelectLookup, Value);
		}

		public bool IsNULL()
		{
			return Value == null;
		}

		/// <summary>
		/// Throws when the value is NULL or of another data type.
		/// </summary>
		public Lookup GetValueAsLookup()
		{
			if (DataType != MFDataType.MFDatatypeLookup || Value == null)
				throw new InvalidOperationException("The value is not a lookup.");

			return Value as Lookup ?? new Lookup { Item = Convert.ToInt32(Value) };
		}

		public Lookups GetValueAsLookups()
		{
			if (DataType != MFDataType.MFDatatypeMultiSelectLookup)
				throw new InvalidOperationException("The value is not a multi-select lookup.");

			var result = new Lookups();
			LookupItems().ForEach(x => result.Add(-1, new Lookup { Item = x }));
			return result;
		}

		/// <summary>
		/// The item IDs of a Lookup, of Lookups, or of an item ID set with SetValue.
		/// </summary>
		internal List<int> LookupItems()
		{
			if (Value is Lookups lookups)
				return lookups.Items.ConvertAll(x => x.Item);
			if (Value is Lookup lookup)
				return new List<int> { lookup.Item };

			return Value == null ? new List<int>() : new List<int> { Convert.ToInt32(Value) };
		}
	}

	public class Lookup
	{
		public int Item { get; set; }
	}

	public class Lookups : VaultCollection<Lookup>
	{
	}
}
