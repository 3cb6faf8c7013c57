/// <summary>
/// Quality settings chosen for the device. An audio clip's bundle path gets AudioQualityPostfix
/// appended (empty: the clips as they are).
/// </summary>
public class CoreDeviceQualitySettings
{
	private static CoreDeviceQualitySettings _current = new CoreDeviceQualitySettings();

	public string AudioQualityPostfix = string.Empty;

	public static CoreDeviceQualitySettings Current
	{
		get { return _current; }
		set { _current = value ?? new CoreDeviceQualitySettings(); }
	}
}
