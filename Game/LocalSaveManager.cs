/// <summary>
/// Key names for local saves; changing a value orphans data saved under the old key.
/// </summary>
public sealed class LocalSaveManager : CoreLocalSaveManager
{
    /// <summary>
    /// String value for JAMAAJOURNALVERSION
    /// </summary>
    public const string JAMAAJOURNALVERSION = "JamaaJournalVersion";

    /// <summary>
    /// String value for NONPREFS
    /// </summary>
    public const string NONPREFS = "NonPrefs";

    /// <summary>
    /// String value for DEVICE ID
    /// </summary>
    public const string DEVICEID = "DeviceID";
}
