/*
 * Translates numeric result codes into readable names by reverse lookup in a static name-to-code
 * table. The static constructor fills Events once, before any member is first used, so both
 * lookups can read it without setup. GetEventInfo matches a signed code directly. GetEventInfoHEX
 * first reads the decimal digits of its argument as hexadecimal, then does the same scan. Either
 * method falls back to decimal text when no entry matches.
 */
using System.Collections.Generic;

public static class XBoxEvents
{
    /// <summary>
    /// Maps name to code, so finding a name by code is a linear scan over every entry. The field is
    /// public and writable, and both lookups search whatever it holds.
    /// </summary>
    public static Dictionary<string, int> Events;

    /// <summary>
    /// Returns the first key whose value equals errorCode, or the code as decimal text. For
    /// example, -2147467259 yields the E_FAIL key and 5 yields "5".
    /// </summary>
    public static string GetEventInfo(int errorCode)
    {
        foreach (var keyValuePair in Events)
            if (keyValuePair.Value == errorCode)
                return keyValuePair.Key;
        return errorCode.ToString();
    }

    /// <summary>
    /// Lets a hex code be written with decimal digits. hexCode 80004005 becomes the string
    /// "80004005", which is parsed base 16 to 0x80004005, and its signed 32-bit value -2147467259
    /// is then looked up.
    /// </summary>
    public static string GetEventInfoHEX(int hexCode)
    {
        // The cast back to int keeps the bit pattern, so codes at or above 0x80000000 become the
        // negative values stored in the table. Only hex forms made of the digits 0-9 alone can be
        // passed this way, and nine or more digits make the base-16 parse overflow UInt32 and
        // throw.
        var dec = (int)System.Convert.ToUInt32(hexCode.ToString(), 16);
        foreach (var keyValuePair in Events)
            if (keyValuePair.Value == dec)
                return keyValuePair.Key;
        // Unlike GetEventInfo, the fallback is the decimal form of the parsed value, not of the
        // argument, so 10 returns "16".
        return dec.ToString();
    }

    /// <summary>
    /// Most keys end with a space that becomes part of the returned name, but the last entry has
    /// none. Add throws on a repeated key, so each new name must be unique.
    /// </summary>
    static XBoxEvents()
    {
        var dictionary = new Dictionary<string, int>();
        dictionary.Add("E_FAIL ", -2147467259);
        dictionary.Add("E_GS_QUOTA_EXCEEDED ", -2138898426);
        dictionary.Add("E_GS_UPDATE_TOO_BIG ", -2138898427);
        dictionary.Add("E_GS_USER_CANCELED ", -2138898428);
        dictionary.Add("E_GS_OUT_OF_LOCAL_STORAGE ", -2138898429);
        dictionary.Add("E_GS_NO_ACCESS ", -2138898430);
        dictionary.Add("E_GS_INVALID_CONTAINER_NAME ", -2138898431);
        dictionary.Add("E_GS_PROVIDED_BUFFER_TOO_SMALL ", -2138898425);
        dictionary.Add("E_GAMESTREAMING_NOT_STREAMING_CONTROLLER ", -1994107900);
        dictionary.Add("E_GAMESTREAMING_NO_DATA ", -1994107902);
        dictionary.Add("E_GAMESTREAMING_CLIENT_NOT_CONNECTED ", -1994107903);
        dictionary.Add("E_GAMESTREAMING_NOT_INITIALIZED ", -1994107904);
        dictionary.Add("E_GAMESTORE_ALREADY_PURCHASED ", -1994108156);
        dictionary.Add("E_GAMESTORE_INSUFFICIENT_QUANTITY ", -1994108157);
        dictionary.Add("E_GAMESTORE_SERVER_ERROR ", -1994108158);
        dictionary.Add("E_GAMESTREAMING_NO_DATACENTER ", -1994107901);
        dictionary.Add("E_GAMESTORE_NETWORK_ERROR ", -1994108159);
        dictionary.Add("E_GS_BLOB_NOT_FOUND ", -2138898424);
        dictionary.Add("E_GS_CONTAINER_NOT_IN_SYNC ", -2138898422);
        dictionary.Add("XO_E_CONTENT_ISOLATION ", -2146051054);
        dictionary.Add("E_XBL_NOT_INITIALIZED ", -1994173944);
        dictionary.Add("E_XBL_ALREADY_INITIALIZED ", -1994173945);
        dictionary.Add("E_XBL_AUTH_NO_TOKEN ", -1994173946);
        dictionary.Add("E_XBL_AUTH_RUNTIME_ERROR ", -1994173947);
        dictionary.Add("E_XBL_AUTH_UNKNOWN_ERROR ", -1994173948);
        dictionary.Add("E_GS_NO_SERVICE_CONFIGURATION ", -2138898423);
        dictionary.Add("E_XBL_RTA_ACCESS_DENIED ", -1994173949);
        dictionary.Add("E_XBL_RTA_GENERIC_ERROR ", -1994173951);
        dictionary.Add("E_XBL_RUNTIME_ERROR ", -1994173952);
        dictionary.Add("E_GS_ASYNC_FUNCTION_REQUIRED ", -2138898418);
        dictionary.Add("E_GS_HANDLE_EXPIRED ", -2138898419);
        dictionary.Add("E_GS_USER_NOT_REGISTERED_IN_SERVICE ", -2138898420);
        dictionary.Add("E_GS_CONTAINER_SYNC_FAILED ", -2138898421);
        dictionary.Add("E_XBL_RTA_SUBSCRIPTION_LIMIT_REACHED ", -1994173950);
        dictionary.Add("E_GAMESTORE_LICENSE_ACTION_NOT_APPLICABLE_TO_PRODUCT ", -1994108160);
        dictionary.Add("E_GAMEPACKAGE_NO_TAG_CHANGE ", -1994108411);
        dictionary.Add("E_GAMEPACKAGE_DOWNLOAD_REQUIRED ", -1994108412);
        dictionary.Add("E_GAMERUNTIME_WINDOW_NOT_FOREGROUND ", -1994129149);
        dictionary.Add("E_GAMERUNTIME_VERSION_MISMATCH ", -1994129150);
        dictionary.Add("E_GAMERUNTIME_DLL_NOT_FOUND ", -1994129151);
        dictionary.Add("E_GAMERUNTIME_NOT_INITIALIZED ", -1994129152);
        dictionary.Add("E_DSTORAGE_END ", -1994129153);
        dictionary.Add("E_DSTORAGE_BEGIN ", -1994129408);
        dictionary.Add("E_GAMERUNTIME_SUSPENDED ", -1994129148);
        dictionary.Add("E_GAME_MISSING_GAME_CONFIG ", -2015035361);
        dictionary.Add("HTTP_E_STATUS_PRECOND_FAILED ", -2145844836);
        dictionary.Add("HTTP_E_STATUS_PAYMENT_REQ ", -2145844846);
        dictionary.Add("HTTP_E_STATUS_NOT_SUPPORTED ", -2145844747);
        dictionary.Add("HTTP_E_STATUS_NOT_MODIFIED ", -2145844944);
        dictionary.Add("HTTP_E_STATUS_NOT_FOUND ", -2145844844);
        dictionary.Add("HTTP_E_STATUS_NONE_ACCEPTABLE ", -2145844842);
        dictionary.Add("HTTP_E_STATUS_PROXY_AUTH_REQ ", -2145844841);
        dictionary.Add("E_GAMERUNTIME_UNINITIALIZE_ACTIVEOBJECTS ", -1994129147);
        dictionary.Add("E_GAMERUNTIME_MULTIPLAYER_NOT_CONFIGURED ", -1994129146);
        dictionary.Add("E_GAMEUSER_MAX_USERS_ADDED ", -1994108672);
        dictionary.Add("E_GAMEPACKAGE_INVALID_SELECTOR ", -1994108413);
        dictionary.Add("E_GAMEPACKAGE_NO_STORE_ID ", -1994108414);
        dictionary.Add("E_GAMEPACKAGE_NO_INSTALLED_LANGUAGES ", -1994108415);
        dictionary.Add("E_GAMEPACKAGE_APP_NOT_PACKAGED ", -1994108416);
        dictionary.Add("E_GAMEUSER_FAILED_TO_GET_TOKEN ", -1994108655);
        dictionary.Add("E_GAMEUSER_NO_PACKAGE_IDENTITY ", -1994108656);
        dictionary.Add("E_GAMEUSER_UNKNOWN_GAME_IDENTITY ", -1994108663);
        dictionary.Add("E_GAMEUSER_NO_TITLE_ID ", -1994108664);
        dictionary.Add("E_GAMEUSER_FAILED_TO_RESOLVE ", -1994108665);
        dictionary.Add("E_GAMEUSER_NO_DEFAULT_USER ", -1994108666);
        dictionary.Add("E_GAMEUSER_NO_TOKEN_REQUIRED ", -1994108667);
        dictionary.Add("E_GAMEUSER_USER_NOT_FOUND ", -1994108668);
        dictionary.Add("E_GAMEUSER_DEFERRAL_NOT_AVAILABLE ", -1994108669);
        dictionary.Add("E_GAMEUSER_RESOLVE_USER_ISSUE_REQUIRED ", -1994108670);
        dictionary.Add("E_GAMEUSER_SIGNED_OUT ", -1994108671);
        dictionary.Add("E_COULD_NOT_FIND_THE_SPECIFIED_OBJECT", -2147024809);
        // Published only after every entry has been added.
        Events = dictionary;
    }
}
