using System;

/// <summary>
/// An asset quality that follows the device quality (Low, Medium or High by
/// CorePlatformManager.DeviceQuality) unless a fixed level is set.
/// </summary>
[Serializable]
public class DynamicAssetQualityLevel
{
	public AssetQualityLevel fixedLevel = AssetQualityLevel.None;

	public AssetQualityLevel QualityLevel
	{
		get
		{
			if (fixedLevel != AssetQualityLevel.None)
			{
				return fixedLevel;
			}
			int device = (int)CorePlatformManager.DeviceQuality;
			if (device >= (int)AssetQualityLevel.High)
			{
				return AssetQualityLevel.High;
			}
			return device >= (int)AssetQualityLevel.Medium ? AssetQualityLevel.Medium : AssetQualityLevel.Low;
		}
	}
}
