/// <summary>
/// Holds named string constants whose values are decimal digit strings, so callers refer to each
/// value by name, and no two names in the class share a value.
/// </summary>
public class SystemLocalizationDefDefines {
    /// <summary>
    /// Because these are const fields, C# copies each value into calling code at compile time, so a
    /// changed value reaches other assemblies only after they are rebuilt.
    /// </summary>
    public const string ERRORNOCHARTS = "32938";
    public const string ERROROUTOFSPACE = "32926";
    public const string ERRORUPDATING = "32925";
    public const string ERRORWRONGUNITY = "32937";
    /// <summary>
    /// The LOGIN_ERROR values fill the run 32957 to 32967, except LOGIN_ERROR_SUSPENDED and
    /// LOGIN_ERROR_BANNED, which sit outside it; check the whole class before picking a number for
    /// a new entry.
    /// </summary>
    public const string LOGIN_ERROR_ACCOUNT_MAINTENANCE = "32966";
    public const string LOGIN_ERROR_BANNED = "39651";
    public const string LOGIN_ERROR_CONNECTING_TO_ANY_SERVER = "32958";
    public const string LOGIN_ERROR_CONNECTING_TO_SERVER = "32965";
    public const string LOGIN_ERROR_DISABLED = "32962";
    public const string LOGIN_ERROR_GENERIC = "32961";
    public const string LOGIN_ERROR_IN_USE = "32960";
    public const string LOGIN_ERROR_INVALIDPASSWORD = "32959";
    public const string LOGIN_ERROR_INVALIDUSERNAME = "32957";
    public const string LOGIN_ERROR_SERVER_MAINTENANCE = "32967";
    public const string LOGIN_ERROR_SUSPENDED = "32936";
    public const string LOGIN_ERROR_TOKEN_EXPIRED = "32963";
    public const string LOGIN_ERROR_TOO_MANY_CONNECTIONS = "32964";
    /// <summary>
    /// PERMISSION values span 42858 to 42867 but skip 42861 and 42862, and the names are not listed
    /// in numeric order.
    /// </summary>
    public const string PERMISSION_DISMISS = "42866";
    public const string PERMISSION_MISSINGPERMISSION = "42860";
    public const string PERMISSION_PERMISSIONEXTERNALSTORAGE = "42865";
    public const string PERMISSION_PERMISSIONREQUIRED = "42858";
    public const string PERMISSION_PERMISSIONSTORAGE = "42859";
    public const string PERMISSION_PERMISSIONSDENIED = "42863";
    public const string PERMISSION_SETTINGS = "42867";
    public const string PERMISSION_STORAGEPERMISSION = "42864";
    public const string RELOADALLCHARTS = "33127";
    public const string UI_BUTTON_OK = "33319";
    public const string UI_BUTTON_RETRY = "33320";
    public const string UI_BUTTON_UPDATE = "33321";
    public const string UI_LABEL_CONNECTION_LOST = "32931";
    public const string UI_LABEL_CONNECTION_TIMEOUT = "32940";
    public const string UI_LABEL_ERRORINCOMPATIBLE = "32928";
    public const string UI_LABEL_ERROR_EXCLAIM = "32935";
    public const string UI_LABEL_SLOWPINGMESSAGE = "45806";
    public const string UI_LOADING_DOWNLOADINGLEVEL = "41290";
    public const string UI_POPUP_PERMANENTLYSUSPENDED = "32939";
    public const string UI_SPLASH_NOCHARTS = "32933";
    public const string UI_SPLASH_NOINTERNET = "32942";
    public const string UI_SPLASH_NOSPACE = "32932";
    public const string UI_SPLASH_UNENCRYPTEDCHART = "32929";
    public const string UI_SPLASH_UNSUPPORTEDDEVICE = "33636";
    public const string UI_SPLASH_UPDATING = "32930";
    /// <summary>
    /// ERRORWRONGUNITY holds a different value from this one, and ERROROUTOFSPACE differs from
    /// UI_SPLASH_NOSPACE, so names that look alike are not interchangeable.
    /// </summary>
    public const string UI_SPLASH_WRONGUNITY = "32934";
    public const string UI_SPLASH_WRONGVERSION = "32927";
    public const string UI_SPLASHERROR_CHARTERROR = "32941";
}
