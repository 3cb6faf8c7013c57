/// <summary>
/// Startup error codes numbered 0 to 17 in listed order; NONE at 0 means no error, and each later
/// entry names one failure.
/// </summary>
public enum SplashError
{
    NONE = 0,
    NO_INTERNET = 1,
    WRONG_VERSION = 2,
    OUT_OF_SPACE = 3,
    NO_CHARTS = 4,
    UPDATING = 5,
    WRONG_UNITY = 6,
    UNENCRYPTED_CHART = 7,
    CHART_ERROR = 8,
    TIMEOUT = 9,
    SUSPENDED = 10,
    SUSPENDED_PERMANENT = 11,
    BUNDLE_INCOMPATIBLE = 12,
    RELOADALLCHARTS    = 13,
    UNSUPPORTED_DEVICE = 14,
    SLOW_INTERNET = 15,
    FORCE_RESET = 16,
    TOKEN_EXPIRED = 17
}
