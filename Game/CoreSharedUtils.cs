using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers shared by the core (splash, loading, reset) and the game. SharedUtils derives from this
/// class, so every member here is also reached as SharedUtils.X. The reset and the running
/// connection watch live in CoreSharedUtils.Reset.cs.
/// </summary>
public partial class CoreSharedUtils
{
	public static readonly Vector3 Zero = Vector3.zero;
	public static readonly Vector3 One = Vector3.one;
	public static readonly Quaternion Identity = Quaternion.identity;

	protected CoreSharedUtils() { }

	#region Activation

	/// <summary>
	/// Sets the active state only when it differs, so no enable/disable messages are sent for
	/// objects already in that state. A null object is ignored.
	/// </summary>
	public static void SetActive(GameObject inObject, bool inActive = true)
	{
		if (inObject == null)
		{
			return;
		}

		if (inObject.activeSelf != inActive)
		{
			inObject.SetActive(inActive);
		}
	}

	public static void SetActive(Component inComponent, bool inActive = true)
	{
		if (inComponent == null)
		{
			return;
		}

		SetActive(inComponent.gameObject, inActive);
	}

	/// <summary>
	/// Sets the active state of every object of a UI group.
	/// </summary>
	public static void SetActiveUIGroup(GameObject[] inObjects, bool inActive)
	{
		if (inObjects == null)
		{
			return;
		}

		for (int i = 0; i < inObjects.Length; i++)
		{
			SharedUtils.SetActiveUI(inObjects[i], inActive);
		}
	}

	#endregion

	#region Strings

	public static bool CaseInsensitiveContains(string inText, string inValue)
	{
		return StringExtensions.CaseInsensitiveContains(inText, inValue);
	}

	#endregion

	#region Assets

	private static bool _clearAtNextLoad;
	private static bool _clearWaiterRunning;

	/// <summary>
	/// Unloads assets nothing references any more and collects garbage.
	/// whileLoadingOnly: the unload (a frame hitch) only runs while a load screen covers the game;
	/// outside a load it is held until the next load starts.
	/// markForReload: the assets just released are about to be loaded again (a window reopens), so
	/// one more unload is queued for the next load as well.
	/// </summary>
	public static void ClearAssets(bool whileLoadingOnly = false, bool markForReload = false)
	{
		bool loading = CoreLoadingManager.IsLoading || LevelManager.IsLoading;

		if (markForReload || (whileLoadingOnly && !loading))
		{
			_clearAtNextLoad = true;
			if (!_clearWaiterRunning)
			{
				_clearWaiterRunning = true;
				GCR.instance.StartCoroutine(ClearAtNextLoad());
			}
		}

		if (whileLoadingOnly && !loading)
		{
			return;
		}

		UnloadNow();
	}

	private static IEnumerator ClearAtNextLoad()
	{
		while (_clearAtNextLoad && !(CoreLoadingManager.IsLoading || LevelManager.IsLoading))
		{
			yield return null;
		}

		_clearWaiterRunning = false;
		if (_clearAtNextLoad)
		{
			UnloadNow();
		}
	}

	private static void UnloadNow()
	{
		_clearAtNextLoad = false;
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	#endregion

	#region Internet

	/// <summary>
	/// Address asked when a connection check wants more than the device's reachability. It points
	/// at this machine (GAME_INTERNET_CHECK_URL); empty means the device's reachability decides.
	/// </summary>
	public static string InternetCheckURL = Environment.GetEnvironmentVariable("GAME_INTERNET_CHECK_URL") ?? string.Empty;

	/// <summary>
	/// Seconds between two checks of the running connection test.
	/// </summary>
	public static float InternetTestInterval = 10f;

	/// <summary>
	/// Result of the last connection check.
	/// </summary>
	public static bool LastInternetConnected { get; private set; } = true;

	/// <summary>
	/// Whether the device says a network is there and the build is not in airplane mode.
	/// </summary>
	public static bool InternetReachable
	{
		get
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return false;
			}

			CoreGlobalSettingsManager settings = CoreGlobalSettingsManager.instance;
			if (settings != null && settings.airplaneMode)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Answers whether the game can reach the internet: the device must be reachable, and when a
	/// check address is set, a request to it must come back without an error.
	/// </summary>
	public static IEnumerator InternetConnected(Action<bool> inCallback)
	{
		bool connected = InternetReachable;

		if (connected && !string.IsNullOrEmpty(InternetCheckURL))
		{
			WWW www = new WWW(InternetCheckURL);
			yield return www;
			connected = string.IsNullOrEmpty(www.error);
			if (!connected)
			{
				Dbg.LogWarning("Internet check failed: " + www.error);
			}
		}

		LastInternetConnected = connected;
		if (inCallback != null)
		{
			inCallback(connected);
		}
	}

	#endregion

	#region Platform

	/// <summary>
	/// Store page the update buttons open. A setting (GAME_APP_UPDATE_URL) points it at this
	/// machine.
	/// </summary>
	public static string AppUpdateURL = Environment.GetEnvironmentVariable("GAME_APP_UPDATE_URL") ?? "http://127.0.0.1/app-update";

	public static string GetAppUpdateURL()
	{
		string platform;
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				platform = "android";
				break;
			case RuntimePlatform.IPhonePlayer:
				platform = "ios";
				break;
			default:
				platform = "standalone";
				break;
		}

		return AppUpdateURL + (AppUpdateURL.Contains("?") ? "&" : "?") + "platform=" + platform;
	}

	/// <summary>
	/// Kind of device told to the server at account creation: 0 desktop or console, 1 phone,
	/// 2 tablet (a handheld whose screen diagonal is 7 inches or more).
	/// </summary>
	public static int GetClientDeviceType()
	{
		if (SystemInfo.deviceType != DeviceType.Handheld)
		{
			return 0;
		}

		float dpi = Screen.dpi > 0f ? Screen.dpi : 160f;
		float widthInches = Screen.width / dpi;
		float heightInches = Screen.height / dpi;
		float diagonal = Mathf.Sqrt(widthInches * widthInches + heightInches * heightInches);
		return diagonal >= 7f ? 2 : 1;
	}

	#endregion
}

namespace FENSANOR.Core
{
	/// <summary>
	/// The core helpers under their namespaced name; same members as the global CoreSharedUtils.
	/// </summary>
	public class CoreSharedUtils : global::CoreSharedUtils
	{
		protected CoreSharedUtils() { }
	}
}
