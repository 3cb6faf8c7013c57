using UnityEngine;

/// <summary>
/// What kind of device the game runs on, from the engine's platform.
/// </summary>
public static class CorePlatformUtils
{
	public static bool IsEditor
	{
		get { return Application.isEditor; }
	}

	public static bool IsMobile
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool IsWebPlayer
	{
		get { return Application.platform == RuntimePlatform.WebGLPlayer; }
	}

	public static bool IsConsole
	{
		get { return false; }
	}

	public static bool IsStandalone
	{
		get { return !IsMobile && !IsWebPlayer && !IsConsole && !IsEditor; }
	}

	/// <summary>
	/// Mobile devices turn the screen with the device.
	/// </summary>
	public static bool RotationSupported
	{
		get { return IsMobile; }
	}

	public static string ModelName
	{
		get { return SystemInfo.deviceModel; }
	}
}
