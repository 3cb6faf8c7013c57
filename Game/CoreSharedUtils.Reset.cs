using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The reset back to the splash, and the connection watch that triggers it.
/// </summary>
public partial class CoreSharedUtils
{
	/// <summary>
	/// Extra text given with the last reset (shown beside the splash error, if any).
	/// </summary>
	public static string LastResetMessage { get; private set; } = string.Empty;

	private static bool _connectionTestRunning;

	/// <summary>
	/// Tears the game down and goes back to the splash, which then shows inError (NONE: no
	/// popup). Only one reset runs at a time. The work is done by the game's CoreReset component
	/// (the most derived subclass of CoreReset in the program); listeners of "CoreReset" hear of it
	/// first.
	/// </summary>
	public static void CoreReset(SplashError inError = SplashError.NONE, string inMessage = "")
	{
		if (global::CoreReset.instance != null || CoreBase<Core>.IsResetting)
		{
			Dbg.Log("CoreReset ignored, a reset is already running (" + inError + ")");
			return;
		}

		Dbg.Log("CoreReset: " + inError + (string.IsNullOrEmpty(inMessage) ? string.Empty : " " + inMessage));
		SplashManager.initError = inError;
		LastResetMessage = inMessage ?? string.Empty;

		CoreMessageManager.SendMessage("CoreReset");

		GameObject resetObject = new GameObject("CoreReset");
		resetObject.AddComponent(FindResetType());
	}

	private static Type _resetType;

	private static Type FindResetType()
	{
		if (_resetType != null)
		{
			return _resetType;
		}

		_resetType = typeof(global::CoreReset);
		foreach (Type type in typeof(global::CoreReset).Assembly.GetTypes())
		{
			if (!type.IsAbstract && type.IsSubclassOf(_resetType))
			{
				_resetType = type;
			}
		}
		return _resetType;
	}

	/// <summary>
	/// Watches the connection for as long as the game runs (one watcher at a time). When it is
	/// lost, the game goes back to the splash with the no-internet error. Offline-only builds are not
	/// watched.
	/// </summary>
	public static IEnumerator InternetConnectionTest()
	{
		if (_connectionTestRunning)
		{
			yield break;
		}

		_connectionTestRunning = true;
		try
		{
			while (true)
			{
				CoreGlobalSettingsManager settings = CoreGlobalSettingsManager.instance;
				bool offlineOnly = settings != null && settings.offlineOnly;

				bool connected = true;
				if (!offlineOnly)
				{
					yield return GCR.instance.StartCoroutine(InternetConnected(inConnected => connected = inConnected));
				}

				if (!connected)
				{
					Dbg.LogWarning("Internet connection lost");
					CoreReset(SplashError.NO_INTERNET);
					yield break;
				}

				float waitUntil = Time.realtimeSinceStartup + InternetTestInterval;
				while (Time.realtimeSinceStartup < waitUntil)
				{
					yield return null;
				}
			}
		}
		finally
		{
			_connectionTestRunning = false;
		}
	}
}
