using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game flow: joining a minigame, popups, day changes, sounds.
/// </summary>
public partial class SharedUtils
{
	#region Minigames

	private static MiniGameDef _joiningMiniGame;

	public static void LoadMiniGame(string inMiniGameDefID)
	{
		LoadMiniGame(ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(inMiniGameDefID, true));
	}

	/// <summary>
	/// Asks the server to join the minigame ("mj"). On its yes the game's level loads (which sets
	/// the game going) and the server is asked to start it ("ms"); on its no the reason is shown.
	/// One join at a time.
	/// </summary>
	public static void LoadMiniGame(MiniGameDef inDef, List<string> inJoinParams = null)
	{
		if (inDef == null)
		{
			Dbg.LogError("LoadMiniGame: no minigame");
			return;
		}

		if (_joiningMiniGame != null)
		{
			Dbg.LogWarning("LoadMiniGame: already joining " + _joiningMiniGame.defID);
			return;
		}

		_joiningMiniGame = inDef;
		MiniGames.MiniGameBase.lastLoadMinigameID = inDef.defID;
		CoreMessageManager.AddListener("Network.mj", OnMiniGameJoin);
		MinigameXtHandler.Join(inDef, inJoinParams);
	}

	private static void OnMiniGameJoin(Message inMessage)
	{
		CoreMessageManager.RemoveListener("Network.mj", OnMiniGameJoin);
		MiniGameDef def = _joiningMiniGame;
		_joiningMiniGame = null;
		if (def == null)
		{
			return;
		}

		if (!inMessage.GetParam<bool>("success"))
		{
			string reason = inMessage.GetParam<string>("message");
			Dbg.LogWarning("Minigame join refused: " + def.defID + " " + reason);
			if (!string.IsNullOrEmpty(reason))
			{
				AJPWWindowManager.QueuePopupOK(reason);
			}
			return;
		}

		GCR.instance.StartCoroutine(LoadMiniGameLevel(def));
	}

	private static IEnumerator LoadMiniGameLevel(MiniGameDef inDef)
	{
		// The level's load sets the game going (RoomManager.ActuallyLoadLevel).
		yield return GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel(inDef.levelRef));
		// The game is ready for its start message: a game the server runs answers with it ("ms").
		MiniGames.MiniGameBase game = MiniGames.MiniGameBase.baseInstance;
		if (game != null && game.IsManagedStarted)
		{
			MinigameXtHandler.Start(inDef.defID);
		}
	}

	#endregion

	#region Popups

	/// <summary>
	/// An OK popup; inCallback gets the pressed button.
	/// </summary>
	public static QueuedPopup QueuePopup(string inMessage, string inTitle, Action<string> inCallback = null)
	{
		return AJPWWindowManager.QueuePopupOK(inMessage, inTitle, inCallback);
	}

	/// <summary>
	/// Shows the error; closing it resets the game to the splash.
	/// </summary>
	public static void PopupErrorAndResetCoreWithStrings(string inMessage, string inTitle)
	{
		AJPWWindowManager.QueuePopupOK(inMessage, inTitle, inButton => CoreReset());
	}

	/// <summary>
	/// Queues the popup that offers notifications, unless the player has seen it (it sets bit 7
	/// of user var 20515 when it closes).
	/// </summary>
	public static void QueueRegisterForNotificationsPopupIfNeverSeen()
	{
		if (UserInfo.Me == null || UserInfo.Me.GetUserVarBit("20515", 7))
		{
			return;
		}

		GameUIManager ui = GameUIManager.instance;
		if (ui != null)
		{
			ui.QueueWindow(UIWindowId.RegisterForNotifications);
		}
	}

	/// <summary>
	/// Body of the "new version installed" notice: names the running version.
	/// </summary>
	public static string GetNewVersionNotificationString()
	{
		return string.Format(ParentAndNoticeTexts.NewVersion, GlobalSettingsManager.instance.version);
	}

	public static string GetParentPermissionPopupTitle()
	{
		return ParentAndNoticeTexts.ParentPermissionTitle;
	}

	public static string GetParentPermissionPopupMessage(UI_Window_ParentPermission.Mode inMode)
	{
		return inMode == UI_Window_ParentPermission.Mode.Disabled
			? ParentAndNoticeTexts.ParentPermissionDisabled
			: ParentAndNoticeTexts.ParentPermissionExpired;
	}

	/// <summary>
	/// Texts with no localisation row in the charts the program ships.
	/// </summary>
	private static class ParentAndNoticeTexts
	{
		public const string NewVersion = "You are now playing version {0}.";
		public const string ParentPermissionTitle = "Parent Permission";
		public const string ParentPermissionExpired = "Your account needs a parent's permission. Ask a parent to open the email we sent, or send it again.";
		public const string ParentPermissionDisabled = "Your account has been turned off by a parent.";
	}

	#endregion

	#region Time and sound

	/// <summary>
	/// Device time minus server time.
	/// </summary>
	public static TimeSpan diffTime
	{
		get { return -CoreDateUtils.ServerOffset; }
	}

	private static bool _newDayWatchRunning;

	/// <summary>
	/// Sends "NewDay" each time the date (by DateUtils.Now) changes, for as long as the game runs
	/// (one watcher).
	/// </summary>
	public static IEnumerator CheckNewDay()
	{
		if (_newDayWatchRunning)
		{
			yield break;
		}

		_newDayWatchRunning = true;
		DateTime today = DateUtils.Now.Date;
		while (true)
		{
			float waitUntil = Time.realtimeSinceStartup + 1f;
			while (Time.realtimeSinceStartup < waitUntil)
			{
				yield return null;
			}

			DateTime now = DateUtils.Now.Date;
			if (now != today)
			{
				today = now;
				CoreMessageManager.SendMessage("NewDay");
			}
		}
	}

	/// <summary>
	/// Plays a sound def as a UI sound.
	/// </summary>
	public static void PlaySound(string inAudioDefID)
	{
		CoreAudioManager.PlaySound(inAudioDefID);
	}

	#endregion
}
