// Stand-in for the vault server's client API (there is no COM and no server here): search
// conditions, evaluated against the latest version of each object of the vault.
using System;
using System.Collections;
using System.Linq;

namespace MFilesAPI
{
	public class VaultObjectSearchOperations : IVaultObjectSearchOperations
	{
		private readonly Vault vault;

		internal VaultObjectSearchOperations(Vault vault)
		{
			this.vault = vault;
		}

		public ObjectSearchResults SearchForObjectsByConditions(SearchConditions SearchConditions, MFSearchFlags SearchFlags, bool SortResults)
		{
			return SearchForObjectsByConditionsEx(SearchConditions, SearchFlags, SortResults, int.MaxValue);
		}

		/// <summary>
		/// The objects that meet every condition, in the order they were made; the flags, sorting
		/// and timeout change nothing here.
		/// </summary>
		public ObjectSearchResults SearchForObjectsByConditionsEx(SearchConditions SearchConditions, MFSearchFlags SearchFlags, bool SortResults, int MaxResultCount = 500, int SearchTimeoutInSeconds = 60)
		{
			var result = new ObjectSearchResults();
			var found = vault.Objects.Where(x => SearchConditions.All(c => c.IsMet(x.Value.Versions.Last(), x.Value.Deleted)));
			foreach (var item in found.Take(MaxResultCount))
			{
				result.Add(-1, new ObjectVersion(new ObjVer(item.Key.Type, item.Key.ID, item.Value.Versions.Count)));
			}

			return result;
		}
	}

	public class Expression
	{
		private int propertyDef;

		/// <summary>
		/// Null while the expression is on a property value.
		/// </summary>
		private MFStatusType? statusType;

		public int DataPropertyValuePropertyDef
		{
			get { return propertyDef; }
			set { propertyDef = value; statusType = null; }
		}

		public MFStatusType DataStatusValueType
		{
			get { return statusType.GetValueOrDefault(); }
			set { statusType = value; }
		}

		internal bool IsStatus
		{
			get { return statusType.HasValue; }
		}
	}

	public class SearchCondition
	{
		public MFConditionType ConditionType { get; set; }

		public Expression Expression { get; } = new Expression();

		public TypedValue TypedValue { get; } = new TypedValue();

		/// <summary>
		/// A lookup condition is met when the object's lookup, or one of its multi-select lookups,
		/// has the condition's item; a status condition compares the deleted flag; any other
		/// compares the property's value, which is NULL when the object has none.
		/// </summary>
		internal bool IsMet(PropertyValues properties, bool deleted)
		{
			if (Expression.IsStatus && Expression.DataStatusValueType != MFStatusType.MFStatusTypeDeleted)
				throw new NotSupportedException($"Status {Expression.DataStatusValueType} is not searched here.");

			int index = Expression.IsStatus ? -1 : properties.IndexOf(Expression.DataPropertyValuePropertyDef);
			TypedValue value = index < 0 ? new TypedValue() : properties[index].TypedValue;

			if (TypedValue.DataType == MFDataType.MFDatatypeLookup || TypedValue.DataType == MFDataType.MFDatatypeMultiSelectLookup)
			{
				bool found = value.LookupItems().Intersect(TypedValue.LookupItems()).Any();
				return ConditionType == MFConditionType.MFConditionTypeNotEqual ? !found : found;
			}

			return Compare(Expression.IsStatus ? deleted : value.Value, TypedValue.Value);
		}

		private bool Compare(object value, object conditionValue)
		{
			int? order;
			if (value == null || conditionValue == null)
				order = value == conditionValue ? 0 : (int?)null;
			else if (value is string text)
				order = string.Compare(text, conditionValue.ToString(), StringComparison.OrdinalIgnoreCase);
			else
				order = Comparer.Default.Compare(value, Convert.ChangeType(conditionValue, value.GetType()));

			switch (ConditionType)
			{
				case MFConditionType.MFConditionTypeEqual:
					return order == 0;
				case MFConditionType.MFConditionTypeNotEqual:
					return order != 0;
				case MFConditionType.MFConditionTypeGreaterThan:
					return order > 0;
				case MFConditionType.MFConditionTypeLessThan:
					return order < 0;
				case MFConditionType.MFConditionTypeGreaterThanOrEqual:
					return order >= 0;
				case MFConditionType.MFConditionTypeLessThanOrEqual:
					return order <= 0;
				case MFConditionType.MFConditionTypeContains:
					return value != null && conditionValue != null && value.ToString().IndexOf(conditionValue.ToString(), StringComparison.OrdinalIgnoreCase) >= 0;
				default:
					throw new NotSupportedException($"Condition type {ConditionType} is not searched here.");
			}
		}
	}

	public class SearchConditions : VaultCollection<SearchCondition>
	{
	}

	public class ObjectSearchResults : VaultCollection<ObjectVersion>
	{
	}
}
