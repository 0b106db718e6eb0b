// Stand-in for the vault server's client API (there is no COM and no server here): the server
// application and the vault, whose metadata is read from <VaultGuid>.json in the folder that the
// environment variable MFILES_VAULTS names (the current directory when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MFilesAPI
{
	public class MFilesServerApplication : IMFilesServerApplication
	{
		/// <summary>
		/// Vaults opened in this process by GUID, so every login to one vault shares its objects.
		/// </summary>
		private static readonly Dictionary<string, Vault> openVaults = new Dictionary<string, Vault>();

		private bool connected;

		/// <summary>
		/// A sign-in service is not rebuilt here: any credentials are accepted.
		/// </summary>
		public MFServerConnection Connect(MFAuthType AuthType, object UserName, object Password, object Domain, string ProtocolSequence, string NetworkAddress, string Endpoint, string LocalComputerName, bool AllowAnonymousConnection)
		{
			connected = true;
			return MFServerConnection.MFServerConnectionAuthenticated;
		}

		public Vault LogInToVaultAdministrative(string VaultGUID)
		{
			if (!connected)
				throw new InvalidOperationException("Not connected.");

			lock (openVaults)
			{
				if (!openVaults.TryGetValue(VaultGUID, out Vault vault))
				{
					string folder = Environment.GetEnvironmentVariable("MFILES_VAULTS");
					string path = Path.Combine(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder, VaultGUID + ".json");
					if (!File.Exists(path))
						throw new ArgumentException($"No vault {VaultGUID}: {path} does not exist.");

					var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
					vault = new Vault(JsonSerializer.Deserialize<VaultFile>(File.ReadAllText(path), options));
					openVaults.Add(VaultGUID, vault);
				}

				return vault;
			}
		}
	}

	public interface IVault
	{
		VaultClassOperations ClassOperations { get; }

		VaultObjectTypeOperations ObjectTypeOperations { get; }

		VaultPropertyDefOperations PropertyDefOperations { get; }
	}

	public class Vault : IVault
	{
		internal Vault(VaultFile file)
		{
			Name = file.Name;
			ClassOperations = new VaultClassOperations(file.Classes);
			ObjectTypeOperations = new VaultObjectTypeOperations(file.ObjectTypes);
			PropertyDefOperations = new VaultPropertyDefOperations(file.PropertyDefs);
			ObjectOperations = new VaultObjectOperations(this);
			ObjectPropertyOperations = new VaultObjectPropertyOperations(this);
			ObjectSearchOperations = new VaultObjectSearchOperations(this);
		}

		public string Name { get; }

		public VaultClassOperations ClassOperations { get; }

		public VaultObjectTypeOperations ObjectTypeOperations { get; }

		public VaultPropertyDefOperations PropertyDefOperations { get; }

		public VaultObjectOperations ObjectOperations { get; }

		public VaultObjectPropertyOperations ObjectPropertyOperations { get; }

		public VaultObjectSearchOperations ObjectSearchOperations { get; }

		/// <summary>
		/// The objects by object type and ID, in the order they were made; they live in memory only.
		/// </summary>
		internal readonly Dictionary<(int Type, int ID), VaultObject> Objects = new Dictionary<(int Type, int ID), VaultObject>();

		internal VaultObject GetObject(ObjID objID)
		{
			if (!Objects.TryGetValue((objID.Type, objID.ID), out VaultObject vaultObject))
				throw new ArgumentException($"No object {objID.ID} of type {objID.Type}.");

			return vaultObject;
		}

		/// <summary>
		/// The object whose checked-out latest version objVer names; only that version takes changes.
		/// </summary>
		internal VaultObject GetCheckedOutObject(ObjVer objVer)
		{
			VaultObject vaultObject = GetObject(objVer.ObjID);
			if (!vaultObject.CheckedOut || vaultObject.Versions.Count != objVer.Version)
				throw new InvalidOperationException($"Version {objVer.Version} of object {objVer.ID} is not checked out.");

			return vaultObject;
		}
	}

	/// <summary>
	/// The vault file: the vault's name, object types, classes and property definitions.
	/// </summary>
	internal class VaultFile
	{
		public string Name { get; set; }

		public List<VaultFileEntry> ObjectTypes { get; set; } = new List<VaultFileEntry>();

		public List<VaultFileEntry> Classes { get; set; } = new List<VaultFileEntry>();

		public List<VaultFileEntry> PropertyDefs { get; set; } = new List<VaultFileEntry>();
	}

	/// <summary>
	/// An object type, class or property definition of the vault file, with its aliases separated
	/// by semicolons; a class also names its object type and property definitions, a property
	/// definition its data type.
	/// </summary>
	internal class VaultFileEntry
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public string Aliases { get; set; } = "";

		public int ObjectType { get; set; }

		public List<int> PropertyDefs { get; set; } = new List<int>();

		public MFDataType DataType { get; set; }

		/// <summary>
		/// An unknown ID throws.
		/// </summary>
		internal static VaultFileEntry Get(List<VaultFileEntry> entries, int id)
		{
			return entries.Find(x => x.ID == id) ?? throw new ArgumentException($"No ID {id} in the vault.");
		}

		/// <summary>
		/// An unknown alias gives -1.
		/// </summary>
		internal static int GetIDByAlias(List<VaultFileEntry> entries, string alias)
		{
			VaultFileEntry entry = entries.Find(x => Array.Exists(x.Aliases.Split(';'), a => a.Trim() == alias));
			return entry == null ? -1 : entry.ID;
		}
	}
}
