// Stand-in for the vault server's client API (there is no COM and no server here): the objects of
// a vault, their versions, check-out and check-in, their property values and deletion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MFilesAPI
{
	/// <summary>
	/// One object of a vault: the property values of each version (version N at index N - 1),
	/// whether the latest version is checked out, and whether the object is deleted.
	/// </summary>
	internal class VaultObject
	{
		internal readonly List<PropertyValues> Versions = new List<PropertyValues>();

		internal bool CheckedOut;

		internal bool Deleted;
	}

	public class VaultObjectOperations : IVaultObjectOperations
	{
		private readonly Vault vault;

		internal VaultObjectOperations(Vault vault)
		{
			this.vault = vault;
		}

		/// <summary>
		/// The new object gets the next free ID of its object type, as a checked-out version 1.
		/// </summary>
		public ObjectVersionAndProperties CreateNewObject(int ObjectType, PropertyValues PropertyValues, SourceObjectFiles SourceObjectFiles = null, AccessControlList AccessControlList = null)
		{
			int id = vault.Objects.Keys.Where(x => x.Type == ObjectType).Select(x => x.ID).DefaultIfEmpty().Max() + 1;
			var vaultObject = new VaultObject { CheckedOut = true };
			vaultObject.Versions.Add(PropertyValues.Copy());
			vault.Objects.Add((ObjectType, id), vaultObject);

			return new ObjectVersionAndProperties(new ObjVer(ObjectType, id, 1));
		}

		public ObjectVersion CheckIn(ObjVer ObjVer)
		{
			vault.GetCheckedOutObject(ObjVer).CheckedOut = false;
			return new ObjectVersion(ObjVer);
		}

		/// <summary>
		/// Makes a new version holding the latest version's values.
		/// </summary>
		public ObjectVersion CheckOut(ObjID ObjID)
		{
			VaultObject vaultObject = vault.GetObject(ObjID);
			if (vaultObject.CheckedOut)
				throw new InvalidOperationException($"Object {ObjID.ID} is checked out already.");

			vaultObject.Versions.Add(vaultObject.Versions.Last().Copy());
			vaultObject.CheckedOut = true;

			return new ObjectVersion(new ObjVer(ObjID.Type, ObjID.ID, vaultObject.Versions.Count));
		}

		public ObjectVersion UndoCheckout(ObjVer ObjVer)
		{
			VaultObject vaultObject = vault.GetCheckedOutObject(ObjVer);
			vaultObject.Versions.RemoveAt(vaultObject.Versions.Count - 1);
			vaultObject.CheckedOut = false;
			// A new object that was never checked in goes with its checkout.
			if (vaultObject.Versions.Count == 0)
				vault.Objects.Remove((ObjVer.Type, ObjVer.ID));

			return new ObjectVersion(new ObjVer(ObjVer.Type, ObjVer.ID, vaultObject.Versions.Count));
		}

		public ObjVer GetLatestObjVer(ObjID ObjID, bool AllowCheckedOut, bool UpdateFromServer = false)
		{
			VaultObject vaultObject = vault.GetObject(ObjID);
			int version = vaultObject.Versions.Count - (vaultObject.CheckedOut && !AllowCheckedOut ? 1 : 0);

			return new ObjVer(ObjID.Type, ObjID.ID, version);
		}

		public ObjectVersions CheckOutMultipleObjects(ObjIDs ObjIDs)
		{
			var result = new ObjectVersions();
			foreach (ObjID objID in ObjIDs)
			{
				result.Add(-1, CheckOut(objID));
			}

			return result;
		}

		public ObjectVersions CheckInMultipleObjects(ObjVers ObjVers)
		{
			var result = new ObjectVersions();
			foreach (ObjVer objVer in ObjVers)
			{
				result.Add(-1, CheckIn(objVer));
			}

			return result;
		}

		public ObjectVersion DeleteObject(ObjID ObjID)
		{
			vault.GetObject(ObjID).Deleted = true;
			return new ObjectVersion(GetLatestObjVer(ObjID, true));
		}
	}

	public class VaultObjectPropertyOperations : IVaultObjectPropertyOperations
	{
		private readonly Vault vault;

		internal VaultObjectPropertyOperations(Vault vault)
		{
			this.vault = vault;
		}

		public PropertyValues GetProperties(ObjVer ObjVer, bool UpdateFromServer = false)
		{
			return vault.GetObject(ObjVer.ObjID).Versions[ObjVer.Version - 1].Copy();
		}

		/// <summary>
		/// Sets the given values on the checked-out version and keeps its other values.
		/// </summary>
		public ObjectVersionAndProperties SetProperties(ObjVer ObjVer, PropertyValues PropertyValues)
		{
			PropertyValues properties = vault.GetCheckedOutObject(ObjVer).Versions[ObjVer.Version - 1];
			foreach (PropertyValue propertyValue in PropertyValues.Copy())
			{
				int index = properties.IndexOf(propertyValue.PropertyDef);
				if (index > -1)
					properties.Remove(index);

				properties.Add(-1, propertyValue);
			}

			return new ObjectVersionAndProperties(ObjVer);
		}

		public ObjectVersionAndPropertiesOfMultipleObjects SetPropertiesOfMultipleObjects(SetPropertiesParamsOfMultipleObjects SetPropertiesParamsOfObjects)
		{
			var result = new ObjectVersionAndPropertiesOfMultipleObjects();
			foreach (SetPropertiesParams setPropertiesParams in SetPropertiesParamsOfObjects)
			{
				result.Add(-1, SetProperties(setPropertiesParams.ObjVer, setPropertiesParams.PropertyValuesToSet));
			}

			return result;
		}
	}

	public class ObjID
	{
		public int ID { get; private set; }

		public int Type { get; private set; }

		public void SetIDs(int ObjType, int ID)
		{
			Type = ObjType;
			this.ID = ID;
		}
	}

	public class ObjIDs : VaultCollection<ObjID>
	{
	}

	public class ObjVer
	{
		internal ObjVer(int type, int id, int version)
		{
			ObjID = new ObjID();
			ObjID.SetIDs(type, id);
			Version = version;
		}

		public ObjID ObjID { get; }

		public int ID
		{
			get { return ObjID.ID; }
		}

		public int Type
		{
			get { return ObjID.Type; }
		}

		public int Version { get; }
	}

	public class ObjVers : VaultCollection<ObjVer>
	{
		public ObjIDs GetAllDistinctObjIDs()
		{
			var result = new ObjIDs();
			foreach (ObjVer objVer in this)
			{
				if (!result.Items.Exists(x => x.Type == objVer.Type && x.ID == objVer.ID))
					result.Add(-1, objVer.ObjID);
			}

			return result;
		}
	}

	public class ObjectVersion
	{
		internal ObjectVersion(ObjVer objVer)
		{
			ObjVer = objVer;
		}

		public ObjVer ObjVer { get; }
	}

	public class ObjectVersions : VaultCollection<ObjectVersion>
	{
		public ObjVers GetAsObjVers()
		{
			var result = new ObjVers();
			Items.ForEach(x => result.Add(-1, x.ObjVer));
			return result;
		}
	}

	public class ObjectVersionAndProperties : ObjectVersion
	{
		internal ObjectVersionAndProperties(ObjVer objVer) : base(objVer)
		{
		}
	}

	public class ObjectVersionAndPropertiesOfMultipleObjects : VaultCollection<ObjectVersionAndProperties>
	{
	}

	public class SetPropertiesParams
	{
		public ObjVer ObjVer { get; set; }

		public PropertyValues PropertyValuesToSet { get; set; }
	}

	public class SetPropertiesParamsOfMultipleObjects : VaultCollection<SetPropertiesParams>
	{
	}

	/// <summary>
	/// Objects here have no files.
	/// </summary>
	public class SourceObjectFiles
	{
	}

	/// <summary>
	/// Objects here have the default permissions.
	/// </summary>
	public class AccessControlList
	{
	}
}
