/// <summary>
/// The device quality as CorePlatformManager.DeviceQuality gives it: a DeviceQualityLevel that
/// also compares with asset quality levels (same numbers). DeviceQuality.Low/LOW/High are the
/// DeviceQualityLevel values of those names.
/// </summary>
public struct DeviceQuality
{
	public static readonly DeviceQuality Low = DeviceQualityLevel.Low;
	/// <summary>
	/// LOW holds the same value as Low.
	/// </summary>
	public static readonly DeviceQuality LOW = DeviceQualityLevel.Low;
	public static readonly DeviceQuality High = DeviceQualityLevel.High;

	/// <summary>
	/// Holds the level as an integer, so values from DeviceQualityLevel and AssetQualityLevel
	/// compare by number.
	/// </summary>
	private readonly int _value;

	private DeviceQuality(int inValue)
	{
		_value = inValue;
	}

	public static implicit operator DeviceQuality(DeviceQualityLevel inLevel) { return new DeviceQuality((int)inLevel); }
	/// <summary>
	/// An asset level converts by its number, so a device quality compares directly with an asset
	/// level, for example device &gt;= asset.
	/// </summary>
	public static implicit operator DeviceQuality(AssetQualityLevel inLevel) { return new DeviceQuality((int)inLevel); }
	public static implicit operator DeviceQualityLevel(DeviceQuality inQuality) { return (DeviceQualityLevel)inQuality._value; }
	public static explicit operator int(DeviceQuality inQuality) { return inQuality._value; }

	public static bool operator ==(DeviceQuality a, DeviceQuality b) { return a._value == b._value; }
	public static bool operator !=(DeviceQuality a, DeviceQuality b) { return a._value != b._value; }
	/// <summary>
	/// Ordering follows the underlying numbers, so a higher level compares as greater.
	/// </summary>
	public static bool operator <(DeviceQuality a, DeviceQuality b) { return a._value < b._value; }
	public static bool operator >(DeviceQuality a, DeviceQuality b) { return a._value > b._value; }
	public static bool operator <=(DeviceQuality a, DeviceQuality b) { return a._value <= b._value; }
	public static bool operator >=(DeviceQuality a, DeviceQuality b) { return a._value >= b._value; }

	/// <summary>
	/// Equals and GetHashCode agree with ==, so the struct works as a dictionary key.
	/// </summary>
	public override bool Equals(object obj) { return obj is DeviceQuality && ((DeviceQuality)obj)._value == _value; }
	public override int GetHashCode() { return _value; }
	/// <summary>
	/// Prints the DeviceQualityLevel name, or the bare number when no level has that value.
	/// </summary>
	public override string ToString() { return ((DeviceQualityLevel)_value).ToString(); }
}
