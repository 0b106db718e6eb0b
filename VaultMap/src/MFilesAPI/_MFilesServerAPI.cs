/*
 * Declares the COM interfaces and enumerations of the M-Files API that this program calls.
 * ComImport and TypeIdentifier let the runtime match each interface by its GUID to the library's
 * own type, so every call passes through COM to the server. Connect opens a server connection, and
 * LogInToVaultAdministrative returns a Vault. The other three interfaces declare object, property
 * and search operations that take and return the library's object, version and property types. The
 * enums cross that boundary as plain numbers, so each value must stay equal to the library's.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MFilesAPI
{
	[TypeIdentifier()]
	[ComImport()]
	[Guid("DFBFE1F5-A381-466B-93CA-FA7C4C9BC0AB")]
	public interface IMFilesServerApplication
	{

		/// <summary>
		/// With every default, this connects over the ncacn_ip_tcp protocol sequence to localhost
		/// endpoint "2266" as the logged-on Windows user, and it does not allow an anonymous
		/// connection. UserName, Password and Domain are marshalled as VARIANTs and are optional,
		/// so that mode can leave them out. The returned MFServerConnection says whether the
		/// session is authenticated or anonymous.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		MFilesAPI.MFServerConnection Connect([In, Optional, DefaultParameterValue(MFilesAPI.MFAuthType.MFAuthTypeLoggedOnWindowsUser)] MFilesAPI.MFAuthType AuthType, [In, Optional, MarshalAs(UnmanagedType.Struct)] object UserName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Domain, [In, MarshalAs(UnmanagedType.BStr)] string ProtocolSequence = "ncacn_ip_tcp", [In, MarshalAs(UnmanagedType.BStr)] string NetworkAddress = "localhost", [In, MarshalAs(UnmanagedType.BStr)] string Endpoint = "2266", [In, MarshalAs(UnmanagedType.BStr)] string LocalComputerName = "", [In] bool AllowAnonymousConnection = false);

		/// <summary>
		/// Takes the vault GUID as a BSTR and returns a Vault from the same server application
		/// object that Connect was called on.
		/// </summary>
		[DispId(29)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.Vault LogInToVaultAdministrative([In, MarshalAs(UnmanagedType.BStr)] string VaultGUID);
	}

	[TypeIdentifier()]
	[ComImport()]
	[Guid("93D011B5-2F65-4FDB-AD0A-08CD1EB5B5CF")]
	public interface IVaultObjectOperations
	{

		/// <summary>
		/// ObjectType is a numeric object type ID. SourceObjectFiles and AccessControlList both
		/// default to null, so an object can be created from property values alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersionAndProperties CreateNewObject([In] int ObjectType, [In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.PropertyValues PropertyValues, [In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.SourceObjectFiles SourceObjectFiles = null, [In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.AccessControlList AccessControlList = null);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersion CheckIn([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjVer ObjVer);

		/// <summary>
		/// CheckOut needs only an ObjID, but CheckIn and UndoCheckout take an ObjVer, which names
		/// one specific version. A caller must therefore keep the version reference that comes back
		/// from CheckOut.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersion CheckOut([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjID ObjID);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersion UndoCheckout([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjVer ObjVer);

		/// <summary>
		/// AllowCheckedOut decides whether a checked-out version may be returned as the latest one.
		/// UpdateFromServer is false when it is omitted.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(28)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjVer GetLatestObjVer([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjID ObjID, [In] bool AllowCheckedOut, [In, Optional()] [DefaultParameterValue(false)] bool UpdateFromServer);

		/// <summary>
		/// Batch form of CheckOut: it takes a collection of ObjIDs and returns one collection of
		/// versions. CheckInMultipleObjects below takes the matching ObjVers.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(61)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersions CheckOutMultipleObjects([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjIDs ObjIDs);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(62)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersions CheckInMultipleObjects([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjVers ObjVers);

		/// <summary>
		/// Returns an ObjectVersion rather than void.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(72)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersion DeleteObject([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjID ObjID);
	}

	[TypeIdentifier()]
	[ComImport()]
	[Guid("F0D823D2-CD4B-4E57-BB57-E93DD4608179")]
	public interface IVaultObjectPropertyOperations
	{

		/// <summary>
		/// UpdateFromServer is false when it is omitted. SetProperties below also takes an ObjVer,
		/// so each write names one specific version.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.PropertyValues GetProperties([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjVer ObjVer, [In, Optional()] [DefaultParameterValue(false)] bool UpdateFromServer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersionAndProperties SetProperties([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.ObjVer ObjVer, [In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.PropertyValues PropertyValues);

		/// <summary>
		/// All per-object parameters arrive packed in one batch parameter object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectVersionAndPropertiesOfMultipleObjects SetPropertiesOfMultipleObjects([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.SetPropertiesParamsOfMultipleObjects SetPropertiesParamsOfObjects);
	}

	[TypeIdentifier()]
	[ComImport()]
	[Guid("8738C924-2376-4CF8-B5BD-1EB1200B8B93")]
	public interface IVaultObjectSearchOperations
	{

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectSearchResults SearchForObjectsByConditions([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.SearchConditions SearchConditions, [In] MFilesAPI.MFSearchFlags SearchFlags, [In] bool SortResults);

		/// <summary>
		/// The Ex form adds limits. Called with only its first three arguments, it returns at most
		/// 500 results and has a search timeout of 60 seconds.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MFilesAPI.ObjectSearchResults SearchForObjectsByConditionsEx([In, MarshalAs(UnmanagedType.Interface)] MFilesAPI.SearchConditions SearchConditions, [In] MFilesAPI.MFSearchFlags SearchFlags, [In] bool SortResults, [In, Optional()] [DefaultParameterValue(500)] int MaxResultCount, [In, Optional()] [DefaultParameterValue(60)] int SearchTimeoutInSeconds);
	}

	/// <summary>
	/// Connect receives these numbers as they stand, and its default is 1, the logged-on Windows
	/// user.
	/// </summary>
	public enum MFAuthType
	{

		MFAuthTypeUnknown = 0,

		MFAuthTypeLoggedOnWindowsUser = 1,

		MFAuthTypeSpecificWindowsUser = 2,

		MFAuthTypeSpecificMFilesUser = 3,
	}

	/// <summary>
	/// Values start at 1 with no zero member, so default(MFConditionType) names no condition.
	/// </summary>
	public enum MFConditionType
	{

		MFConditionTypeEqual = 1,

		MFConditionTypeNotEqual = 2,

		MFConditionTypeGreaterThan = 3,

		MFConditionTypeLessThan = 4,

		MFConditionTypeGreaterThanOrEqual = 5,

		MFConditionTypeLessThanOrEqual = 6,

		MFConditionTypeContains = 7,

		MFConditionTypeDoesNotContain = 8,

		MFConditionTypeStartsWith = 9,

		MFConditionTypeDoesNotStartWith = 10,

		MFConditionTypeMatchesWildcardPattern = 11,

		MFConditionTypeDoesNotMatchWildcardPattern = 12,

		MFConditionTypeIsMissing = 13,

		MFConditionTypeIsNotMissing = 14,

		MFConditionTypeStartsWithAtWordBoundary = 15,

		MFConditionTypeContainsAnyBitwise = 16,

		MFConditionTypeDoesNotContainAnyBitwise = 17,
	}

	/// <summary>
	/// Value 4 is absent, so these numbers are not contiguous and cannot be derived from member
	/// order.
	/// </summary>
	public enum MFDataType
	{

		MFDatatypeUninitialized = 0,

		MFDatatypeText = 1,

		MFDatatypeInteger = 2,

		MFDatatypeFloating = 3,

		MFDatatypeDate = 5,

		MFDatatypeTime = 6,

		MFDatatypeTimestamp = 7,

		MFDatatypeBoolean = 8,

		MFDatatypeLookup = 9,

		MFDatatypeMultiSelectLookup = 10,

		MFDatatypeInteger64 = 11,

		MFDatatypeFILETIME = 12,

		MFDatatypeMultiLineText = 13,

		MFDatatypeACL = 14,
	}

	/// <summary>
	/// Each nonzero value is a distinct bit, so values combine with |, for example 2 | 4 = 6. The
	/// enum has no Flags attribute, so ToString on such a combination prints only the number.
	/// </summary>
	[TypeIdentifier("b9c079aa-92dd-4fb4-a0e0-aa3198955b45", "MFilesAPI.MFSearchFlags")]
	public enum MFSearchFlags
	{

		MFSearchFlagNone = 0,

		MFSearchFlagLookInAllVersions = 1,

		MFSearchFlagReturnLatestVisibleVersion = 2,

		MFSearchFlagLookAllObjectTypes = 4,

		MFSearchFlagDisableRelevancyRanking = 16,

		MFSearchFlagIncludeUnmanagedObjects = 64,

		MFSearchFlagResultsFromEachRepository = 128,
	}

	/// <summary>
	/// This is the type that Connect returns, and 0 is its None member.
	/// </summary>
	public enum MFServerConnection
	{

		MFServerConnectionNone = 0,

		MFServerConnectionAuthenticated = 1,

		MFServerConnectionAnonymous = 2,
	}

	/// <summary>
	/// The scope GUID and name in TypeIdentifier tie this enum to the library's MFStatusType, so
	/// its values must match the library's.
	/// </summary>
	[TypeIdentifier("b9c079aa-92dd-4fb4-a0e0-aa3198955b45", "MFilesAPI.MFStatusType")]
	public enum MFStatusType
	{

		MFStatusTypeCheckedOut = 0,

		MFStatusTypeCheckedOutTo = 1,

		MFStatusTypeCheckedOutAt = 2,

		MFStatusTypeObjectID = 3,

		MFStatusTypeObjectVersionID = 4,

		MFStatusTypeDeleted = 5,

		MFStatusTypeObjectTypeID = 6,

		MFStatusTypeIsLatestCheckedInVersion = 7,

		MFStatusTypeExtID = 8,

		MFStatusTypeLatestOrSpecific = 9,

		MFStatusTypeObjectTypeAndID = 10,

		MFStatusTypeObjectFlags = 11,

		MFStatusTypeOriginalVaultGUID = 12,

		MFStatusTypeOriginalObjectType = 13,

		MFStatusTypeOriginalObjectID = 14,

		MFStatusTypeOriginalObjectIDSegment = 15,
	}
}
