using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Knows which level the player is in and moves between levels. A level that is a server room
/// (world, den, party, hideout, tutorial...) is joined first: the join request goes to the server
/// and the level's scene is loaded when "Network.rj.success" comes back (whoever asked for the
/// join). Menu levels, and every level while no server is connected, load at once. During a load
/// CoreLoadingManager.IsLoading and IsLoading are set (server replies that must wait are held by XtRouter), the
/// previous level scene is unloaded, the new one is loaded beside Main by the engine's
/// SceneManager, and "LevelLoaded" (plus "FirstLevelInit" / "FirstWorldInit" the first time) is
/// sent. Once Core has loaded, the login level (GlobalSettingsManager.loginLevelID) is brought up.
/// </summary>
public class RoomManager : LevelManager
{
	public static new RoomManager instance
	{
		get { return SingletonManagerBase<RoomManager>.instance; }
	}

	private LevelDef _currentLevelDef;
	private LevelDef _previousLevelDef;
	private LevelDef _pendingLevelDef;
	private List<string> _loadedScenes = new List<string>();
	private bool _firstLevelInitSent;
	private bool _firstWorldInitSent;
	private bool _loadingLevel;
	private bool _offlineGame;

	/// <summary>
	/// Seconds a game's level waits for the game's manager to start once the level is in.
	/// </summary>
	public static float MiniGameStartTimeout = 10f;

	public LevelDef CurrentLevelDef
	{
		get { return _currentLevelDef; }
	}

	public LevelDef PreviousLevelDef
	{
		get { return _previousLevelDef; }
	}

	public override LevelDef currentLevelDef
	{
		get { return _currentLevelDef; }
	}

	public override LevelDef previousLevelDef
	{
		get { return _previousLevelDef; }
	}

	public string CurrentLevelID
	{
		get { return _currentLevelDef != null ? _currentLevelDef.defID : null; }
	}

	/// <summary>
	/// The server room name of the last join (e.g. "den" + owner, or level name "#" shard).
	/// </summary>
	public string CurrentRoomName { get; private set; }

	public string CurrentDenUserName { get; private set; }

	public bool IsLoadingLevel
	{
		get { return _loadingLevel; }
	}

	public bool IsWorld
	{
		get { return IsType(ELevelType.WORLD); }
	}

	public bool IsDen
	{
		get { return IsType(ELevelType.DEN); }
	}

	/// <summary>In a pack's hideout room (not the hideout level a player without a pack starts one in).</summary>
	public bool IsHideout
	{
		get { return IsType(ELevelType.HIDEOUT) && CurrentRoomName != null && CurrentRoomName.StartsWith("hideout_", StringComparison.Ordinal); }
	}

	public bool IsUsersDen
	{
		get { return IsDen && !string.IsNullOrEmpty(CurrentDenUserName) && string.Equals(CurrentDenUserName, UserInfo.Me.UserName, StringComparison.OrdinalIgnoreCase); }
	}

	private bool IsType(ELevelType inType)
	{
		return _currentLevelDef != null && _currentLevelDef.levelType == inType;
	}

	public override void Init()
	{
		base.Init();
		CoreMessageManager.AddListener<RoomJoinSuccessMessage>("Network.rj.success", OnRoomJoinSuccess);
		CoreMessageManager.AddListener<RoomJoinFailedMessage>("Network.rj.fail", OnRoomJoinFailed);
		CoreMessageManager.AddListener("CoreLoaded", OnCoreLoaded);
	}

	public override void Deinit()
	{
		CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", OnRoomJoinSuccess);
		CoreMessageManager.RemoveListener<RoomJoinFailedMessage>("Network.rj.fail", OnRoomJoinFailed);
		CoreMessageManager.RemoveListener("CoreLoaded", OnCoreLoaded);
		base.Deinit();
	}

	private void OnCoreLoaded(Message inMessage)
	{
		// Only Core's load (not the splash's) brings up the login level.
		if (CoreBase<Core>.instance == null || !CoreBase<Core>.loaded)
		{
			return;
		}
		if (_currentLevelDef == null && !_loadingLevel && GlobalSettingsManager.instance != null)
		{
			TeleportToLevel(GlobalSettingsManager.instance.loginLevelID, false, true);
		}
	}

	/// <summary>
	/// Finds a level by def id, else by def name.
	/// </summary>
	public static LevelDef FindLevelDef(string inLevelDefIDOrName)
	{
		if (string.IsNullOrEmpty(inLevelDefIDOrName))
		{
			return null;
		}
		LevelDef def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inLevelDefIDOrName, true);
		if (def == null)
		{
			def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName(inLevelDefIDOrName);
		}
		return def;
	}

	/// <summary>
	/// A level that is a room on the server is joined before it loads. A pack's hideout is joined
	/// through the pack (LoadHideoutLevel); loaded by its id, it is where a player without a pack
	/// starts one, alone.
	/// </summary>
	public static bool IsServerRoom(LevelDef inDef)
	{
		switch (inDef.levelType)
		{
			case ELevelType.MAIN_MENU:
			case ELevelType.MINIGAME:
			case ELevelType.EDITOR:
			case ELevelType.HIDEOUT:
				return false;
			default:
				return true;
		}
	}

	/// <summary>
	/// Goes to a level by def id or def name (the flags are kept for the callers: a load screen is
	/// always shown; a level already loaded is reloaded only when forced).
	/// </summary>
	public override void TeleportToLevel(string inLevelDefIDOrName, bool inShowLoadScreen = false, bool inForce = false)
	{
		LevelDef def = FindLevelDef(inLevelDefIDOrName);
		if (def == null)
		{
			Dbg.LogError("RoomManager.TeleportToLevel: no level " + inLevelDefIDOrName);
			return;
		}
		if (!inForce && def == _currentLevelDef && !_loadingLevel)
		{
			return;
		}
		GCR.instance.StartCoroutine(LoadLevel(def.defID));
	}

	/// <summary>
	/// Joins the level's room (the load follows the join reply) or loads it at once; ends when the
	/// level is in or the join failed.
	/// </summary>
	public IEnumerator LoadLevel(string inLevelDefIDOrName)
	{
		LevelDef def = FindLevelDef(inLevelDefIDOrName);
		if (def == null)
		{
			Dbg.LogError("RoomManager.LoadLevel: no level " + inLevelDefIDOrName);
			yield break;
		}
		if (IsServerRoom(def) && NetworkManager.IsLoggedIn)
		{
			_pendingLevelDef = def;
			RoomXtHandler.RequestJoinRoom(def, false);
			while (_pendingLevelDef == def)
			{
				yield return null;
			}
			while (_loadingLevel)
			{
				yield return null;
			}
		}
		else
		{
			yield return GCR.instance.StartCoroutine(ActuallyLoadLevel(def, true));
		}
	}

	/// <summary>
	/// Back to the level before this one; from a menu level, to the hub, unless nobody had logged in
	/// (a game from the offline menu goes back to the login level and its menu).
	/// </summary>
	public void LoadPreviousLevel()
	{
		LevelDef def = _previousLevelDef;
		if (def == null || def.levelType == ELevelType.MAIN_MENU && NetworkManager.IsLoggedIn && !_offlineGame)
		{
			def = FindLevelDef("1446") ?? def;
		}
		if (def != null)
		{
			GCR.instance.StartCoroutine(LoadLevel(def.defID));
		}
	}

	/// <summary>
	/// Joins the den of a user ("den" + name); the level follows the join reply.
	/// </summary>
	public void LoadDenLevel(string inUserName, bool inConfirmLanguage = false)
	{
		CurrentDenUserName = inUserName;
		DenXtHandler.RequestJoinDenByUserName(inUserName, -1, false, inConfirmLanguage);
	}

	public void LoadDenLevelViaPortal(int inPortalDbUserId, bool inConfirmLanguage = false)
	{
		CurrentDenUserName = null;
		DenXtHandler.RequestJoinDen("den" + inPortalDbUserId, inPortalDbUserId, false, inConfirmLanguage);
	}

	public void LoadEpicDenLevel(string inDenUserName)
	{
		CurrentDenUserName = inDenUserName;
		DenXtHandler.RequestJoinEpicDen(inDenUserName);
	}

	public void LoadHideoutLevel()
	{
		DenXtHandler.RequestJoinPackHideout();
	}

	public void LoadPartyLevel(string inPartyDefID, bool inDebugIgnoreAvailability = false)
	{
		PartyXtHandler.RequestJoin(inPartyDefID, inDebugIgnoreAvailability);
	}

	/// <summary>
	/// Swaps the loaded level for another without a room join (a den switching rooms).
	/// </summary>
	public void SwitchCurrentLevel(string inLevelDefID)
	{
		LevelDef def = FindLevelDef(inLevelDefID);
		if (def != null)
		{
			GCR.instance.StartCoroutine(ActuallyLoadLevel(def, true));
		}
	}

	private void OnRoomJoinSuccess(RoomJoinSuccessMessage inMessage)
	{
		if (inMessage.OriginalMessage != null)
		{
			CurrentRoomName = inMessage.OriginalMessage.RoomName;
			if (CurrentRoomName != null && CurrentRoomName.StartsWith("den") && inMessage.LevelDef.levelType == ELevelType.DEN)
			{
				CurrentDenUserName = CurrentRoomName.Substring(3).Split('#', '|')[0];
			}
		}
		_pendingLevelDef = null;
		GCR.instance.StartCoroutine(ActuallyLoadLevel(inMessage.LevelDef, true));
	}

	private void OnRoomJoinFailed(RoomJoinFailedMessage inMessage)
	{
		_pendingLevelDef = null;
	}

	/// <summary>
	/// Loads a level's scene in place of the current one. Replies that arrive meanwhile are held
	/// (IsLoading) and delivered once the load screen is gone.
	/// </summary>
	public IEnumerator ActuallyLoadLevel(LevelDef inLevelDef, bool inFade = true)
	{
		if (inLevelDef == null)
		{
			yield break;
		}
		while (_loadingLevel)
		{
			yield return null;
		}
		// Replies that follow the join (the room's avatars) wait for the level from here on.
		IsLoading = true;
		while (CoreLoadingManager.IsFading)
		{
			yield return null;
		}
		// A caller that has already faded to the load screen (the login) is not faded again.
		bool faded = !inFade || CoreLoadingManager.IsLoading;
		_loadingLevel = true;
		IsLoading = true;
		CoreLoadingManager.IsLoading = true;

		if (!faded)
		{
			CoreLoadingManager.FadeToLoadScreen(() => { faded = true; });
		}
		while (!faded)
		{
			yield return null;
		}
		CoreLoadingManager.IsLoading = true;

		// A game's level with nobody logged in (a game from the offline menu) first logs into the
		// fake server, so that the game can read UserInfo.Me.User and its avatars (the current one
		// wears a game's emote); leaving it goes back to the login level (LoadPreviousLevel).
		if (inLevelDef.levelType != ELevelType.MINIGAME)
		{
			if (_offlineGame)
			{
				// The avatar the game made for itself goes with it (the login level has none).
				Avatar_Local.DestroyInstance();
			}
			_offlineGame = false;
		}
		else if (UserInfo.Me.User == null)
		{
			_offlineGame = true;
			NetworkManager.LoginToFakeServer();
			while ((UserInfo.Me.User == null || UserInfo.Me.User.AvatarList.Count == 0) && NetworkManager.IsConnected)
			{
				yield return null;
			}
		}

		for (int i = 0; i < _loadedScenes.Count; i++)
		{
			SceneManager.UnloadSceneAsync(_loadedScenes[i]);
		}
		_loadedScenes.Clear();

		if (_currentLevelDef != null)
		{
			_previousLevelDef = _currentLevelDef;
		}
		_currentLevelDef = inLevelDef;

		yield return LoadScene(inLevelDef.UnityLevelName);
		yield return LoadScene(inLevelDef.AdditiveUnityLevelName);
		if (inLevelDef.levelType == ELevelType.MINIGAME)
		{
			// A game's level is the active scene while it is up: what the game instantiates
			// belongs to it and goes with it.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(inLevelDef.UnityLevelName));
		}

		CoreMessageManager.SendMessage("LevelLoaded");
		MessageDispatcher.SendMessage("LevelLoaded");
		if (!_firstLevelInitSent)
		{
			_firstLevelInitSent = true;
			CoreMessageManager.SendMessage("FirstLevelInit");
		}
		if (!_firstWorldInitSent && inLevelDef.levelType == ELevelType.WORLD)
		{
			_firstWorldInitSent = true;
			CoreMessageManager.SendMessage("FirstWorldInit");
		}

		// A game's level, however it was loaded (a join, a server's start, a menu's teleport), sets
		// its game going once the game's manager has started, while the replies that follow (its
		// start "ms") are still held.
		if (inLevelDef.levelType == ELevelType.MINIGAME)
		{
			float giveUpAt = Time.realtimeSinceStartup + MiniGameStartTimeout;
			MiniGames.MiniGameBase game;
			while ((game = MiniGames.MiniGameBase.baseInstance) == null || !game.IsManagedStarted)
			{
				if (Time.realtimeSinceStartup > giveUpAt)
				{
					Dbg.LogError("No minigame started in level " + inLevelDef.defID);
					break;
				}
				yield return null;
			}
			if (game != null && game.IsManagedStarted)
			{
				game.MiniGameInit();
				if (_offlineGame)
				{
					// Nothing joined it (the offline menu's teleport): joined, for its gems, and
					// started, as SharedUtils.LoadMiniGame does.
					MinigameXtHandler.Join(ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(game.miniGameID, true));
					MinigameXtHandler.Start(game.miniGameID);
				}
			}
		}

		CoreLoadingManager.FadeOutFromLoadScreen();
		while (CoreLoadingManager.IsFading)
		{
			yield return null;
		}
		CoreLoadingManager.IsLoading = false;
		IsLoading = false;
		_loadingLevel = false;
	}

	private IEnumerator LoadScene(string inSceneName)
	{
		if (string.IsNullOrEmpty(inSceneName) || inSceneName == "-1")
		{
			yield break;
		}
		AsyncOperation op = SceneManager.LoadSceneAsync(inSceneName, LoadSceneMode.Additive);
		_loadedScenes.Add(inSceneName);
		if (op != null)
		{
			yield return op;
		}
	}
}
