// Stand-in for the vault server's client API (there is no COM and no server here): the classes,
// object types and property definitions of the vault file.
using System.Collections.Generic;

namespace MFilesAPI
{
	public class VaultClassOperations
	{
		private readonly List<VaultFileEntry> classes;

		internal VaultClassOperations(List<VaultFileEntry> classes)
		{
			this.classes = classes;
		}

		public ObjectClass GetObjectClass(int ObjectClass)
		{
			return new ObjectClass(VaultFileEntry.Get(classes, ObjectClass));
		}

		public int GetObjectClassIDByAlias(string Alias)
		{
			return VaultFileEntry.GetIDByAlias(classes, Alias);
		}

		public ObjectClassAdmin GetObjectClassAdmin(int ObjectClass)
		{
			return new ObjectClassAdmin(VaultFileEntry.Get(classes, ObjectClass));
		}

		public ObjectClassesAdmin GetAllObjectClassesAdmin()
		{
			var result = new ObjectClassesAdmin();
			classes.ForEach(x => result.Add(-1, new ObjectClassAdmin(x)));
			return result;
		}
	}

	public class VaultObjectTypeOperations
	{
		private readonly List<VaultFileEntry> objectTypes;

		internal VaultObjectTypeOperations(List<VaultFileEntry> objectTypes)
		{
			this.objectTypes = objectTypes;
		}

		public ObjType GetObjectType(int ObjectType)
		{
			// This only checks that the ID is in the vault file, and an unknown ID throws. The
			// returned object type carries no data in this stub, unlike the vault API, whose
			// ObjType holds the type's names and settings.
			VaultFileEntry.Get(objectTypes, ObjectType);
			return new ObjType();
		}

		public int GetObjectTypeIDByAlias(string Alias)
		{
			return VaultFileEntry.GetIDByAlias(objectTypes, Alias);
		}

		public ObjTypeAdmin GetObjectTypeAdmin(int ObjectType)
		{
			// The admin object is likewise empty here, while in the vault API it carries the
			// object type's settings.
			VaultFileEntry.Get(objectTypes, ObjectType);
			return new ObjTypeAdmin();
		}
	}

	public class VaultPropertyDefOperations
	{
		private readonly List<VaultFileEntry> propertyDefs;

		internal VaultPropertyDefOperations(List<VaultFileEntry> propertyDefs)
		{
			this.propertyDefs = propertyDefs;
		}

		public PropertyDef GetPropertyDef(int PropertyDef)
		{
			return new PropertyDef(VaultFileEntry.Get(propertyDefs, PropertyDef));
		}

		public int GetPropertyDefIDByAlias(string Alias)
		{
			return VaultFileEntry.GetIDByAlias(propertyDefs, Alias);
		}

		public PropertyDefAdmin GetPropertyDefAdmin(int PropertyDef)
		{
			return new PropertyDefAdmin(VaultFileEntry.Get(propertyDefs, PropertyDef));
		}

		public PropertyDefsAdmin GetPropertyDefsAdmin()
		{
			var result = new PropertyDefsAdmin();
			propertyDefs.ForEach(x => result.Add(-1, new PropertyDefAdmin(x)));
			return result;
		}
	}

	public class SemanticAliases
	{
		internal SemanticAliases(string value)
		{
			Value = value;
		}

		/// <summary>
		/// The aliases separated by semicolons.
		/// </summary>
		public string Value { get; }
	}

	public class ObjectClass
	{
		internal ObjectClass(VaultFileEntry entry)
		{
			ObjectType = entry.ObjectType;
			entry.PropertyDefs.ForEach(x => AssociatedPropertyDefs.Add(-1, new AssociatedPropertyDef { PropertyDef = x }));
		}

		public int ObjectType { get; }

		public AssociatedPropertyDefs AssociatedPropertyDefs { get; } = new AssociatedPropertyDefs();
	}

	public class AssociatedPropertyDef
	{
		public int PropertyDef { get; set; }
	}

	public class AssociatedPropertyDefs : VaultCollection<AssociatedPropertyDef>
	{
	}

	public class ObjectClassAdmin
	{
		internal ObjectClassAdmin(VaultFileEntry entry)
		{
			ID = entry.ID;
			Name = entry.Name;
			SemanticAliases = new SemanticAliases(entry.Aliases);
		}

		public int ID { get; }

		public string Name { get; }

		public SemanticAliases SemanticAliases { get; }
	}

	public class ObjectClassesAdmin : VaultCollection<ObjectClassAdmin>
	{
	}

	/// <summary>
	/// The project reads no member of an object type.
	/// </summary>
	public class ObjType
	{
	}

	public class ObjTypeAdmin
	{
	}

	public class PropertyDef
	{
		internal PropertyDef(VaultFileEntry entry)
		{
			Name = entry.Name;
			DataType = entry.DataType;
		}

		public string Name { get; }

		public MFDataType DataType { get; }
	}

	public class PropertyDefAdmin
	{
		internal PropertyDefAdmin(VaultFileEntry entry)
		{
			PropertyDef = new PropertyDef(entry);
			SemanticAliases = new SemanticAliases(entry.Aliases);
		}

		public PropertyDef PropertyDef { get; }

		public SemanticAliases SemanticAliases { get; }
	}

	public class PropertyDefsAdmin : VaultCollection<PropertyDefAdmin>
	{
	}
}
