/// <summary>
/// Quality of a bundled asset; the values match DeviceQualityLevel and QualityLevel, so levels
/// compare across them. None lets the device quality decide.
/// </summary>
public enum AssetQualityLevel
{
	None = 0,
	Low = 10,
	Medium = 20,
	High = 30
}
