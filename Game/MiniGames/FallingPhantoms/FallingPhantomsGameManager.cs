using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
/// <summary>
/// Runs one round: places eight avatars, spawns phantoms faster over time, ranks players in the
/// order they are hit and pays gems.
/// </summary>
public class FallingPhantomsGameManager : MiniGameBase<FallingPhantomsGameManager, FallingPhantomsData>
{
	public Camera gameCamera = null;

	public float totalGameTime = 60f;
	public int maxPlayers = 8;
	public float playerRadius = 0.5f;
	public float environmentFXStartTime = 10f;
	public float environmentFXDuration = 40f;
	public float bonusGemStartTime = 25f;

	[Header("Phantom Spawning Values")]
	public float spawnRate = 2f;
	public float spawnChangeRate = .05f;
	public float maxSpawnRate = 0.5f;
	[Space(8)]
	public float minPhantomScale = 1f;
	public float maxPhantomScale = 5f;
	/// <summary>
	/// Compared against phantom scale, which ranges from minPhantomScale to maxPhantomScale.
	/// </summary>
	public float largePhantomScaleThreshold = 2.5f;	// the phantom size above which we descend faster
	/// <summary>
	/// Upper bound on scale weight at game start and end; the actual weight is this times a random
	/// value.
	/// </summary>
	[Range(0f, 1f)] public float scaleWeightStart = 0f;
	[Range(0f, 1f)] public float scaleWeightEnd = 0.9f;
	[Space(8)]
	public float minFallTime = 2f;
	public float maxFallTime = 3.5f;
	[Space(8)]
	public float spawnHeight = 10f;
	public float spawnWidth = 10f;

	public bool spawnPlayersWithAccessories;
	public FallingPhantomsUIManager uiManager = null;
	public FallingPhantomsInputHandler input = null;
	public FallingPhantomsClock clock = null;
	public Material depthClearMaterial = null;
	public GameObject playerIndicator = null;

	public GameObject Player
	{
		get { return _player; }
	}

	[Header("Environment FX")]
	public FallingPhantomsEnvironmentFX environmentFX = null;
	
	[Header("Gems")]
	public int[]						gemRewards				= null;
	public FallingPhantomsBonusGems 	bonusGemManager			= null;

	private class SpawnLocation
	{
		public Vector3		pos;
		public Quaternion	rot;
	}

	private float _spawnInterval = 0f;

	private SpawnLocation[] _spawnLocations = null;

	private GameObject _player = null;
	private FallingPhantomsMover _mover = null;
	private GameObject[] _opponents = null;
	private List<GameObject> _playerList = null;		// active players
	private List<GameObject> _hitList = null;			// players that have been hit
	private int _playerHitCount = 0;					// number of players that have been hit
	private bool _roundFinished = false;
	private bool _replay = false;
	private int _bonusGems = 0;
	private int _winStreak = 0;

	// post game stat handling
	private bool _playerSurvived = false;
	private int _playerRank = 0;
	private bool _playerStatsHandled = false;

	// for giving each avatar a scibble of accessories
	private int _createAvatarCount = 0;
	private int _createAvatarAccessoriesCount = 0;
	private bool _avatarsFinishedBuilding = false;

	// queues for loading avatars
	public const int FallingPhantomsQueue_OpponentsBase = 3600;
	public const int FallingPhantomsQueue_OpponentsOffset = 10;

	public const int FallingPhantomsQueue_PhantomsBase = 3500;
	public const int FallingPhantomsQueue_PhantomsOffset = 3;

	public const int FallingPhantomsQueue_Avatar = 3700;
	
	private static readonly string[] cRankDefIDs =
	{
		"17990",	//first
		"17991",	//second
		"17993",	//third
		"17992",	//fourth
		"17987", 	//fifth
		"17988",	//sixth
		"17986",	//seventh
		"17989"		//eightth
	};

	public override void MStart()
	{
		base.MStart();

		// don't update the play count in this minigame
		// we'll handle that ourselves since some people will exit early
		AutoUpdatePlayCount = false;
	}

	public override void MOnDisable()
	{
		RemoveOpponents();
	}

	protected override void StartGame()
	{
		base.StartGame();

		Init();
	}

	void Init()
	{
		_spawnInterval = spawnRate;

		// clear out our player/avatar vars
		_mover = null;
		// One slot per AI; the local player is kept separately in _player, so maxPlayers must be
		// at least 1.
		_opponents = new GameObject[maxPlayers - 1];

		_createAvatarCount = 0;
		_createAvatarAccessoriesCount = 0;
		_avatarsFinishedBuilding = false;

		if(_playerList == null) {
			_playerList = new List<GameObject>();
		} else {
			_playerList.Clear();
		}

		if(_hitList == null) {
			_hitList = new List<GameObject>();
		} else {
			_hitList.Clear();
		}

		_playerHitCount = 0;

		input.enabled = false;

		environmentFX.StopEnvironmentFX();
		environmentFX.ResetEnvironmentToStart();
		environmentFX.DeactivateVolcano();

		CalculateSpawnLocations();
		StartCoroutine(GameFlow());
	}

	IEnumerator GameFlow()
	{
		InitGemRewards();

		_winStreak = MiniGameUserData.FallingPhantoms.GetWinStreak();
		
		yield return new WaitForEndOfFrame();

		CreatePlayers();
		// Phantoms and the countdown must not start until every avatar, including AI accessories,
		// has finished building.
		yield return StartCoroutine(CreatePlayersDone());
		
		// give a bit of time before starting the explosion
		yield return new WaitForSeconds(1f);

		_replay = false;

		yield return new WaitForSeconds(0.25f);

		FallingPhantomsAudio.PlayEruption();

		Vector3 shakeTrans = new Vector3(0.1f, 0.1f, 0.04f);

		ObjectShaker.Shake(gameCamera.gameObject, 1.5f, 0.25f, shakeTrans,
		                                         AnimationCurve.EaseInOut(0f, 1f, 1f, 0f));

		environmentFX.ActivateVolcano();

		yield return new WaitForSeconds(0.5f);

		if(uiManager) {
			uiManager.ShowCloseButton();
			uiManager.ShowInstructions();
			uiManager.ShowClockUI();
			clock.ShowClock();

			yield return StartCoroutine(uiManager.StartCountdown());

			uiManager.HideInstructions();
		}

		CoreSceneMusic.Restart();
		yield return StartCoroutine(PlayGame());

		// THIS call just shuts down stuff for the play session (also hides the close button!)
		EndPlayGame();
		
		// please don't remove this
		// (the animation hitting you) we need to wait for it to show
		yield return new WaitForSeconds(0.5f);

		// this is for when the game is over (all the player are knocked off, but can exit)
		if(_roundFinished) {
			RoundFinished();
		}
	}

	public void OnFactsDone()
	{
		uiManager.ShowNewGameButton();

		// Losers are listed in reverse hit order, so the last player hit, or the survivors
		// appended by RoundFinished, come first.
		string[] losers = new string[_hitList.Count];

		int humanLoser = -1;

		for(int i = 0; i < _hitList.Count; i++) {
			// Walks _hitList backwards; with three entries, i 0 reads index 2.
			int index = _hitList.Count - i - 1;

			ActorBase actor = _hitList[index].GetComponent<ActorBase>();
			if(actor != null && actor.info != null) {
				losers[i] = actor.info.LocalizedName;
			}

			if(_hitList[index] == _player) {
				humanLoser = i;
			}
		}
		
		int[] playerRanks = new int[maxPlayers];
		int[] rewards = (int[])gemRewards.Clone();

		for(int i = 0; i < maxPlayers; i++) {
			// Everyone not hit shares first place and the first-place reward; with 8 players and 5
			// hits, slots 0 to 2 are rank 1.
			if(i < (maxPlayers - _playerHitCount)) {
				playerRanks[i] = 1;		// put in first place
				rewards[i] = gemRewards[0];
			} else {
				playerRanks[i] = (i + 1);	// the +1 so the win place is (1) - or first
			}
		}

		uiManager.ShowRoundResults(playerRanks, losers, rewards, humanLoser, _bonusGems);
	}

	void RoundFinished()
	{
		// add the active players to the end of the hit list for ranking
		for(int i = _playerList.Count - 1; i >= 0; i--) {
			_hitList.Add(_playerList[i]);
		}
		
		uiManager.HideCloseButton();
		
		MiniGamePopupUIManager.PopupResultSingleLevelFunFact();
		FallingPhantomsAudio.PlayFunFact();
	}
	
	IEnumerator PlayGame()
	{
		_gameTime = 0f;
		_bonusGems = 0;
		_spawnInterval = spawnRate;
		_roundFinished = false;
		_playerSurvived = true;
		_playerRank = 1;
		_playerStatsHandled = false;

		clock.StartClock();
		input.enabled = true;

		for(int i = 0; i < _opponents.Length; i++) {
			FallingPhantomsAI ai = _opponents[i].GetComponent<FallingPhantomsAI>();
			if(ai) {
				ai.StartAI();
			}
		}

		float nextSpawnTime = 0f;

		// Ends on timeout, a replay, or everyone being hit.
		while(_gameTime < totalGameTime && (!_replay && !_roundFinished)) {
			if(_gameTime >= nextSpawnTime) {
				SpawnPhantom();
				// Interval shrinks linearly with elapsed time and is floored at maxSpawnRate; with
				// 2, 0.05 and 0.5, at 20 s it is 1 s and from 30 s it stays 0.5 s.
				_spawnInterval = spawnRate - _gameTime * spawnChangeRate;
				_spawnInterval = Mathf.Max(_spawnInterval, maxSpawnRate);
				// Accumulates from the previous target rather than the current time, so a long
				// frame causes catch-up spawns on later frames.
				nextSpawnTime += _spawnInterval;
			}

			// True only on the frame that crosses the start time, so the bonus gems start once.
			if(_gameTime >= bonusGemStartTime && (_gameTime - Time.deltaTime) < bonusGemStartTime) {
				bonusGemManager.StartBonusGemSpawn();
			}

			if(_gameTime >= environmentFXStartTime && 
			   (_gameTime - Time.deltaTime) < environmentFXStartTime) {
				environmentFX.StartEnvironmentFX(environmentFXDuration);
			}

			yield return null;

			if(_replay) {
				break;
			}
		}

		bool waitForPhantoms = true;

		List<FallingPhantom> phantoms = FallingPhantomsPool.instance.PhantomList;

		// After time runs out, wait until no pooled phantom is active so late hits still count
		// before stats.
		while(waitForPhantoms && (!_replay && !_roundFinished)) {
			yield return null;

			if(_replay) {
				break;
			}

			// check for remaining phantoms
			waitForPhantoms = false;
			for(int i = 0; i < phantoms.Count; i++) {
				if(phantoms[i].gameObject.activeSelf) {
					waitForPhantoms = true;
					break;
				}
			}
		}

		// let a pending hit on the local player finish so its rank is used
		while(_player != null && _hitList.Contains(_player) && !_playerStatsHandled) {
			yield return null;
		}

		// Guarded by _playerStatsHandled, so a player already paid in RemovePlayer is not paid
		// twice.
		HandlePlayerStats();

		if(_replay) {
			// don't finish up if we're replaying
			// the Init will set this stuff up again for the new game
			yield break;
		}

		// Set so GameFlow calls RoundFinished after EndPlayGame.
		_roundFinished = true;

		FallingPhantomsPool.instance.ResetPhantoms();

		input.enabled = false;
	}

	void EndPlayGame()
	{
		uiManager.HidePersonalResults();
		clock.ResetClock(true);
		uiManager.HideNewGameButton();
		uiManager.HideClockUI();
		bonusGemManager.StopBonusGemSpawn();
		CoreSceneMusic.Stop();
	}

	void HandlePlayerStats()
	{
		// Called both when the local player is hit and at round end; only the first call applies.
		if(_playerStatsHandled) {
			return;
		}

		// handle survival
		if(_playerSurvived) {
			MiniGameUserData.FallingPhantoms.IncrementSurviveCount();
		}

		// handle the win count
		if(_playerRank > 1) {
			_winStreak = 0;
		} else {
			SendAchievementUpdate(1, true, new string[0]);
			MiniGameUserData.FallingPhantoms.IncrementWinCount();
			_winStreak++;
		}

		MiniGameUserData.FallingPhantoms.SetWinStreak(_winStreak);

		// give the gems
		GiveGems(gemRewards[_playerRank - 1] + _bonusGems);

		IncrementPlayCount();

		_playerStatsHandled = true;
	}

	void SpawnPhantom()
	{
		// random x position
		float tempX = UnityEngine.Random.Range(-spawnWidth, spawnWidth);
		Vector3 pos = new Vector3(tempX, spawnHeight, -0.5f);

		// random x target
		tempX = UnityEngine.Random.Range(-(spawnWidth + 0.5f), spawnWidth + 0.5f);
		tempX = Mathf.Clamp(tempX, -spawnWidth, spawnWidth);
		// Keeps horizontal travel within spawnHeight of the start x, so the fall angle is at most
		// 45 degrees.
		tempX = Mathf.Clamp(tempX, pos.x - spawnHeight, pos.x + spawnHeight);

		Vector3 target = new Vector3(tempX, 0f, -0.5f);

		float scaleWeight = UnityEngine.Random.value;
		float scaleWeightLerp = Mathf.Lerp(scaleWeightStart, scaleWeightEnd, _gameTime / totalGameTime);
		// The random draw is capped by a ceiling that rises with time; at half time with 0 and 0.9
		// the weight is at most 0.45.
		float maxScaleWeight = Mathf.Clamp01(scaleWeightLerp) * scaleWeight;	// scale goes up over time, so we use a smaller # to scale the real range (of 0 to 1) - makes sure smaller phantoms still come down sometimes
		float scale = Mathf.Lerp(minPhantomScale, maxPhantomScale, maxScaleWeight);

		// determine speed/fall time based on phantom size
		// smaller phantoms fall at slower rate than larger phantoms (0f to 0.5f is small)
		float minSpeed = spawnHeight / minFallTime;
		float maxSpeed = spawnHeight / maxFallTime;
		// Uses the uncapped random draw, so speed is not tied to the final scale; with 10, 2 and
		// 3.5 it lies between 5 and about 2.86.
		float kickSpeed = Mathf.Lerp(minSpeed, maxSpeed, scaleWeight);
		Vector3 velocity = (target - pos).normalized * kickSpeed;

		FallingPhantom.SpawnPhantom(pos, velocity, scale);

		// Pool ordering is refreshed after every spawn.
		FallingPhantomsPool.instance.SortPhantoms();
	}

	void CalculateSpawnLocations()
	{
		// instantiate the array
		_spawnLocations = new SpawnLocation[maxPlayers];

		float range = spawnWidth * 2f;
		
		// Splits the width into equal slots and centres each; with width 10 and 8 players, x
		// starts at -8.75 and steps 2.5.
		float spaces = range / maxPlayers;
		float delta = spaces * 0.5f;

		float xPos = -spawnWidth;       // starting at the left spawn width (for now)
		xPos += delta;

		for(int i = 0; i < _spawnLocations.Length; i++) {
			_spawnLocations[i] = new SpawnLocation();
			_spawnLocations[i].pos = new Vector3(xPos, 0f, 0f);

			// determine rotation
			Vector3 lookTarget = gameCamera.transform.position;
			// Flattened so avatars face the camera without tilting up or down.
			lookTarget.y = 0f;		// level look direction

			_spawnLocations[i].rot = Quaternion.LookRotation(lookTarget - _spawnLocations[i].pos);

			xPos += spaces;
		}

		// randomize the order
		for(int i = 0; i < _spawnLocations.Length; i++) {
			// Swaps with any index, including itself; it only needs to vary who gets which slot.
			int randomIndex = UnityEngine.Random.Range(0, _spawnLocations.Length);
			SpawnLocation temp = _spawnLocations[i];
			_spawnLocations[i] = _spawnLocations[randomIndex];
			_spawnLocations[randomIndex] = temp;
		}
	}

	void SetupPlayer()
	{
		if(_player) {
			_mover = _player.GetComponent<FallingPhantomsMover>();
			if(_mover) {
				_mover.ClearMove();
			} else {
				_mover = _player.AddComponent<FallingPhantomsMover>();
			}

			_mover.doFootStepSFX = true;
			
			_player.tag = "Player";

			if(playerIndicator) {
				playerIndicator.transform.parent = _player.transform;
				playerIndicator.transform.localPosition = Vector3.zero;
			}

			SphereCollider sphere = _player.GetComponent<SphereCollider>();
			if(sphere == null) {
				sphere = _player.AddComponent<SphereCollider>();
			}
			
			if(sphere) {
				sphere.radius = playerRadius;
				sphere.center = new Vector3(0f, playerRadius, 0f);
			}
		}

		ActorBase actor = _player.GetComponent<ActorBase>();
		// Uses _player unguarded, so the player must already exist here.
		if(actor && actor.Mesh) {
			// don't show the particles until we start playing
			actor.Mesh.StopParticleSystems();	// disable/enable particles at same time
		}
	}
	
	void CleanupPlayer()
	{
		// this method is here in case players need to be reset
	}

	void CreatePlayers()
	{
		int index = 0;

		_createAvatarCount = 0;
		_createAvatarAccessoriesCount = 0;
		_avatarsFinishedBuilding = false;
		
		// Slot 0 is always the local player; the loop below takes slots 1 to maxPlayers-1.
		SpawnLocation loc = _spawnLocations[index++];
		// Mutates the stored location, so repeated rounds without recalculating keep shifting z.
		loc.pos.z -= 0.5f;

		ActorInfo info = UserInfo.Me.User.CurrentAvInfo;
		
		if(_player == null) {
			_player = AvatarManager.CreateAvatarNow("22111", info, loc.pos, loc.rot, AvatarCreateDone).gameObject;
		} else {
			_player.transform.position = loc.pos;
			_player.transform.rotation = loc.rot;
			_player.SetActive(true);
			// Reused avatar gets no build callback, so it is counted here to keep the build tally
			// at maxPlayers.
			AvatarCreateDone(info);
		}

		SetupPlayer();

		_playerList.Add(_player);

		SphereCollider col = _player.GetComponent<SphereCollider>();

		// create/setup AIs
		for(int i = 0; i < (maxPlayers - 1); i++) {
			loc = _spawnLocations[index++];

			// Staggered z gives AIs a back-to-front order; AI 0 is at 0.5 and AI 6 at -0.1.
			loc.pos.z = 0.5f - (i * 0.1f);	// add some variety in the z

			AvatarInfo rndInfo = AvatarInfo.CreateRandom();

			ActorBase avatar = AvatarManager.CreateAvatarNow("22113", rndInfo, loc.pos, loc.rot, AvatarCreateDone);

			_opponents[i] = avatar.gameObject;
			// Kept hidden until RandomAccessoriesForAI has dressed it.
			_opponents[i].SetActive(false);		// don't start yet
			_opponents[i].layer = LayerMask.NameToLayer("Default");	// add to touch layer (move it to zero)
			_opponents[i].tag = "Player";		// add the tag for collision

			// parent so that they rotate with platform
			_opponents[i].transform.parent = _player.transform.parent;

			Transform shadow = TransformExtensions.FindChildByName(_opponents[i].transform, "ShadowPlane", false);

			if(shadow) {
				shadow.gameObject.layer = LayerMask.NameToLayer("Default");	// add to touch layer (move it to zero)
			}

			FallingPhantomsMover mover = _opponents[i].AddComponent<FallingPhantomsMover>();

			Rigidbody body = _opponents[i].AddComponent<Rigidbody>();
			if(body) {
				// Kinematic so trigger contacts register without physics moving the body.
				body.isKinematic = true;		// for kinematic colliders
			}

			// add collider
			SphereCollider sphere = _opponents[i].GetComponent<SphereCollider>();

			if(sphere == null) {
				sphere = _opponents[i].AddComponent<SphereCollider>();
			}

			if(sphere) {
				sphere.radius = playerRadius;
				// Copies the player's centre so AIs collide at the same height.
				sphere.center = col.center;
			}

			FallingPhantomsAI ai = _opponents[i].AddComponent<FallingPhantomsAI>();

			_playerList.Add(_opponents[i]);
		}

		// for minor control over cleaning up avatars
		// just making sure avatars show up fully accessorized 
		StartCoroutine(RandomAccessoriesForAI());
	}

	IEnumerator RandomAccessoriesForAI()
	{
		for(int i=0; i < _playerList.Count; i++)
		{
			ActorBase currAvatarAI = _playerList[i].GetComponent<ActorBase>();
			
			// Compares by reference to tell the local player's info apart from generated ones.
			if (currAvatarAI != null && currAvatarAI.info != UserInfo.Me.User.CurrentAvInfo)
			{
				if (spawnPlayersWithAccessories)
				{
					yield return StartCoroutine(RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint.Head, currAvatarAI));
					yield return StartCoroutine(RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint.Neck, currAvatarAI));
					yield return StartCoroutine(RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint.Back, currAvatarAI));
					yield return StartCoroutine(RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint.Feet, currAvatarAI));
					yield return StartCoroutine(RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint.Tail, currAvatarAI));
					yield return StartCoroutine(RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint.Face, currAvatarAI));
					yield return null;

					// this will traverse all of our attached accessories and query for random accessory replacements
					currAvatarAI.Mesh.UpdateAttachedAccessoriesForCurrentMesh();
				}
				else
				{
					yield return null;
				}
				// make this visible
				_playerList[i].SetActive(true);
			}
			// Counted for every list entry, including the player, so it reaches maxPlayers.
			_createAvatarAccessoriesCount++;
		}

		// Checked in both this routine and AvatarCreateDone, because either may finish last.
		if(_createAvatarCount >= maxPlayers && _createAvatarAccessoriesCount >= maxPlayers) {
			_avatarsFinishedBuilding = true;
		}
	}

	IEnumerator RandomlyAttachAccessory(ActorMeshAccessoryAttachPoint inAccessoryType, ActorBase inAvatar)
	{
		AvatarAccessoryDef accessoryDef = AvatarAccessoryChartData.GetRandomDefWithAttachPoint(inAccessoryType);

		// Half the time, and only for buyable items, an accessory is attached in its first colour
		// set.
		if (UnityEngine.Random.value > 0.5f && accessoryDef.IsAvailableToBuy)
		{
			ClothingInfo dummyInfo = new ClothingInfo();
			dummyInfo.def = accessoryDef;

			int rndColorIndex = 0;

			// Expects each colour set to have at least four entries.
			dummyInfo.color1DefID = accessoryDef.colorDefIDs[rndColorIndex][0];
			dummyInfo.color2DefID = accessoryDef.colorDefIDs[rndColorIndex][1];
			dummyInfo.color3DefID = accessoryDef.colorDefIDs[rndColorIndex][2];
			dummyInfo.color4DefID = accessoryDef.colorDefIDs[rndColorIndex][3];

			yield return GCR.instance.StartCoroutine(inAvatar.Mesh.AttachAccessoryWithInfo(dummyInfo, null, false));
		}
	}

	void AttachAccessoryFinished(ActorMeshAttachedAccessory inAttached)
	{
		inAttached.SetActive(false);
	}

	void AvatarCreateDone(ActorInfo inInfo)
	{
		// The local player keeps their own name; only generated avatars are renamed.
		if(inInfo != UserInfo.Me.User.CurrentAvInfo) {
			// give the AI a name
			inInfo.LocalizedName = AvatarNameUtils.GenerateRandomName();
		}

		_createAvatarCount++;

		if(_createAvatarCount >= maxPlayers && _createAvatarAccessoriesCount >= maxPlayers) {
			_avatarsFinishedBuilding = true;
		}
	}
	
	IEnumerator CreatePlayersDone()
	{
		// wait for all avatars to be built
		ActorMesh playerActor = _player.GetComponent<ActorMesh>();

		while(!playerActor.finishedBuilding) {
			yield return null;
		}

		while(!_avatarsFinishedBuilding) {
			yield return null;
		}

		// show the particles that we disabled before (since we only want to show them when the game starts)
		playerActor.StartParticleSystems();

		DisableNonFPAvatars();
	}

	void RemoveOpponents()
	{
		// destroy AIs
		for(int i = 0; i < _opponents.Length; i++) {
			if(_opponents[i] != null) {
				GameObject.Destroy(_opponents[i]);
				_opponents[i] = null;
			}
		}
	}

	void DisableNonFPAvatars()
	{
		// Hides every built avatar without an AI component; the local player has none, so it
		// relies on CreatePlayers adding one only to opponents.
		ActorMesh[] actorMesh = SingletonManagerBase<AvatarManager>.instance.AvatarGroup.GetComponentsInChildren<ActorMesh>();

		FallingPhantomsAI ai = null;

		for(int i = 0; i < actorMesh.Length; i++) {
			ai = actorMesh[i].gameObject.GetComponent<FallingPhantomsAI>();

			if(ai == null) {
				// then turn it off
				actorMesh[i].gameObject.SetActive(false);
			}
		}
	}

	public void MoveLocalPlayer(Vector3 inPosition)
	{
		if(_mover)
		{
			_mover.MoveTo(inPosition);
		}
	}

	public void PlayerHit(GameObject inPlayer)
	{
		StartCoroutine(RemovePlayer(inPlayer));
	}

	IEnumerator RemovePlayer(GameObject inPlayer)
	{
		// only continue if we're not already removing this player
		if(_hitList.Contains(inPlayer)) {
			yield break;
		}

		_hitList.Add(inPlayer);

		_playerList.Remove(inPlayer);

		FallingPhantomsAudio.PlayStingerDeath();

		if(inPlayer == _player) {
			input.enabled = false;
		} else {
			// stop AI
			FallingPhantomsAI ai = inPlayer.GetComponent<FallingPhantomsAI>();
			if(ai) {
				ai.StopAI();
			}
		}

		// lock the position
		FallingPhantomsMover mover = inPlayer.GetComponent<FallingPhantomsMover>();
		if(mover) {
			mover.ClearMove();
		}

		// wait for the death/defeat animation
		ActorMesh actor = inPlayer.GetComponent<ActorMesh>();
		if(actor) {
			actor.PlayAnim("Minigame_Hit", true);
		}

		// Gives the hit animation time to play before the player is hidden and ranked.
		yield return new WaitForSeconds(2.25f);

		// this is here in the case that we left the game early and
		// we removed the player
		if(inPlayer == null) {
			yield break;
		}

		_playerHitCount++;

		// calculate the rank
		int rank = maxPlayers - _playerHitCount;

		if(inPlayer == _player) {
			int gems = gemRewards[rank] + _bonusGems;

			// A player hit last is first and gets no personal popup; the round-end results cover
			// that case.
			if(rank > 0) {
				uiManager.ShowPersonalResults(rank + 1, gems);
				uiManager.ShowNewGameButton();
			} 

			_playerSurvived = false;
			_playerRank = rank + 1;			// add one since it's zero based - doesn't matter that it's wrong if we leave early

			input.enabled = false;
			
			HandlePlayerStats();
		}

		inPlayer.SetActive(false);

		if(_playerHitCount >= maxPlayers) {
			_roundFinished = true;
		}
	}
	
	public override void ExitGame()
	{
		CleanupPlayer();
		RemoveOpponents();
		base.ExitGame();
	}

	public override void Replay()
	{
		// remove all other stuff that might still be going
		StopAllCoroutines();

		// turn off play session vars
		EndPlayGame();

		FallingPhantomsPool.instance.ResetPhantoms();

		// restart everything
		input.enabled = false;

		CleanupPlayer();
		RemoveOpponents();

		clock.ResetClock(true);
		uiManager.ResetUI();

		base.Replay();

		// Set after StopAllCoroutines so only the new GameFlow sees it, and that clears it after
		// building avatars.
		_replay = true;

		Init();
	}

	public void AwardBonusGems(int inBonusGems, Vector3 inPickupPos)
	{
		_bonusGems += inBonusGems;
		uiManager.ShowBonusGemFlashup(inBonusGems, inPickupPos);
	}

	void InitGemRewards()
	{
		// Without balance chart data the inspector values stay in use.
		if(ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.instance == null) {
			// we're not connected to the server
			// use what we had assigned previously
			return;
		}

		// cRankDefIDs holds eight IDs, so gemRewards must not be longer.
		for(int i = 0; i < gemRewards.Length; i++) {
			MiniGameBalanceDef mgGemsDef =
				ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID(cRankDefIDs[i], true);
			if(mgGemsDef != null) {
				gemRewards[i] = mgGemsDef.Int;
			}
		}

		MiniGameBalanceDef mgBonusDef =
			ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17994", true);
		if(mgBonusDef != null) {
			bonusGemManager.bonusGemAmount = mgBonusDef.Int;
		}
	}
}
}
