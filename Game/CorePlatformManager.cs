using System;
using UnityEngine;

/// <summary>
/// What the program knows of the device: its quality level (High unless the start sets another),
/// the measured frame rate (smoothed over frames) and the performance level it gives, and whether
/// the screen is a phone's.
/// </summary>
public class CorePlatformManager : CoreManagerBase<CorePlatformManager>
{
	/// <summary>
	/// Frame rates at or above these are Good / Decent; below Decent is Terrible.
	/// </summary>
	public float goodFPS = 25f;
	public float decentFPS = 15f;

	/// <summary>
	/// A screen smaller than this (inches, diagonal) is a phone's.
	/// </summary>
	public float phoneMaxDiagonalInches = 7f;

	private static DeviceQualityLevel _deviceQuality = DeviceQualityLevel.High;
	private static float _currentFPS = 60f;

	public static DeviceQuality DeviceQuality
	{
		get { return _deviceQuality; }
		set { _deviceQuality = value; }
	}

	public static float CurrentFPS
	{
		get { return _currentFPS; }
	}

	public static PerformanceLevel CurrentPerformance
	{
		get
		{
			CorePlatformManager manager = coreInstance;
			float good = manager != null ? manager.goodFPS : 25f;
			float decent = manager != null ? manager.decentFPS : 15f;
			if (_currentFPS >= good)
			{
				return PerformanceLevel.Good;
			}
			return _currentFPS >= decent ? PerformanceLevel.Decent : PerformanceLevel.Terrible;
		}
	}

	public string FPSCurrentString
	{
		get { return Mathf.RoundToInt(_currentFPS).ToString(); }
	}

	public bool IsPhone()
	{
		if (!CorePlatformUtils.IsMobile || Screen.dpi <= 0f)
		{
			return false;
		}
		float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
		return inches < phoneMaxDiagonalInches;
	}

	public override void MUpdate()
	{
		base.MUpdate();
		float dt = Time.unscaledDeltaTime;
		if (dt > 0f)
		{
			// Exponential average over about 20 frames.
			_currentFPS = Mathf.Lerp(_currentFPS, 1f / dt, 0.05f);
		}
	}
}
