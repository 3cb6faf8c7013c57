/*
 * Base component for a minigame scene, run through a managed lifecycle of UAwake, MStart, MUpdate
 * and MOnDestroy. UAwake publishes the static baseInstance and builds a reflection route table for
 * network messages. MStart snapshots gems, resolves miniGameDef and registers listeners that
 * MOnDestroy removes again. Each unpaused MUpdate advances the game clock and drives the
 * registered MiniGameObjects, and a nesting pause counter gates that loop. Subclasses override
 * StartGame, the GameOver hooks and the Handle*Message methods. The base handles gems, play
 * counts, avatar loading, back-button quitting, and teardown of pools and minigame UI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MiniGames
{

/// <summary>
/// baseInstance tracks only one minigame: each UAwake overwrites it and MOnDestroy clears it.
/// </summary>
[ManagedBehaviourManager("RoomManager")]
public class MiniGameBase : ManagedBehaviour
{
	public class Prize
	{
		public string name;
		public Texture2D icon;
	}

	/// <summary>
	/// One avatar slot: whose avatar to load, which inventory avatar, where to place it, and, once
	/// loaded, the created actor in avatar. As a struct it is edited in place through
	/// _gameAvatarInfo[index], since a local copy would not update the array.
	/// </summary>
	public struct MiniGameAvatarInfo
	{
		// Set ONE of "userName" and "userNameForDisplay"
		public string	userName;				// Name of user we are loading the avatar for
		public string	userNameForDisplay;		// Name to set on loaded avatar (this overrides "userName")
		/// <summary>
		/// Looked up in the user's avatar inventory by LoadAvatar through GetAvatarByInvId.
		/// </summary>
		public int		avatarInvId;
		public Transform avatarTransform;
		public ActorBase avatar;
		/// <summary>
		/// Passed to AvatarManager.CreateAvatarNow as the actor definition for the new avatar.
		/// </summary>
		public string	avatarActorDefID;
		/// <summary>
		/// When true, the finished avatar is parented under avatarTransform and its local scale is
		/// reset to one.
		/// </summary>
		public bool		parentToTransform;
	}

	public static string	lastLoadMinigameID;

	/// <summary>
	/// MStart resolves this to miniGameDef only when BaseDef.isValidDefID accepts it. It is also
	/// sent with gem, prize and achievement requests.
	/// </summary>
	[Space(6)]
	[RootSelectorCompact("MiniGame ID", "MiniGameChartData")]
	public string	miniGameID = string.Empty;

	/// <summary>
	/// Stays null until MStart resolves a valid miniGameID. IncrementPlayCount skips while it is
	/// null, and GetGameSplashImageFromBundle waits for it.
	/// </summary>
	protected MiniGameDef	miniGameDef;
	
	/// <summary>
	/// Captured in MStart so MOnDestroy can pass it back to SharedUtils.EnableAutoRotate on exit.
	/// </summary>
	private ScreenOrientation _screenOrientationPreference;

	/// <summary>
	/// When true, losing focus or pausing the app on a mobile device outside the editor calls
	/// ExitGame.
	/// </summary>
	protected bool _exitGameIfFocusChange = false;
	
	public bool ExitGameIfFocusChange
	{
		get => _exitGameIfFocusChange;
		set => _exitGameIfFocusChange = value;
	}
	
	/// <summary>
	/// Filled through AddObject. Each unpaused MUpdate awakens, starts and updates these objects in
	/// that order.
	/// </summary>
	private List<MiniGameObject>	_miniGameObjects = new List<MiniGameObject>();
	
	/// <summary>
	/// Seconds summed from Time.deltaTime in MUpdate; nothing is added while paused.
	/// </summary>
	protected float					_gameTime;
	public float GameTime => _gameTime;
	/// <summary>
	/// Local gem balance. InitGems seeds it from UserInfo.Me.Gems, GiveGems raises it by the
	/// unmultiplied amount, and UseGems lowers it.
	/// </summary>
	private int						_gems;
	private int						_startGemCount;
	/// <summary>
	/// Net change since MStart. For example, starting at 100, GiveGems(30) then UseGems(10) gives
	/// 120 - 100 = 20.
	/// </summary>
	protected int TotalGemsGiven => _gems - _startGemCount;
	
	/// <summary>
	/// A nesting counter rather than a flag. Each Pause adds one and only the first calls
	/// OnGamePaused; each UnPause removes one and the pause ends when it returns to zero.
	/// </summary>
	private int								_paused;
	private int								_savedTargetFrameRate;
	private int								_savedTargetVSyncCount;
	/// <summary>
	/// Set by SetUpAvatars or SetUpAvatarByIndex. The SetAvatar* helpers do nothing while it is
	/// null.
	/// </summary>
	private MiniGameAvatarInfo[]			_gameAvatarInfo;

	/// <summary>
	/// Reads miniGameDef, so it needs MStart to have resolved a valid ID.
	/// </summary>
	public CurrencyType CurrencyAwarded => miniGameDef.currencyAwarded;
	
	/// <summary>
	/// Result of the most recent GameOver call.
	/// </summary>
	protected EWinCondition _winCondition;
	public EWinCondition winCondition => _winCondition;
	
	private bool _autoUpdatePlayCount = true;

	/// <summary>
	/// When false, GameOver never increments the play count, whatever the condition.
	/// </summary>
	protected bool AutoUpdatePlayCount
	{
		get => _autoUpdatePlayCount;
		set => _autoUpdatePlayCount = value;
	}

	/// <summary>
	/// ALWAYS counts every GameOver; any other value counts only a GameOver with that exact result.
	/// </summary>
	private EWinCondition _updatePlayCountOnCondition = EWinCondition.ALWAYS;
	protected EWinCondition UpdatePlayCountOnCondition
	{
		get => _updatePlayCountOnCondition;
		set => _updatePlayCountOnCondition = value;
	}

	/// <summary>
	/// Set by MiniGameInit just before StartGame runs.
	/// </summary>
	protected bool Initialized { get; set; }
	/// <summary>
	/// Static handle to the live minigame: assigned in UAwake, reset to null in MOnDestroy.
	/// </summary>
	public static MiniGameBase baseInstance = null;


	/// <summary>
	/// Runs before MStart. It builds the message route table before any listener is registered, so
	/// routing is ready when the first message arrives.
	/// </summary>
	public override void UAwake()
	{
		base.UAwake();
		baseInstance = this;
		EnableMiniGameTargetFrameRate();
		SetupMinigameMessageAttributes();

		CoreSharedUtils.ClearAssets();
	}

	/// <summary>
	/// Gems are snapshotted here, so TotalGemsGiven counts only changes made after the minigame
	/// starts.
	/// </summary>
	public override void MStart()
	{
		_screenOrientationPreference = Screen.orientation;
		
		// Pushed onto the shared back-button stack; MOnDestroy pops the same delegate.
		BackButtonHandler.Push(OnBackButton);
	
		InitGems();

		// Setup minigame
		if (BaseDef.isValidDefID(miniGameID))
			miniGameDef = MiniGameChartData.GetDefWithDefID(miniGameID);

		//Listen for start/leave messages
		string inBundleID = string.Empty;
		// MOnDestroy removes these four listeners by the same names, handlers and empty bundle ID.
		// A change here must be mirrored there.
		CoreMessageManager.AddListener("Network.ms", OnMinigameStart, inBundleID);
		CoreMessageManager.AddListener("Network.mm", OnBaseMinigameMessage, inBundleID);
		CoreMessageManager.AddListener("Network.ml", OnMinigameLeave, inBundleID);
		CoreMessageManager.AddListener("Network.mpc", OnMinigamePayment, inBundleID);

		// GameObject.Find returns one active object named WindowEdit, if any, and it is destroyed
		// when the minigame starts.
		GameObject windowEditGO = GameObject.Find("WindowEdit");
		if(windowEditGO != null) Destroy(windowEditGO);
		
		MiniGameAudioBase.PlaySplashMusic();
	}
	
	public override void MUpdate()
	{
		// While paused, the game clock, base.MUpdate and the MiniGameObjects all stay still.
		if (IsPaused())
			return;
		
		base.MUpdate();

		_gameTime += Time.deltaTime;

		// Separate passes give MAwake to every object whose awaked flag is false before any MStart
		// runs, and every pending MStart before any MUpdate runs in the same frame.
		for(int i=0; i<_miniGameObjects.Count; i++)
		{
			if(_miniGameObjects[i].awaked == false)
				_miniGameObjects[i].MAwake();
		}

		for(int i=0; i<_miniGameObjects.Count; i++)
		{
			if(!_miniGameObjects[i].started)
				_miniGameObjects[i].MStart();
		}

		for(int i=0; i<_miniGameObjects.Count; i++)
		{
			_miniGameObjects[i].MUpdate();
		}
	}

	/// <summary>
	/// Unity calls this when the application is paused; a pause can end the game through
	/// FocusChangeExit.
	/// </summary>
	protected virtual void OnApplicationPause(bool inPaused)
	{
		if (inPaused)
		{
			FocusChangeExit();
		}
	}

	protected virtual void OnApplicationFocus(bool inFocus)
	{
		if (inFocus == false)
		{
			FocusChangeExit();
		}
	}

	/// <summary>
	/// Exits only when _exitGameIfFocusChange is set, outside the editor, and on a mobile platform.
	/// </summary>
	void FocusChangeExit()
	{
		if (_exitGameIfFocusChange && !CorePlatformUtils.IsEditor && CorePlatformUtils.IsMobile)
		{
			ExitGame();
		}
	}
	
	
	/// <summary>
	/// Scans every DenAccessoryDef in the chart and returns a new list of those with the given
	/// itemType; the list is empty if none match.
	/// </summary>
	public List<DenAccessoryDef> GetDenAccessoryList(DenAccessoryDef.EItemType inItemType)
	{
		List<DenAccessoryDef> list = new List<DenAccessoryDef>();

		for(int i=0; i<ChartDataManager.instance.denAccessoryChartData.defList.Count; i++)
		{
			DenAccessoryDef def = ChartDataManager.instance.denAccessoryChartData.defList[i];

			if(def.itemType == inItemType)
				list.Add(def);
		}

		return list;
	}
	
	// This should be overriden to perform any actions
	// that should take place when the other person in a networked 
	// minigame exits
	public virtual void OnOpponentLeave()
	{
	}
	
	/// <summary>
	/// Each shorter overload fills in one default and forwards: no parent, the Default layer, zero
	/// local position and rotation, and unit scale.
	/// </summary>
	public IEnumerator InstanceDenAccessoryObject(string inDefID)
	{
		yield return InstanceDenAccessoryObject(inDefID, null);
	}
	
	public IEnumerator InstanceDenAccessoryObject(string inDefID, Transform inParent)
	{
		yield return InstanceDenAccessoryObject(inDefID, inParent, LayerMask.NameToLayer("Default"));
	}
	
	public IEnumerator InstanceDenAccessoryObject(string inDefID, Transform inParent, int inLayerMask)
	{
		yield return InstanceDenAccessoryObject(inDefID, inParent, inLayerMask, CoreSharedUtils.Zero);
	}
	
	public IEnumerator InstanceDenAccessoryObject(string inDefID, Transform inParent, int inLayerMask, Vector3 inLocalPosition)
	{
		yield return InstanceDenAccessoryObject(inDefID, inParent, inLayerMask, inLocalPosition, CoreSharedUtils.Zero);
	}
	
	public IEnumerator InstanceDenAccessoryObject(string inDefID, Transform inParent, int inLayerMask, Vector3 inLocalPosition, Vector3 inLocalRotation)
	{
		yield return InstanceDenAccessoryObject(inDefID, inParent, inLayerMask, inLocalPosition, inLocalRotation, CoreSharedUtils.One);
	}
	
	public IEnumerator InstanceDenAccessoryObject(string inDefID, Transform inParent, int inLayerMask, Vector3 inLocalPosition, Vector3 inLocalRotation, Vector3 inLocalScale)
	{
		// inDefID must name an existing DenAccessoryDef, because def is used directly to build the
		// path.
		DenAccessoryDef def = DenAccessoryChartData.GetDefWithDefID(inDefID);
		GameObject asset = null;
		// For example, a bundleID of "rug01" gives the path "DenAccessories/rug01/Model/".
		string path = "DenAccessories/" + def.bundleID + "/Model/";

		// Waits for the nested load coroutine to finish; its callback stores the instantiated copy
		// in asset before the transform setup below.
		yield return this.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(path, (GameObject loadedAsset) =>
		{
			asset = loadedAsset;
		},
		    BundleLoadType.InstantiateAsset,     // InstantiateAsset allows for more than one copy in a minigame
            BundleQueue.DenItemMesh,
            AssetQualityLevel.Low
		));

		// Asset is guaranteed non-null here since we'd throw an exception if load was unsuccessful
		asset.transform.parent = inParent;
		// Rotation is given in Euler degrees and converted to a quaternion.
		asset.transform.localPosition = inLocalPosition;
		asset.transform.localRotation = Quaternion.Euler(inLocalRotation);
		asset.transform.localScale = inLocalScale;
		// inLayerMask is used as a layer index, as produced by LayerMask.NameToLayer in the
		// shorter overload.
		asset.transform.SetLayer(inLayerMask);
	}
	
	/// <summary>
	/// Starts play. Initialized is set before StartGame so overrides already see it as true.
	/// </summary>
	public void MiniGameInit()
	{
		Initialized = true;
		StartGame();
	}

	protected virtual void StartGame()
	{
	}

	/// <summary>
	/// Reverses MStart: it pops the back button, removes the listeners, and restores orientation
	/// and time scale. In UseUpdatedBundles mode it also tears down pools and minigame UI.
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();
	
		BackButtonHandler.Pop(OnBackButton);

		string inBundleID = string.Empty;
		CoreMessageManager.RemoveListener("Network.ms", OnMinigameStart, inBundleID);
		CoreMessageManager.RemoveListener("Network.mm", OnBaseMinigameMessage, inBundleID);
		CoreMessageManager.RemoveListener("Network.ml", OnMinigameLeave, inBundleID);
		CoreMessageManager.RemoveListener("Network.mpc", OnMinigamePayment, inBundleID);

		DisableMiniGameTargetFrameRate();

		if (GlobalSettingsManager.instance != null && GlobalSettingsManager.instance.bundleMode == ASBundleMode.UseUpdatedBundles)
		{
			// Layer the three widget loops below filter on.
			int minigameUILayer = GetLayer.MiniGameUI(false);

			// FindObjectOfType finds at most one active pool manager. Its pools are destroyed
			// together with every instance, spawned or not.
			GameObjectPoolManager objectPoolMgr = FindObjectOfType<GameObjectPoolManager>();

			if (objectPoolMgr != null)
			{
				objectPoolMgr.RemoveAllPools();
			}

			// Atlases are not released while pooled prefabs still reference them,
			// so destroy all UI widgets on the minigame layer.
			UISprite[] sprites = Resources.FindObjectsOfTypeAll<UISprite>();
			// Resources.FindObjectsOfTypeAll also returns assets and hidden objects. The hideFlags
			// check keeps ordinary scene objects, and the layer check keeps minigame UI. A sprite
			// is destroyed only if it still had an atlas, after that atlas is unset.
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i].hideFlags != HideFlags.None) continue;
				if (sprites[i].gameObject.layer != minigameUILayer) continue;

				if (sprites[i].atlas != null)
				{
					sprites[i].atlas = null;
					Destroy(sprites[i]);
				}
			}

			// Same filter for textures: only those with a mainTexture have it cleared and the
			// component destroyed.
			UITexture[] textures = Resources.FindObjectsOfTypeAll<UITexture>();
			for (int i = 0; i < textures.Length; i++)
			{
				if (textures[i].hideFlags != HideFlags.None) continue;
				if (textures[i].gameObject.layer != minigameUILayer) continue;

				if (textures[i].mainTexture != null)
				{
					textures[i].mainTexture = null; // only garbage collecting 
					Destroy(textures[i]);
				}
			}

			// Same filter for labels: only those with a trueTypeFont have it cleared and the
			// component destroyed.
			UILabel[] labels = Resources.FindObjectsOfTypeAll<UILabel>();
			for (int i = 0; i < labels.Length; i++)
			{
				if (labels[i].hideFlags != HideFlags.None) continue;
				if (labels[i].gameObject.layer != minigameUILayer) continue;

				if (labels[i].trueTypeFont != null)
				{
					labels[i].trueTypeFont = null; // only garbage collecting 
					Destroy(labels[i]);
				}
			}

			// Called last, after the pools and widget references above are gone.
			CoreSharedUtils.ClearAssets(true);
		}

		// From here on, code reading baseInstance sees no active minigame.
		baseInstance = null;

		// Restores the orientation captured in MStart.
		SharedUtils.EnableAutoRotate(true, false, _screenOrientationPreference);

		// The pause counter is not reset here, so this undoes any timeScale of 0 left by
		// OnGamePaused.
		Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Records the result and runs the matching hook; any other EWinCondition, such as ALWAYS, runs
	/// none. It then counts a play if the UpdatePlayCount rules allow.
	/// </summary>
	public virtual void GameOver(EWinCondition inWinCondition)
	{
		_winCondition = inWinCondition;

		switch(inWinCondition)
		{
			case EWinCondition.FAILURE:
				Failure();
				break;
			case EWinCondition.SUCCESS:
				Success();
				break;
			case EWinCondition.TIE:
				Tie();
				break;
		}

		UpdatePlayCount(inWinCondition);
	}

	/// <summary>
	/// Overrides that skip the base call also skip the results music.
	/// </summary>
	public virtual void Success()
	{
		MiniGameAudioBase.PlayResultsSucceed();
	}
	public virtual void Failure()
	{
		MiniGameAudioBase.PlayResultsFail();
	}
	public virtual void Tie()
	{
	}
	
	public virtual void Replay()
	{
		CoreSharedUtils.ClearAssets();
	}

	/// <summary>
	/// Reached from the console, the quit popup and FocusChangeExit. timeScale is reset first so a
	/// paused game does not leave the next level at 0.
	/// </summary>
	[MGConsoleCommand]
	public virtual void ExitGame()
	{
		Time.timeScale = 1.0f;
		RoomManager.instance.LoadPreviousLevel();
	}

	private void InitGems()
	{
		_gems = UserInfo.Me.Gems;
		_startGemCount = _gems;
	}

	/// <summary>
	/// Objects added here are driven by MUpdate until RemoveObject. Adding the same object twice
	/// makes it update twice per frame.
	/// </summary>
	public void AddObject(MiniGameObject inMiniGameObject)
	{
		_miniGameObjects.Add(inMiniGameObject);
	}

	public void RemoveObject(MiniGameObject inMiniGameObject)
	{
		_miniGameObjects.Remove(inMiniGameObject);
	}

	/// <summary>
	/// For example, with UpdatePlayCountOnCondition set to SUCCESS, GameOver(FAILURE) leaves the
	/// count alone and GameOver(SUCCESS) increments it.
	/// </summary>
	protected void UpdatePlayCount(EWinCondition inWinCondition)
	{
		bool updatePlayCount = AutoUpdatePlayCount && ( _updatePlayCountOnCondition == EWinCondition.ALWAYS ||
														_updatePlayCountOnCondition == inWinCondition);
		if ( updatePlayCount)
		{
			IncrementPlayCount();
		}
	}

	public void IncrementPlayCount()
	{
        // Guard against miniGameDef not being initialized.
        if (miniGameDef != null)
		{
			// Increments the user variable named by the def's gameCountVar.
			MiniGameUserData.Shared.IncrementPlayCount(miniGameDef.gameCountVar);
        }
	}

	/// <summary>
	/// Returns 1 in fake-server mode or for non-members. Members get the integer read from
	/// MiniGameBalanceChartData for that ID.
	/// </summary>
	public int FindGemMultiplier()
	{
		int mgBalMulti = 1;

		if (NetworkManager.IsFakeServerMode == false)
		{
			if (UserInfo.Me.User.isMember)
			{
				mgBalMulti = MiniGameBalanceChartData.GetIntWithDefID("38984", 0);
			}
		}

		return mgBalMulti;
	}

	/// <summary>
	/// The local balance grows by the raw amount, while the request uses the multiplied amount. For
	/// example, 10 gems with a multiplier of 2 adds 10 locally and sends 20. If the result is zero
	/// or negative, including with a multiplier of 0, nothing is sent.
	/// </summary>
	public void GiveGems(int inGems)
	{
		_gems += inGems;

		//apply Multiplier 
		int mgBalMulti = FindGemMultiplier();
		inGems *= mgBalMulti;

		if (inGems > 0)
		{
			MinigameXtHandler.GiveGems(inGems, miniGameID);
		}

	}

	/// <summary>
	/// Only the local balance changes. When the balance is too low, for example 5 gems against a
	/// cost of 8, it returns false and stays untouched.
	/// </summary>
	public bool UseGems(int inGems)
	{
		if (_gems >= inGems)
		{
			_gems -= inGems;
			return true;
		}

		return false;
	}

	// GIVE PRIZES

	public void GivePrize(Prize inPrize)
	{
		// No longer supported
	}

	public void GiveRandomPrize(int prizeArrayIndex = 0)
	{
		// Sends the "hp" command with prizeArrayIndex as text.
		MinigameXtHandler.SendMessage(miniGameID, new string[]{ "hp", prizeArrayIndex.ToString() });
	}


	// AVATAR

	public void SetUpAvatars(MiniGameAvatarInfo[] inGameAvInfo)
	{
		// Keeps the caller's array, then loads every slot. Slots without cached avatar data finish
		// later through the network callback in LoadAvatar.
		_gameAvatarInfo = inGameAvInfo;

		for(int i=0; i<_gameAvatarInfo.Length; i++)
			LoadAvatar(i);
		
	}

	//set up a single avatar when we don't want to create/show everyone at once.
	public void SetUpAvatarByIndex(MiniGameAvatarInfo[] inGameAvInfo, int index)
	{
		// Replaces the whole array, so avatars loaded from an earlier array are no longer tracked
		// here.
		_gameAvatarInfo = inGameAvInfo;

		//only load the avatar requested
		if(index < _gameAvatarInfo.Length)
			LoadAvatar(index);
	}

	/// <summary>
	/// Reports bad input through Dbg.Report and carries on. It copies position and rotation from
	/// avatarTransform and, when requested, parents the avatar and resets its scale.
	/// </summary>
	private void finishLoadOtherAvatar(int inGameAvIndex, ActorBase inAvatar)
	{
		if (inGameAvIndex >= _gameAvatarInfo.Length)
			Dbg.Report("inGameAvIndex is out of range");

		if (inAvatar == null)
			Dbg.Report("inAvatar is NULL - MiniGame will break after this point");

		_gameAvatarInfo[inGameAvIndex].avatar = inAvatar;
		_gameAvatarInfo[inGameAvIndex].avatar.gameObject.SetActive(true);
		_gameAvatarInfo[inGameAvIndex].avatar.transform.position = _gameAvatarInfo[inGameAvIndex].avatarTransform.position;
		_gameAvatarInfo[inGameAvIndex].avatar.transform.rotation = _gameAvatarInfo[inGameAvIndex].avatarTransform.rotation;
		
		if(_gameAvatarInfo[inGameAvIndex].parentToTransform)
		{
			_gameAvatarInfo[inGameAvIndex].avatar.transform.parent = _gameAvatarInfo[inGameAvIndex].avatarTransform;
			_gameAvatarInfo[inGameAvIndex].avatar.transform.localScale = CoreSharedUtils.One;
		}
	}
	
	/// <summary>
	/// Retries LoadAvatar once the requested data arrives; null info leaves the slot unloaded.
	/// </summary>
	private void OnAvatarGet(int inGameAvIndex, AvatarInfo avInfo)
	{
		// Testing to make sure we didn't get null info back
		if(avInfo != null)
			LoadAvatar(inGameAvIndex);
	}
	
	
	/// <summary>
	/// Creates the avatar at once when the user's cached AvatarInfo has data; otherwise it requests
	/// the data and waits.
	/// </summary>
	private void LoadAvatar(int inGameAvIndex)
	{
		
		UserInfo userInfo = UserInfo.GetByUserName(_gameAvatarInfo[inGameAvIndex].userName);
		AvatarInfo avInfo = null;
		if(userInfo != null)
		{
			avInfo = userInfo.GetAvatarByInvId(_gameAvatarInfo[inGameAvIndex].avatarInvId);
		}
		if(avInfo == null || avInfo.HasData == false) // We can't create an av without userinfo
		{
			// callback is declared first and assigned afterward so the lambda can remove itself.
			// Replies for other user names are ignored, and it stays registered until a matching
			// one arrives.
			AvatarXtHandler.RequestAvatarGet(_gameAvatarInfo[inGameAvIndex].userName, false);
			Action<AvatarGetMessage> callback = null;
			callback = (AvatarGetMessage inMessage) =>
			{
				if(inMessage.AvatarInfo.userName == _gameAvatarInfo[inGameAvIndex].userName)
				{
					OnAvatarGet(inGameAvIndex, inMessage.AvatarInfo);
					CoreMessageManager.RemoveListener("Network.ag", callback);
				}
			};
			CoreMessageManager.AddListener("Network.ag", callback);
		}
		else
		{
			// The avatar is created at the slot's transform; finishLoadOtherAvatar then stores it,
			// activates it and applies any parenting.
			ActorBase actor = AvatarManager.CreateAvatarNow(_gameAvatarInfo[inGameAvIndex].avatarActorDefID,
			                                                   avInfo,
			                                                   _gameAvatarInfo[inGameAvIndex].avatarTransform.position,
			                                                   _gameAvatarInfo[inGameAvIndex].avatarTransform.rotation, null);
		
			finishLoadOtherAvatar(inGameAvIndex, actor);
		}
	}

	public void SetAvatarAnimation(int inAvatarIndex, string inAnimName, bool inOneShot = false)
	{
		// Ignored when avatars are not set up, when the index is past the end, or when that avatar
		// has not loaded yet.
		if ( _gameAvatarInfo != null && 
			(inAvatarIndex < _gameAvatarInfo.Length) && (_gameAvatarInfo[inAvatarIndex].avatar != null))
			_gameAvatarInfo[inAvatarIndex].avatar.PlayAnim(inAnimName, inOneShot);
	}
	
	public void SetAvatarPosition(int inAvatarIndex, Vector3 inPosition)
	{
		if ((_gameAvatarInfo != null) && 
			(inAvatarIndex < _gameAvatarInfo.Length) && (_gameAvatarInfo[inAvatarIndex].avatar != null))
			_gameAvatarInfo[inAvatarIndex].avatar.transform.position = inPosition;
	}

	/// <summary>
	/// Also rejects negative indices, and applies the layer to the avatar's whole hierarchy.
	/// </summary>
	public void SetAvatarLayer(int inAvatarIndex, int inLayerIndex)
	{
		if ((_gameAvatarInfo != null) && 
			(inAvatarIndex >= 0) && (inAvatarIndex < _gameAvatarInfo.Length))
		{
			ActorBase av = _gameAvatarInfo[inAvatarIndex].avatar;
		
			if (av)
				av.gameObject.SetLayerRecursively(inLayerIndex);
		}
	}

	/// <summary>
	/// True only once every slot has a non-null avatar, and an empty array counts as finished.
	/// _gameAvatarInfo must be set first.
	/// </summary>
	public bool AllAvatarsFinishedLoading()
	{
		bool isFinished = true;
		for(int i=0; i<_gameAvatarInfo.Length; i++)
		{
			if(_gameAvatarInfo[i].avatar == null)
			{
				isFinished = false;
				break;
			}
		}
		
		return isFinished;
	}
	
	/// <summary>
	/// For example, Pause, Pause, UnPause leaves the count at 1 and the game paused; a second
	/// UnPause reaches 0 and calls OnGameUnPaused.
	/// </summary>
	public void Pause()
	{
		_paused++;
		
		if (_paused == 1)
		{
			OnGamePaused();
		}
	}

	public void UnPause()
	{
		_paused--;

		if (_paused == 0)
		{
			OnGameUnPaused();
		}

		// An extra UnPause drops the count to -1, skips OnGameUnPaused and is clamped back to 0.
		// The next Pause therefore still calls OnGamePaused.
		if (_paused < 0)
			_paused = 0;

	}
	
	public bool IsPaused()
	{
		return _paused > 0;
	}
	
	/// <summary>
	/// A timeScale of 0 also stops deltaTime-driven motion and physics; overrides that skip the
	/// base call keep time running.
	/// </summary>
	public virtual void OnGamePaused()
	{
		Time.timeScale = 0;
	}
	
	public virtual void OnGameUnPaused()
	{
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Clears the current persistent emote on the local user's avatar and stores the new def ID and
	/// data as pending.
	/// </summary>
	public void SetPersistentEmote(string inPersistentEmoteDefId, string inPersistentEmoteData)
	{
		UserInfo.Me.User.CurrentAvInfo.persistentEmote = null;
		UserInfo.Me.User.CurrentAvInfo.persistentEmoteData = null;
		UserInfo.Me.PendingPersistentEmoteDefId = inPersistentEmoteDefId;
		UserInfo.Me.PendingPersistentEmoteData = inPersistentEmoteData;
	}
	
	/// <summary>
	/// Checks once per frame until miniGameDef is set, and keeps waiting while it stays null. It
	/// then loads the splash texture through the object cache, using the image def's bundleID as
	/// the path. inResult receives null if the callback never set asset.
	/// </summary>
	public IEnumerator GetGameSplashImageFromBundle(Action<Texture> inResult)
	{
		Texture texture = null;
		Texture asset = null;

		while (miniGameDef == null)
		{
			yield return null;
		}

		ImageDef imageDef = ImageChartData.GetDefWithDefID(miniGameDef.imageRef);

		string bundle = imageDef.bundleID;
		string path = bundle;

		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (Texture loadedTexture) =>
		{
			asset = loadedTexture;
		}, AssetQualityLevel.None, string.Empty));
		
		texture = asset;
		
		// Return results
		inResult(texture);
	}

	void EnableMiniGameTargetFrameRate()
	{
	}

	void DisableMiniGameTargetFrameRate()
	{
	}
	
	/// <summary>
	/// Builds the localized quit prompt by inserting the minigame's localized name into the
	/// template. It queues a yes/no popup whose answer goes to OnGlobalQuitConfirmationClosed, then
	/// calls OnGlobalQuitConfirmationOpened for subclasses.
	/// </summary>
	void OnBackButton()
	{
		string	miniGameTemplateQuitPopupStr = LocalizationChartData.GetString("35963");
		string	miniGameQuitCaption = LocalizationChartData.GetString("27069");
		string	miniGameQuitNoBtnTxt = LocalizationChartData.GetString("2550");
		string	miniGameQuitYesBtnTxt = LocalizationChartData.GetString("2551");
		string	miniGameName = LocalizationChartData.GetString(miniGameDef.localizedNameID);
		string	miniGameQuitStr = string.Format(miniGameTemplateQuitPopupStr, miniGameName);

		AJPWWindowManager.QueuePopupYesNo
			(	miniGameQuitStr, miniGameQuitCaption,
				OnGlobalQuitConfirmationClosed,
				miniGameQuitNoBtnTxt,
				miniGameQuitYesBtnTxt
			);
		
		OnGlobalQuitConfirmationOpened();
	}
	
	protected virtual void OnGlobalQuitConfirmationOpened() {}

	/// <summary>
	/// Only the button ID "btn_yes" exits; any other answer does nothing here.
	/// </summary>
	protected virtual void OnGlobalQuitConfirmationClosed(string s)
	{
		if (s == "btn_yes")
		{
			ExitGame();
		}
	}

	/// <summary>
	/// Reused between calls; ToArray hands out copies, so requests never hold this list.
	/// </summary>
	List<string> _cachedTagList = new List<string>();
	
	/// <summary>
	/// doIncrement chooses between adding value to progress and setting progress to value. The two
	/// requests take miniGameID and value in different argument orders.
	/// </summary>
	public void SendAchievementUpdate(int value, bool doIncrement, params string[] extraTagDefIds)
	{
		// Always include the "minigame played" tag
		_cachedTagList.Clear();
		_cachedTagList.Add("43777");
		
		if(extraTagDefIds != null && extraTagDefIds.Length > 0)
			_cachedTagList.AddRange(extraTagDefIds);
		
		if(doIncrement)
			AchievementXtHandler.RequestAchievementProgress(_cachedTagList.ToArray(), miniGameID, value);
		else
			AchievementXtHandler.RequestAchievementWithSetProgress(_cachedTagList.ToArray(), value, miniGameID);
	}

	/// <summary>
	/// The user-variable console commands all refuse to run in fake-server mode.
	/// </summary>
	[MGConsoleCommand("getuservar")]
	protected string HandleGetUserVarCommand(string inUserVarID)
	{
		if(NetworkManager.IsFakeServerMode)
			return "Can't get user vars in Fake Server Mode";

		int userVarValue = MiniGameUserData.Shared.GetUserData(inUserVarID);
		return "UserVar " + inUserVarID + " = " + userVarValue;
	}

	[MGConsoleCommand("setuservar")]
	protected string HandleSetUserVarCommand(string inUserVarID, int inValue, bool inBitState)
	{
		if(NetworkManager.IsFakeServerMode)
			return "Can't set user vars in Fake Server Mode";

		MiniGameUserData.Shared.SetUserData(inUserVarID, inValue, inBitState);
		return "userVar " + inUserVarID + ": Value set to " + inValue + ", BitState set to " + inBitState;
	}

	[MGConsoleCommand("clearuservarbits")]
	protected string HandleClearUserVarBitsCommand(string inUserVarID, string inMaskString)
	{
		if(NetworkManager.IsFakeServerMode)
			return "Can't set user vars in Fake Server Mode";

		int mask = -1;

		// Remove a leading 'x' or '0x'
		NumberStyles numStyle = NumberStyles.Any;
		// Both "x1F" and "0x1F" parse as hex 31, while "31" parses as decimal. "0x" input does not
		// start with "x", so it reaches the second branch.
		if(inMaskString.StartsWith("x"))
		{
			inMaskString = inMaskString.Substring(1);
			numStyle = NumberStyles.HexNumber;
		}else if(inMaskString.StartsWith("0x"))
		{
			inMaskString = inMaskString.Substring(2);
			numStyle = NumberStyles.HexNumber;
		}
		
		if(int.TryParse(inMaskString, numStyle, null, out mask) == false)
			return "Error: Invalid mask value (For hex values prefix with '0x', otherwise it will be interpreted as decimal)";

		// Clears bit by bit through SetUserVarBits with state false.
		SetUserVarBits(inUserVarID, false, mask);
		return "cleared userVar " + inUserVarID + " using mask " + mask;
	}
	
	[MGConsoleCommand("setuservarbits")]
	protected string HandleSetUserVarBitsCommand(string inUserVarID, string inMaskString)
	{
		if(NetworkManager.IsFakeServerMode)
			return "Can't set user vars in Fake Server Mode";

		int mask = -1;

		// Remove a leading 'x' or '0x'
		NumberStyles numStyle = NumberStyles.Any;
		if(inMaskString.StartsWith("x"))
		{
			inMaskString = inMaskString.Substring(1);
			numStyle = NumberStyles.HexNumber;
		}
		else if(inMaskString.StartsWith("0x"))
		{
			inMaskString = inMaskString.Substring(2);
			numStyle = NumberStyles.HexNumber;
		}
		
		if(int.TryParse(inMaskString, numStyle, null, out mask) == false)
			return "Error: Invalid mask value (For hex values prefix with '0x', otherwise it will be interpreted as decimal)";
		
		SetUserVarBits(inUserVarID, true, mask);
		// Echoes the mask text with any prefix already removed.
		return "Set userVar Bits " + inUserVarID + " " + inMaskString;		
	}
	
	/// <summary>
	/// Calls SetUserData once per set bit, passing the bit position. For example, mask 0x5 (binary
	/// 101) sets bits 0 and 2. A mask of -1 touches all 32 bits, since 1 &lt;&lt; 31 is the sign
	/// bit.
	/// </summary>
	protected void SetUserVarBits(string inID, bool inBitState, int inBitMask)
	{
		int numBits = 32;

		// From the least significant bit to the most significant bit
		for(int i=0; i<numBits; i++)
		{
			// Is the bit set in the mask
			if((inBitMask & (1 << i)) != 0)
			{
				// Set the bit
				MiniGameUserData.Shared.SetUserData(inID, i, inBitState);
			}
		}
	}

	/// <summary>
	/// Maps a command string to the method tagged with it; built once in UAwake.
	/// </summary>
	Dictionary<string, MethodInfo> _minigameMessageRouteTable = new Dictionary<string, MethodInfo>();

	void SetupMinigameMessageAttributes()
	{
		// Populate the route table with the methods that have "MinigameMessage" attributes
		_minigameMessageRouteTable.Clear();

		// GetType() reflects the concrete subclass, and GetMethods without flags returns only
		// public methods, so a handler must be public to be routed.
		MethodInfo [] methods = GetType().GetMethods();
		foreach(MethodInfo m in methods)
		{
			object [] attributes = m.GetCustomAttributes(typeof(MinigameMessageAttribute), true);
			if(attributes.Length == 0)
				continue;

			// A method with more than one MinigameMessage attribute is skipped. Dictionary.Add
			// throws if two methods share a cmd.
			if(attributes.Length > 1)
				continue;

			MinigameMessageAttribute msg = attributes[0] as MinigameMessageAttribute;
			_minigameMessageRouteTable.Add(msg.cmd, m);
		}
	}

	/// <summary>
	/// Index 2 of the message array holds the command. A routed method, if any, gets the whole
	/// array, and HandleMessage then runs for every command, routed or not.
	/// </summary>
	protected void OnBaseMinigameMessage(Message inMessage)
	{
		string [] paramArray = inMessage.GetParam<string[]>("message");

		// Is there a special minigame message handler registered for this command
		MethodInfo minigameMsgMethod = null;
		if(_minigameMessageRouteTable.TryGetValue(paramArray[2], out minigameMsgMethod))
		{
			// The target must take exactly one string[] parameter, or Invoke throws.
			minigameMsgMethod.Invoke(this, new object[]{paramArray});
		}

		HandleMessage(paramArray[2], paramArray);
	}

	protected void OnMinigameStart(Message inMessage)
	{
		string [] paramArray = inMessage.GetParam<string[]>("message");
		HandleStartMessage(paramArray);
	}

	void OnMinigameLeave(Message inMessage)
	{
		string [] paramArray = inMessage.GetParam<string[]>("message");
		HandleLeaveMessage(paramArray);
	}

	void OnMinigamePayment(Message inMessage)
	{
		bool success = inMessage.GetParam<bool>("success");
		HandleMinigamePaymentMessage(success);
	}

	/// <summary>
	/// Hooks for the four listeners registered in MStart; the base versions do nothing.
	/// </summary>
	protected virtual void HandleMessage(string inCmd, string[] inParams)
	{
	}

	protected virtual void HandleStartMessage(string[] inParams)
	{
	}

	protected virtual void HandleLeaveMessage(string[] inParams)
	{
	}

	protected virtual void HandleMinigamePaymentMessage(bool inSuccess)
	{
	}
}

/// <summary>
/// Tags a public minigame method as the handler for one command string;
/// SetupMinigameMessageAttributes reads cmd.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class MinigameMessageAttribute : PropertyAttribute
{
	public MinigameMessageAttribute(string cmd)
	{
		this.cmd = cmd;
	}

	public string cmd
	{
		get;
		private set;
	}
}

/// <summary>
/// Marks methods or properties as minigame console commands. The parameterless form, as on
/// ExitGame, leaves cmdStrings null.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method |
					   System.AttributeTargets.Property)]
public class MGConsoleCommandAttribute : PropertyAttribute
{
	public readonly string[] cmdStrings;
	
	public MGConsoleCommandAttribute()
	{
	}
	
	public MGConsoleCommandAttribute(string inCmdString)
	{
		cmdStrings = new string[]{ inCmdString};
	}
	
	public MGConsoleCommandAttribute(params string[] inCmdStrings)
	{
		cmdStrings = inCmdStrings;
	}
}

/// <summary>
/// Marks properties or fields for the minigame console; it carries no data.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
public class MGConsoleFieldAttribute : PropertyAttribute
{
	public MGConsoleFieldAttribute()
	{
	}
}

}
