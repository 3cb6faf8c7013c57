/*
 * Runs one two-player networked horse race, from the start message to the gem payout.
 * HandleStartMessage builds both players and decides who picks the stage; that pick, or a random
 * one when the countdown runs out, goes to the server as stageSelect, and each side builds the
 * course from the shared seed and chosen stage. Both avatars approach the start and a ready
 * message is sent; a start message shows the intro, and BeginRace switches to RACING, where
 * FixedUpdate scrolls the layers by the local horse's motion and activates hurdles as they near.
 * Jumps, boosts, emotes and positions are relayed by message, and the local finish triggers the
 * win check and payout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using MiniGames.HorseRacePVP;

namespace MiniGames.HorseRacePVP
{
	#region Data

	/// <summary>
	/// Tunable payouts and timing: win, lose and tie amounts are chosen in HandleEndGame, pickup
	/// and great-jump values are added as they happen, and the perfect-round bonus is added at the
	/// end.
	/// </summary>
	[System.Serializable]
	public class HorseRasePVPData : MiniGameData
	{
		public int gemPayoutWin = 250;
		public int gemPayoutLose = 100;
		public int gemPayoutTie = 125;
		public int gemPickupValue = 10;
		public int greatJumpGemValue = 10;
		public int perfectRoundGemBonus = 50;
		
		/// <summary>
		/// Seconds the stage picker has before MUpdate picks a random stage.
		/// </summary>
		public float stageSelectTime = 8.0f;
	}
	#endregion

	public class HorseRacePVPGameManager : PVPGameBase<HorseRacePVPGameManager, HorseRasePVPData>
	{
		#region References
		
		public Camera gameCamera;
		public HorseRacePVPUIManager uiManager;
		
		public HorseRacePVPInputHandler input;
		
		public HorseRacePVPPlayer PlayerPrefab;
		public GameObject _layerHurdles;
		public GameObject _layerLaneTextures;
		public GameObject _layerPlayer;
		public GameObject playerPositions;
		
		public GameObject startArrows;
		public GameObject Tile_Finish; 
		
		#endregion
		
		#region Constants
		
		//this allows us to scale the game into mobile 
		public const float SCALE_FACTOR = 0.025f;
		
		#endregion
		
		#region Configurables
		
		/// <summary>
		/// Scene objects for each stage's ground; InitializeCourse activates only the list matching
		/// the selected stage index, deactivates the others and skips null entries.
		/// </summary>
		[Header("Ground Tiles")]
		public List<GameObject> Stage1Tiles = new List<GameObject>();
		public List<GameObject> Stage2Tiles = new List<GameObject>();
		public List<GameObject> Stage3Tiles = new List<GameObject>();
			
		/// <summary>
		/// One entry per stage, indexed by stage. Each object list is grouped in threes, so prefab
		/// type + variant * 3 is used and Count / 3 variants exist per type; with nine prefabs,
		/// type 2 and variant 1 choose prefab 5.
		/// </summary>
		[Header("Hurdles")]
		public List<StageObjectList> _hurdlePrefabs = new List<StageObjectList>();
		
		#endregion
		
		#region Attributes
		
		HorseRacePVPData _horseRaceData;
		HorseRacePVPPlayer _player;
		HorseRacePVPPlayer _opponent;
		bool _inviteSentByMe;
		bool _opponentFinished;
		/// <summary>
		/// Next hurdle in _theHurdles still waiting to be placed; hurdles are stored in increasing
		/// track position, so UpdateRacing only needs to test from this one on.
		/// </summary>
		int _nextHurdleIndex;
		int _startingLineX;
		float _stageSelectTimer;
		/// <summary>
		/// Finish line in track units, the same units as hurdle positions and avatar x, which
		/// UpdateProgressUI divides by it.
		/// </summary>
		float _finishLineX;
		float _raceTime;
		
		public HorseRacePVPGroundTile _groundTile;
		public List<HorseRaceHurdle> _theHurdles;
		public List<GameObject> _hurdleClones;
		public HorseRacePVPTileManager _trackTiles;
		public float _trackLength;
		/// <summary>
		/// Seed from the start message, used so both clients draw the same track; DoRematch adds
		/// one so each rematch draws a new layout.
		/// </summary>
		private int _storedSeed;
		
		private int _totalGemsEarned;
		private int _currentRaceGemPickups;
		
		/// <summary>
		/// -1 means no stage chosen yet; the countdown fallback in MUpdate only picks a stage while
		/// it is -1.
		/// </summary>
		private int _selectedStageIndex = -1;
	
		#endregion

		#region Accessors

		public int SelectedLevelIndex
		{
			get
			{
				return _selectedStageIndex;
			}
		}
		
		/// <summary>
		/// Whole seconds left for the UI, truncated: 3.7 shows as 3.
		/// </summary>
		public int StageSelectTimer
		{
			get
			{
				return (int)_stageSelectTimer;
			}
		}

		public HorseRacePVPPlayer Player
		{
			get
			{
				return _player;
			}
		}

		public HorseRacePVPPlayer Opponent
		{
			get
			{
				return _opponent;
			}
		}

		public float FinishLineX
		{
			get
			{
				return _finishLineX;
			}
		}
		
		public float RaceTime
		{
			get
			{
				return _raceTime;
			}
		}
		
		public int TotalGemsEarned
		{
			get
			{
				return _totalGemsEarned;
			}
		}

		#endregion
		
		#region GameState
			
		/// <summary>
		/// MUpdate acts only on WAITING_FOR_START and FixedUpdate only on RACING; the loading and
		/// waiting states also decide the payout when the opponent leaves early.
		/// </summary>
		public enum GameState 
		{
			LOADING_ASSETS,
			LOADING_ITEMLISTS,
			WAITING_FOR_START,
			RACE_INTRO,
			WAITING_FOR_INTRO_COMPLETE,
			RACING,
			RACE_RESULTS,
		}
		
		GameState _state;
		public GameState State
		{
			get
			{
				return _state;
			}
		}
		
		#endregion	

		#region Setup
		
		protected override void StartGame()
		{
			base.StartGame();
		}
		/// <summary>
		/// Parses from index 3: inviter name, seed, then for each player a username and either an
		/// appearance block followed by a clothing count and six fields per item, or the single
		/// marker -1 for default clothes. The count is clamped to the fields left, so a count of 5
		/// with 13 fields remaining becomes 2 and reads stay inside the array.
		/// </summary>
		protected override void HandleStartMessage(string[] data)
		{
			int index = 3;
			string inviteSender = data[index++];
			int seed = int.Parse(data[index++]);
			_storedSeed =  seed;
			
			//Create structures to hold the two player
			HorseRacePVPPlayer player0 = Instantiate<HorseRacePVPPlayer>(PlayerPrefab);
			bool player0DefaultClothes = false;
			player0._username = data[index++];
			player0._avInfo = AvatarInfo.CreateDefault("28527");

			if(data[index] != "-1")
			{
				player0._avInfo.SetAppearance(AvatarAppearanceInfo.Parse(data, ref index));
			
				int clothingItemCount0 = int.Parse(data[index++]);
				clothingItemCount0 = Mathf.Clamp(clothingItemCount0, 0, (data.Length - index) / 6);
				for(int i = 0; i < clothingItemCount0; i++)
				{
					ClothingInfo record = new ClothingInfo();
					record.def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(data[index++], true);
					record.invId = int.Parse(data[index++]);
					record.color1DefID = data[index++];
					record.color2DefID = data[index++];
					record.color3DefID = data[index++];
					record.color4DefID = data[index++];
					player0._avAccessories.Add(record);
				}
			}
			else
			{
				player0DefaultClothes = true;
				// Skips the -1 marker so index points at the next player's username.
				index += 1;
			}
			
			HorseRacePVPPlayer player1 = Instantiate<HorseRacePVPPlayer>(PlayerPrefab);
			bool player1DefaultClothes = false;
			player1._username = data[index++];
			player1._avInfo = AvatarInfo.CreateDefault("28527");
			
			if(data[index] != "-1")
			{
				player1._avInfo.SetAppearance(AvatarAppearanceInfo.Parse(data, ref index));
				
				int clothingItemCount1 = int.Parse(data[index++]);
				clothingItemCount1 = Mathf.Clamp(clothingItemCount1, 0, (data.Length - index) / 6);
				for(int i = 0; i < clothingItemCount1; i++)
				{
					ClothingInfo record = new ClothingInfo();
					record.def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(data[index++], true);
					record.invId = int.Parse(data[index++]);
					record.color1DefID = data[index++];
					record.color2DefID = data[index++];
					record.color3DefID = data[index++];
					record.color4DefID = data[index++];
					player1._avAccessories.Add(record);
				}
			}
			else
			{
				player1DefaultClothes = true;
				index += 1;
			}
			
			// data[5] is player0's username, the third field read above.
			if(data[5] == UserInfo.Me.UserName)
			{
				//local player is first, opponent is second
				_player = player0;
				_opponent = player1;
				
				// Only the opponent's default avatar gets the fixed body colour; the local
				// player's default look is left as it is.
				if(player1DefaultClothes)
				{
					player1._avInfo.colorBody1DefID = "2997";
				}
			}
			else
			{
				//local player is second, opponent is first
				_player = player1;
				_opponent = player0;
				
				if(player0DefaultClothes)
				{
					player0._avInfo.colorBody1DefID = "2997";
				}
			}
			
			// The inviter picks the stage; SetupGame reads this flag.
			_inviteSentByMe = inviteSender == _player._username;
			SetupGame(false);
		}
		
		/// <summary>
		/// A first game calls init with slots 0 and 1 and marks the local player; a rematch only
		/// resets both. The picker gets the stage menu and the countdown, and the other player gets
		/// a waiting screen.
		/// </summary>
		void SetupGame(bool inIsRematch)
		{
			if(inIsRematch)
			{
				_player.reset();
				_opponent.reset();
			}
			else
			{
				_player.init(0);
				_player.SetIsLocal(true);
				_opponent.init(1);
			}
			
			if(_inviteSentByMe)
			{
				_stageSelectTimer = data.stageSelectTime;
				uiManager.showStageSelect();
			}
			else
			{
				uiManager.showWaiting();
			}
			uiManager.showWaitingBackground();
		}
		
		/// <summary>
		/// Needs both players at the start line; the ready message is sent only from a call that
		/// finds both there.
		/// </summary>
		public void OnPlayerReachedStart()
		{
			if(_player.hasReachedStart && _opponent.hasReachedStart)
			{
				SendReadyMessage();
			}
		}
		private void SendReadyMessage()
		{
			_state = GameState.WAITING_FOR_START;
			messageServer(new string[]{"ready"});
		}

		/// <summary>
		/// Returns the scene to its pre-race state: hurdles destroyed, layers moved back to their
		/// start offsets, three carrots shown, progress zeroed, finish times cleared and no stage
		/// chosen. Flipping _inviteSentByMe hands the stage choice to the other player, and
		/// SetupGame(true) restarts the selection.
		/// </summary>
		public override void DoRematch()
		{
			base.DoRematch();
			
			_state = GameState.LOADING_ASSETS;
			
			foreach(Transform child in _layerHurdles.transform)
				Destroy(child.gameObject);
			
			_layerLaneTextures.transform.position = new Vector3(13.46f,0,0);
			_layerPlayer.transform.position = Vector3.zero;
			_layerHurdles.transform.position = Vector3.zero;
			
			uiManager.refreshCarrotUI(3);
			uiManager.UpdateProgressUI(0, 0);
			
			_horseRaceData = new HorseRacePVPData();
			_nextHurdleIndex = 0;
			_opponentFinished = false;
			_playerFinishTime = -1;
			_opponentFinishTime = -1;
			_selectedStageIndex = -1;
			// A new seed gives the rematch a different track; both clients need the same seed for
			// their tracks to match.
			_storedSeed++;
			
			_currentRaceGemPickups = 0;
			
			_inviteSentByMe = !_inviteSentByMe;
			SetupGame(true);
		}
		
		#endregion
		
		#region Track Generation
		
		private void InitializeCourse()
		{
			// Clamping turns -1 or an out-of-range stage into a valid index before it indexes
			// _hurdlePrefabs; for example, -1 becomes 0.
			_selectedStageIndex = Mathf.Clamp(_selectedStageIndex, 0, _hurdlePrefabs.Count - 1);
         
         foreach (GameObject obj in Stage1Tiles)
         {
					if (obj != null)
					{
						obj.SetActive(_selectedStageIndex == 0);
					}
         }
         
         foreach (GameObject obj in Stage2Tiles)
         {
					if (obj != null)
					{
						obj.SetActive(_selectedStageIndex == 1);
					}
         }
         
         foreach (GameObject obj in Stage3Tiles)
         {
					if (obj != null)
					{
						obj.SetActive(_selectedStageIndex == 2);
					}
         }
			
			if (_theHurdles == null)
				_theHurdles = new List<HorseRaceHurdle>();
			else
				_theHurdles.Clear();
			
			GameObject child;
			// Destroy only takes effect at the end of the frame, so each child is unparented
			// first; otherwise childCount would not fall and this loop would not end.
			if(_layerHurdles != null)
			{
				//place the boxes and hurdles
				while(_layerHurdles.transform.childCount > 0)
				{
					child = _layerHurdles.transform.GetChild(0).gameObject;
					child.transform.parent = null;
					Destroy(child);
				}
			}
			
			if(_trackTiles != null)
			{
				_trackTiles.DestroyTiles();
			}
			
			int i, j;
			int trackIndex;
			int stageIndex, optionsIndex;
			float startBuffer;
			int[] tRow, tTile;
			float xOffset;
			
			startBuffer = 1000;//spawn tiles 1000 world coords later
			
			int[][] _tracks;
			// The stage picks the track list; any other value falls back to the beginner tracks.
			switch(_selectedStageIndex)
			{
				case 0:
					_tracks = _horseRaceData.beginnerTracks;
					break;
				case 1:
					_tracks = _horseRaceData.mediumTracks;
					break;
				case 2:
					_tracks = _horseRaceData.proTracks;
					break;
				default:
					_tracks = _horseRaceData.beginnerTracks;
					break;
					
			}
			
			// Seeding Unity's global random here makes the track choice and every hurdle variant
			// the same on both clients, as long as both build with the same seed and stage and
			// make the same Random calls in the same order.
			UnityEngine.Random.InitState(_storedSeed);
			trackIndex = UnityEngine.Random.Range(0, _tracks.Length);
			tRow = _tracks[trackIndex];
			
			for(i = 0; i < tRow.Length; i++)
			{
				tTile = _horseRaceData.tiles[tRow[i]];
				
				for(j = 0; j < tTile.Length; j++)
				{
					// Values of 5 or less are hurdle types; larger values are ground lengths in
					// track units.
					if(tTile[j] <= 5)
					{//it is a hurdle
						// Random variant for this hurdle type; Range's upper bound is exclusive,
						// so with six prefabs it returns 0 or 1.
						optionsIndex = UnityEngine.Random.Range(0, _hurdlePrefabs[_selectedStageIndex].objectList.Count/3);
						stageIndex = tTile[j] + (optionsIndex * 3);
						
						GameObject hurdlePrefab = _hurdlePrefabs[_selectedStageIndex].objectList[stageIndex];
						child = SharedUtils.Instance(hurdlePrefab) as GameObject;
						child.SetActive(false);
						BoxCollider collider = child.transform.GetChild(0).GetComponent<BoxCollider>();
						// Hurdle width in track units, taken from its collider: size.x 2 and
						// center.x 0 give 2 / 0.025 = 80. The hurdle is recorded at the current
						// position and the position then moves past it, which keeps the list in
						// increasing x order.
						xOffset = ((collider.size.x - (0.5f * collider.center.x)) / SCALE_FACTOR);
						_theHurdles.Add(new HorseRaceHurdle(optionsIndex, tTile[j], xOffset, startBuffer, child));
						startBuffer += xOffset;
					}
					else
					{//it is open ground
						startBuffer += tTile[j];
					}
				}
			}

			// Adds 1000 units of run-out after the last tile, matching the 1000-unit lead-in.
			_trackLength = startBuffer + 1000;
			
			//figure out where the finish line is
			_finishLineX = 0;
			// Steps in 24-unit world blocks until within 28.8 world units of the track end, then
			// adds the 13.46 lane offset and converts back to track units. A 5000-unit track is
			// 125 world units with a limit of 96.2; the steps stop at 120, so the finish is at
			// (120 + 13.46) / 0.025 = 5338.4.
			while(_finishLineX < (_trackLength * SCALE_FACTOR) - 28.799999999999997)
			{
				_finishLineX += 24f;
			}
			
			_finishLineX = (_finishLineX + 13.46f)/SCALE_FACTOR;
			
			_trackTiles = new HorseRacePVPTileManager(
									  _groundTile, 
									  0, 
									  4,
									  0,
									  0,
									  24);
			
			//load the tiles we need for the current position
			_trackTiles.heartbeat(_layerLaneTextures);
		}
		#endregion
		
		#region Racing Logic

		/// <summary>
		/// Only the local player's finish starts the result check; the opponent's finish is just
		/// recorded so that check can compare times.
		/// </summary>
		public void OnPlayerFinished(HorseRacePVPPlayer inPlayer)
		{
			if(inPlayer == _player)
			{				
				_playerFinishTime = Time.time;
				GCR.instance.StartCoroutine(DoWinCheck());
			}
			else
			{
				_opponentFinished = true;
				_opponentFinishTime = Time.time;
			}
		}
		
		[MGConsoleCommand("opponentLeave")]
		//Overriden Disconnect function to handle leaver case
		public override void OnOpponentLeave()
		{
			base.OnOpponentLeave();
			
			if(_opponent != null)
			{
				_opponent.SetIsLocal(true);
			}
			
			//needed when opponent leaves before the game finishes
			if(_state == GameState.LOADING_ASSETS ||
			  _state == GameState.WAITING_FOR_INTRO_COMPLETE || 
			  _state == GameState.WAITING_FOR_START )
			{

				// Zeroing the countdown keeps it from picking a stage after the game has ended. A
				// leave before racing counts as a win, which HandleEndGame pays at the tie amount.
				_stageSelectTimer = 0;
				GCR.instance.StartCoroutine(HandleEndGame(EWinCondition.SUCCESS));
			}
		}
		
		public void OnOpponentVisible(bool inIsVisible)
		{
			if(inIsVisible)
			{
				uiManager.HideOpponentIndicator();
			}
			else
			{
				uiManager.ShowOpponentIndicator(Player.transform, Opponent.transform);
			}
		}
		
		private float _playerFinishTime = -1;
		private float _opponentFinishTime = -1;
		/// <summary>
		/// Waits 0.1 seconds so an opponent finish arriving just after the local one can still
		/// count. Finishes less than 0.1 seconds apart tie, such as 10.00 and 10.05; an earlier
		/// opponent finish loses; otherwise, including when the opponent hasn't finished, the local
		/// player wins.
		/// </summary>
		private IEnumerator DoWinCheck()
		{
			yield return new WaitForSeconds(0.1f);
			
			EWinCondition winCondition = EWinCondition.NOT_AVAILABLE;
			if(_opponentFinished && Mathf.Abs(_playerFinishTime - _opponentFinishTime) < 0.1f)
			{
				winCondition = EWinCondition.TIE; 
				HorseRacePVPAudio.PlayCrossFinishLine();
			}
			else if(_opponentFinished && _opponentFinishTime < _playerFinishTime)
			{
				winCondition = EWinCondition.FAILURE;
			}
			else
			{
				winCondition = EWinCondition.SUCCESS;
				HorseRacePVPAudio.PlayCrossFinishLine();
			}
			
			GCR.instance.StartCoroutine(HandleEndGame(winCondition));
		}
		
		/// <summary>
		/// Does nothing if the opponent has quit; otherwise enters RACING, restarts the race clock
		/// and hides the start arrows.
		/// </summary>
		public void BeginRace()
		{
			if(!OpponentQuit)
			{
				Debug.Log("Countdown is finished, race is beginning");
				
				_state = GameState.RACING;
	
				_raceTime = 0;
				
				_player.BeginRace();
				_opponent.BeginRace();
				uiManager.setBoostActive(true);
				startArrows.gameObject.SetActive(false);
			}
			
		}
		#endregion
		
		#region Game Loop
		
		/// <summary>
		/// The stage countdown runs in any state once it is set. When it runs out with no stage
		/// chosen, a random stage from 0 to 2 is picked (Range's upper bound is exclusive), sent to
		/// the server and built.
		/// </summary>
		public override void MUpdate()
		{
			base.MUpdate();
			
			switch(_state)
			{
				case GameState.WAITING_FOR_START:
					UpdateWaitingForStart();
					break;
			}
			
			if(_stageSelectTimer > 0)
			{
				_stageSelectTimer -= Time.deltaTime;
				
				if(_stageSelectTimer <= 0 && _selectedStageIndex == -1)
				{
					uiManager.closeStageSelect();
					OnStageSelected(UnityEngine.Random.Range(0,3));
				}
			}
		}
		/// <summary>
		/// Racing runs at the fixed physics step, so race time and movement advance by
		/// fixedDeltaTime.
		/// </summary>
		private void FixedUpdate()
		{
			switch(_state)
			{
				case GameState.RACING:
					UpdateRacing();
					break;
			}
		}
		
		private void UpdateWaitingForStart()
		{
			_player.heartbeatIntro(Time.deltaTime);
			_opponent.heartbeatIntro(Time.deltaTime);
		}

		private void UpdateRacing()
		{
			_raceTime += Time.fixedDeltaTime;
			
			_player.heartbeat(Time.fixedDeltaTime);
			_opponent.heartbeat(Time.fixedDeltaTime);
			
			if(!_opponentFinished)
			   HorseRacePVPAudio.PlayHorse2Gallop(Time.fixedDeltaTime, Opponent.transform.position);
			
			// Progress is each avatar's x as a fraction of the finish line: 2669.2 of 5338.4 gives
			// 0.5.
			uiManager.UpdateProgressUI(_player._avatar.x/_finishLineX, _opponent._avatar.x/_finishLineX);
			
			//background moves
			_player._trackX = _player._trackX * SCALE_FACTOR;
			
			// The local horse's track movement, converted to world units in place, is subtracted
			// from the lane, hurdle and player layers so all three scroll together.
			Vector3 newPosition;

			newPosition = _layerLaneTextures.transform.localPosition;
			newPosition.x -= _player._trackX;
			_layerLaneTextures.transform.localPosition = newPosition;
			
			//hurdles move
			newPosition = _layerHurdles.transform.localPosition;
			newPosition.x -= _player._trackX;
			_layerHurdles.transform.localPosition = newPosition;
			
			newPosition = _layerPlayer.transform.localPosition;
			newPosition.x -= _player._trackX;
			_layerPlayer.transform.localPosition = newPosition;
			
			//check to make sure we are loading all hurdles correctly
			while (_nextHurdleIndex < _theHurdles.Count)
			{
				// Places each hurdle now less than 1000 track units ahead, found by adding the
				// layer's negative x in track units to the hurdle's x. A hurdle at 1500 with the
				// layer at -15 world units (-600 track units) gives 900, so it is parented to the
				// layer at 1500 * 0.025 = 37.5. The loop stops at the first hurdle still too far,
				// since later ones lie further on.
				if (_theHurdles[_nextHurdleIndex]._x + _layerHurdles.transform.localPosition.x/SCALE_FACTOR < 1000)
				{
					GameObject hurdleObject = _theHurdles[_nextHurdleIndex]._mc;
					CoreSharedUtils.SetActive(hurdleObject, true);
					hurdleObject.transform.parent = _layerHurdles.transform;
					newPosition = hurdleObject.transform.localPosition;
					newPosition.x = _theHurdles[_nextHurdleIndex]._x * SCALE_FACTOR;
					hurdleObject.transform.localPosition = newPosition;
					_nextHurdleIndex++;
				}
				else
				{
					break;
				}
			}
			
			_trackTiles.heartbeat(_layerLaneTextures);
		}
		#endregion
		#region Game End
		
		/// <summary>
		/// Picks the result text and base payout by outcome; a SUCCESS while still in a loading or
		/// waiting state pays the tie amount instead of the win amount.
		/// </summary>
		private IEnumerator HandleEndGame(EWinCondition inWinCondition)
		{
			int gemWinAmount = data.gemPayoutWin;
			int gemLoseAmount = data.gemPayoutLose;
			int gemTieAmount = data.gemPayoutTie;
			int gemAmount = 0;
			
			
			if(Player.HadPerfectRound())
			{
			}
			
			switch(inWinCondition)
			{
				case EWinCondition.SUCCESS:
				{
					uiManager.ShowWinnerText();
					gemAmount = (_state == GameState.LOADING_ASSETS ||
					            _state == GameState.WAITING_FOR_INTRO_COMPLETE || 
					            _state == GameState.WAITING_FOR_START) ? 
									gemTieAmount : gemWinAmount;
					HorseRacePVPAudio.PlayStngrDerbyWin(_selectedStageIndex);
				}
					break;
				case EWinCondition.FAILURE:
				{
					uiManager.ShowLoserText();
					gemAmount = gemLoseAmount;
					HorseRacePVPAudio.PlayStngrDerbyFail(_selectedStageIndex);
				}
					break;
				case EWinCondition.TIE:
				{
					uiManager.ShowTieText();
					gemAmount = gemTieAmount;
					HorseRacePVPAudio.PlayStngrDerbyWin(_selectedStageIndex);
				}
					break;
			}
			
			GameOver(inWinCondition);
			
			// A perfect round adds its bonus to this race's pickups and shows its banner.
			bool perfectRound = _player.HadPerfectRound();
			if(perfectRound)
			{
				_currentRaceGemPickups += data.perfectRoundGemBonus;
				uiManager.ShowPerfectRaceText();
			}
			
			// After 1.5 seconds the base amount joins the running total, which already counted
			// pickups as they were collected. The player is given base plus pickups: a win of 250,
			// two pickups of 10 and a perfect bonus of 50 give 320.
			yield return new WaitForSeconds(1.5f);
			_totalGemsEarned += gemAmount;
			gemAmount += _currentRaceGemPickups;
			
			GiveGems(gemAmount);
			
			uiManager.ShowEndGamePopup(gemAmount, _currentRaceGemPickups, perfectRound);
		}
		#endregion
		#region Network

		/// <summary>
		/// Every outgoing message goes through here with this minigame's id.
		/// </summary>
		public void messageServer(string[] msg)
		{
			MinigameXtHandler.SendMessage(miniGameID, msg);
		}
		
		/// <summary>
		/// Field 3 holds the stage index. The course is built from fresh data with the stored seed,
		/// so it matches the picker's course.
		/// </summary>
		[MinigameMessage("stageSelect")]
		public void OnLevelSelectedMessage(string[] data)
		{
			int index = 3;
			//Level 0 --> Easy
			//Level 1 --> Medium
			//Level 2 --> Hard
			_selectedStageIndex = int.Parse(data[index++]);
			
			//Reinstantiate the class on gameInit.
			_horseRaceData = new HorseRacePVPData();
			InitializeCourse();
			GCR.instance.StartCoroutine(DoAvatarApproach());
			uiManager.hideWaitingBackground();
		}
		
		/// <summary>
		/// Console path that runs the same course setup as the stageSelect message, with no network
		/// message.
		/// </summary>
		[MGConsoleCommand("selectLevel")]
		private void TestOnLevelSelectedMessage(int level)
		{
			//Level 0 --> Easy
			//Level 1 --> Medium
			//Level 2 --> Hard
			_selectedStageIndex = level;
			
			//Reinstantiate the class on gameInit.
			_horseRaceData = new HorseRacePVPData();
			InitializeCourse();
			GCR.instance.StartCoroutine(DoAvatarApproach());
			uiManager.hideWaitingBackground();
		}
		
		/// <summary>
		/// Local stage pick: sends the choice first, then builds the same course locally from fresh
		/// data and the shared seed.
		/// </summary>
		public void OnStageSelected(int inStageIndex)
		{
			_selectedStageIndex = inStageIndex;
			
			//The game starts bby running the stageSelect message
			messageServer(new string[]{"stageSelect", _selectedStageIndex.ToString()});
			
			//Reinstantiate the class on gameInit.
			_horseRaceData = new HorseRacePVPData();
			InitializeCourse();
			uiManager.showWaiting();
			GCR.instance.StartCoroutine(DoAvatarApproach());
			uiManager.hideWaitingBackground();
		}					
		
		/// <summary>
		/// Music starts at once, but foot effects and the approach to the start wait until both
		/// avatars exist, since both players are set up here.
		/// </summary>
		private System.Collections.IEnumerator DoAvatarApproach()
		{
			HorseRacePVPAudio.PlayHorseRacePVPMusic(_selectedStageIndex);
			
			yield return new WaitWhile(() => {return !_opponent.avatarCreated || !_player.avatarCreated;});
			
			_player.SetupFootFX(_selectedStageIndex);
			_opponent.SetupFootFX(_selectedStageIndex);
			
			_player.ApproachStart();
			_opponent.ApproachStart();
		}
		
		[MinigameMessage("start")]
		public void OnStartMessage(string[] data)
		{	
			HorseRacePVPAudio.PlayHorsePopUpSet(_selectedStageIndex);
			uiManager.showReady();
			
			_state = GameState.WAITING_FOR_INTRO_COMPLETE;

			// Arrows move to the local avatar's x and z and keep their own height.
			startArrows.transform.position = new Vector3(_player._avatar.avatar.transform.position.x, startArrows.transform.position.y, _player._avatar.avatar.transform.position.z);
			startArrows.gameObject.SetActive(true);
		}
		
		[MinigameMessage("position")]
		public void OnReceivePositionMessage(string[] data)
		{
			int index = 3;

			float inX, inY, inA;
			// Invariant culture makes '.' the decimal separator whatever the device's locale.
			inX = float.Parse(data[index++], System.Globalization.CultureInfo.InvariantCulture);
			inY = float.Parse(data[index++], System.Globalization.CultureInfo.InvariantCulture);
			inA = float.Parse(data[index++], System.Globalization.CultureInfo.InvariantCulture);
			_opponent.receivePositionData(inX, inY, inA);
		}
		
		[MinigameMessage("emote")]
		public void OnReceiveEmoteMessage(string[] data)
		{
			int index = 3;
			int inEmoteIndex = int.Parse(data[index++]);
			_opponent.showEmote(inEmoteIndex);
		}
		
		/// <summary>
		/// Shows the emote locally and sends its index so the opponent's client shows it too.
		/// </summary>
		public void OnPlayerEmote(int emoteType)
		{
			_player.showEmote(emoteType);
			messageServer(new string[]{"emote", emoteType.ToString()});
		}
		
		[MinigameMessage("boost")]
		public void OnReceiveBoostMessage(string[] data)
		{
			_opponent.boost(true);
		}
		
		/// <summary>
		/// Works only while racing, and the boost message is sent only when the local boost
		/// succeeds.
		/// </summary>
		public void OnPlayerBoost()
		{
			if(_state == GameState.RACING && _player != null)
			{
				if(_player.boost(false))
				{
					uiManager.refreshCarrotUI(_player._boostsAvailable);
					messageServer(new string[]{"boost"});
				}
			}
		}
		
		public void OnPlayerGainCarrot()
		{
			if(_state == GameState.RACING && _player != null)
			{
				// Carrots stop adding at three boosts, the count DoRematch shows.
				if (_player._boostsAvailable != 3)
				{
					_player._boostsAvailable += 1;
					uiManager.refreshCarrotUI(_player._boostsAvailable);
				}
			}
		}
		
		/// <summary>
		/// Pickup and great-jump gems go both into this race's pickups, paid in HandleEndGame, and
		/// straight into the running total.
		/// </summary>
		public void OnPlayerGemJumpPickup()
		{
			_currentRaceGemPickups += data.gemPickupValue;
			_totalGemsEarned += data.gemPickupValue;
			
			HorseRacePVPAudio.PlayGemBagPickup();
		}
		
		public void OnPlayerPerfectJump()
		{
			_currentRaceGemPickups += data.greatJumpGemValue;
			_totalGemsEarned += data.greatJumpGemValue;
			
			uiManager.ShowPerfectJump();
			
			HorseRacePVPAudio.PlayPopGreatJump();
		}
		
		[MinigameMessage("jump")]
		public void OnReceiveJumpMessage(string[] data)
		{
			_opponent.jump(true);
		}
		
		public void OnPlayerJump()
		{
			messageServer(new string[]{"jump"});
		}
		
		#endregion
	}
	
	#region Classes

	/// <summary>
	/// One stage's hurdle prefabs, grouped in threes by hurdle type.
	/// </summary>
	[System.Serializable]
	public class StageObjectList
	{
		public List<GameObject> objectList;
	}
	#endregion
}
