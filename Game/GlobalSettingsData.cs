/// <summary>
/// Value types of the global settings.
/// </summary>
public static class GlobalSettingsData
{
	public enum AssetQuality
	{
		Low,
		Medium,
		High
	}
}
