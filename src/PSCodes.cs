/*
 * Maps named platform error codes to their integer values and turns a received code back into its
 * name. Events is a fixed table built once, when the class is first used. GetEventInfo scans that
 * table for a matching value and falls back to the number as text when none matches.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Each value is written as an eight-digit hex literal above int.MaxValue, so unchecked is needed
/// to wrap it into a negative int; without it the constant conversion would not compile. Every key
/// except the last ends with a space, and that space is part of the name GetEventInfo returns.
/// Events is public and can be changed, so entries added at runtime are also found.
/// </summary>
public static class PSCodes
{
	//stores all PSEvents in dictionary
	public static Dictionary<string, int> Events = new Dictionary<string, int>
	{
		{ "E_FAIL ", unchecked((int)0x80004005) },
		{ "E_GS_QUOTA_EXCEEDED ", unchecked((int)0x80830006) },
		{ "E_GS_UPDATE_TOO_BIG ", unchecked((int)0x80830005) },
		{ "E_GS_USER_CANCELED ", unchecked((int)0x80830004) },
		{ "E_GS_OUT_OF_LOCAL_STORAGE ", unchecked((int)0x80830003) },
		{ "E_GS_NO_ACCESS ", unchecked((int)0x80830002) },
		{ "E_GS_INVALID_CONTAINER_NAME ", unchecked((int)0x80830001) },
		{ "E_GS_PROVIDED_BUFFER_TOO_SMALL ", unchecked((int)0x80830007) },
		{ "E_GAMESTREAMING_NOT_STREAMING_CONTROLLER ", unchecked((int)0x89245404) },
		{ "E_GAMESTREAMING_NO_DATA ", unchecked((int)0x89245402) },
		{ "E_GAMESTREAMING_CLIENT_NOT_CONNECTED ", unchecked((int)0x89245401) },
		{ "E_GAMESTREAMING_NOT_INITIALIZED ", unchecked((int)0x89245400) },
		{ "E_GAMESTORE_ALREADY_PURCHASED ", unchecked((int)0x89245304) },
		{ "E_GAMESTORE_INSUFFICIENT_QUANTITY ", unchecked((int)0x89245303) },
		{ "E_GAMESTORE_SERVER_ERROR ", unchecked((int)0x89245302) },
		{ "E_GAMESTREAMING_NO_DATACENTER ", unchecked((int)0x89245403) },
		{ "E_GAMESTORE_NETWORK_ERROR ", unchecked((int)0x89245301) },
		{ "E_GS_BLOB_NOT_FOUND ", unchecked((int)0x80830008) },
		{ "E_GS_CONTAINER_NOT_IN_SYNC ", unchecked((int)0x8083000A) },
		{ "XO_E_CONTENT_ISOLATION ", unchecked((int)0x8015DC12) },
		{ "E_XBL_NOT_INITIALIZED ", unchecked((int)0x89235208) },
		{ "E_XBL_ALREADY_INITIALIZED ", unchecked((int)0x89235207) },
		{ "E_XBL_AUTH_NO_TOKEN ", unchecked((int)0x89235206) },
		{ "E_XBL_AUTH_RUNTIME_ERROR ", unchecked((int)0x89235205) },
		{ "E_XBL_AUTH_UNKNOWN_ERROR ", unchecked((int)0x89235204) },
		{ "E_GS_NO_SERVICE_CONFIGURATION ", unchecked((int)0x80830009) },
		{ "E_XBL_RTA_ACCESS_DENIED ", unchecked((int)0x89235203) },
		{ "E_XBL_RTA_GENERIC_ERROR ", unchecked((int)0x89235201) },
		{ "E_XBL_RUNTIME_ERROR ", unchecked((int)0x89235200) },
		{ "E_GS_ASYNC_FUNCTION_REQUIRED ", unchecked((int)0x8083000E) },
		{ "E_GS_HANDLE_EXPIRED ", unchecked((int)0x8083000D) },
		{ "E_GS_USER_NOT_REGISTERED_IN_SERVICE ", unchecked((int)0x8083000C) },
		{ "E_GS_CONTAINER_SYNC_FAILED ", unchecked((int)0x8083000B) },
		{ "E_XBL_RTA_SUBSCRIPTION_LIMIT_REACHED ", unchecked((int)0x89235202) },
		{ "E_GAMESTORE_LICENSE_ACTION_NOT_APPLICABLE_TO_PRODUCT ", unchecked((int)0x89245300) },
		{ "E_GAMEPACKAGE_NO_TAG_CHANGE ", unchecked((int)0x89245205) },
		{ "E_GAMEPACKAGE_DOWNLOAD_REQUIRED ", unchecked((int)0x89245204) },
		{ "E_GAMERUNTIME_WINDOW_NOT_FOREGROUND ", unchecked((int)0x89240103) },
		{ "E_GAMERUNTIME_VERSION_MISMATCH ", unchecked((int)0x89240102) },
		{ "E_GAMERUNTIME_DLL_NOT_FOUND ", unchecked((int)0x89240101) },
		{ "E_GAMERUNTIME_NOT_INITIALIZED ", unchecked((int)0x89240100) },
		{ "E_DSTORAGE_END ", unchecked((int)0x892400FF) },
		{ "E_DSTORAGE_BEGIN ", unchecked((int)0x89240000) },
		{ "E_GAMERUNTIME_SUSPENDED ", unchecked((int)0x89240104) },
		{ "E_GAME_MISSING_GAME_CONFIG ", unchecked((int)0x87E5001F) },
		{ "HTTP_E_STATUS_PRECOND_FAILED ", unchecked((int)0x8019019C) },
		{ "HTTP_E_STATUS_PAYMENT_REQ ", unchecked((int)0x80190192) },
		{ "HTTP_E_STATUS_NOT_SUPPORTED ", unchecked((int)0x801901F5) },
		{ "HTTP_E_STATUS_NOT_MODIFIED ", unchecked((int)0x80190130) },
		{ "HTTP_E_STATUS_NOT_FOUND ", unchecked((int)0x80190194) },
		{ "HTTP_E_STATUS_NONE_ACCEPTABLE ", unchecked((int)0x80190196) },
		{ "HTTP_E_STATUS_PROXY_AUTH_REQ ", unchecked((int)0x80190197) },
		{ "E_GAMERUNTIME_UNINITIALIZE_ACTIVEOBJECTS ", unchecked((int)0x89240105) },
		{ "E_GAMERUNTIME_MULTIPLAYER_NOT_CONFIGURED ", unchecked((int)0x89240106) },
		{ "E_GAMEUSER_MAX_USERS_ADDED ", unchecked((int)0x89245100) },
		{ "E_GAMEPACKAGE_INVALID_SELECTOR ", unchecked((int)0x89245203) },
		{ "E_GAMEPACKAGE_NO_STORE_ID ", unchecked((int)0x89245202) },
		{ "E_GAMEPACKAGE_NO_INSTALLED_LANGUAGES ", unchecked((int)0x89245201) },
		{ "E_GAMEPACKAGE_APP_NOT_PACKAGED ", unchecked((int)0x89245200) },
		{ "E_GAMEUSER_FAILED_TO_GET_TOKEN ", unchecked((int)0x89245111) },
		{ "E_GAMEUSER_NO_PACKAGE_IDENTITY ", unchecked((int)0x89245110) },
		{ "E_GAMEUSER_UNKNOWN_GAME_IDENTITY ", unchecked((int)0x89245109) },
		{ "E_GAMEUSER_NO_TITLE_ID ", unchecked((int)0x89245108) },
		{ "E_GAMEUSER_FAILED_TO_RESOLVE ", unchecked((int)0x89245107) },
		{ "E_GAMEUSER_NO_DEFAULT_USER ", unchecked((int)0x89245106) },
		{ "E_GAMEUSER_NO_TOKEN_REQUIRED ", unchecked((int)0x89245105) },
		{ "E_GAMEUSER_USER_NOT_FOUND ", unchecked((int)0x89245104) },
		{ "E_GAMEUSER_DEFERRAL_NOT_AVAILABLE ", unchecked((int)0x89245103) },
		{ "E_GAMEUSER_RESOLVE_USER_ISSUE_REQUIRED ", unchecked((int)0x89245102) },
		{ "E_GAMEUSER_SIGNED_OUT ", unchecked((int)0x89245101) },
		{ "E_COULD_NOT_FIND_THE_SPECIFIED_OBJECT", unchecked((int)0x80070057) }
	};

	//returns event name based on error code
	//if error code has not been found in dictionary it will simply return the error code instead
	public static string GetEventInfo(int errorCode)
	{
		// Searches values one entry at a time, since the dictionary is keyed by name. The code
		// must be passed in the same signed form the table stores, so unchecked((int)0x80004005)
		// matches its entry. Dictionary order is not guaranteed, so if two keys ever shared a
		// code, which name comes back would not be fixed.
		foreach (var PSEvent in Events)
			if (PSEvent.Value == errorCode)
				return PSEvent.Key;

		// No match returns the code's decimal text: 5 gives "5", and a negative code keeps its
		// minus sign, so the result is never null.
		return errorCode.ToString();
	}

	/// <summary>
	/// Groups one code's text and numeric forms; Events and GetEventInfo do not use it and work
	/// only with name-to-int pairs.
	/// </summary>
	public struct PSEvent
	{
		public string Description;

		public string ShortCode;
		public string HexCode;

		/// <summary>
		/// The same code as a signed and an unsigned integer; for the table's values, which all
		/// have the top bit set, the signed form is negative and the two differ.
		/// </summary>
		public int DecimalCodeInt;
		public uint DecimalCodeUint;
	}
}
