/*
 * Runs a networked horse race mini-game: server messages drive the race through its states, and a
 * coroutine advances the active state once per frame. HandleStartMessage and HandleMessage fill
 * two six-slot arrays indexed by lane position, one for humans and one for AI riders. An AI rider
 * is shown in a lane only when no human avatar holds it. The "ri" message seeds a shared random
 * generator, and resetGame uses it to build the track, so clients given the same seed build the
 * same hurdle layout. updateTrack scrolls the scene layers and attaches each hurdle as it comes
 * within range. The input handler turns taps and key presses into jumps for the local player.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace MiniGames.HorseRace
{
public class HorseRaceGameManager : MiniGameBase<HorseRaceGameManager, HorseDerbyData>
{
	/// <summary>
	/// States run in declared order through one race. After RACE_RESULTS, the next "ri" message
	/// returns to RACE_INTRO for another round.
	/// </summary>
	public enum GameState
	{
		LOADING_ASSETS = 0,
		LOADING_ITEMLISTS,
		WAITING_FOR_START,
		RACE_INTRO,
		WAITING_FOR_INTRO_COMPLETE,
		RACING,
		RACE_RESULTS
	}

	public Camera gameCamera;
	public HorseRaceUIManager uiManager;
	public HorseRaceInputHandler input;
	public GameObject HurdlePrefabs;
	public GameObject boost;
	public GameObject startArrows;
	public GameObject playerIndicator;
	public GameObject FX_Grass;
	public GameObject FX_Dirt;
	public GameObject FX_Water;
	public GameObject FX_Hay;
	public GameObject FX_Mud;
	public GameObject Tile_Finish;
	public GameObject progressBar;

	private const int MAX_PLAYERS = 6;

	/// <summary>
	/// Converts track units into local scene units. For example, the 1000-unit run-up at the start
	/// of the track is 25 scene units.
	/// </summary>
	public const float SCALE_FACTOR = .025f;//1f / 40f
	//state vars

	public GameState _gameState = GameState.LOADING_ASSETS;
	/// <summary>
	/// 1 selects the pro track set in resetGame; any other value selects the beginner tracks.
	/// </summary>
	private int _proMode = 0;
	private HorseRaceData _horseRaceData;
	/// <summary>
	/// Shares its indexing with _players. Slot i holds the AI rider that fills lane i when no human
	/// avatar is there.
	/// </summary>
	private HorseRacePlayer[] _aiplayers;
	private HorseRacePlayer[] _players;
	public MiniGameAvatarInfo[] miniGameAvatarInfos;
	public HorseRacePlayer _myPlayer;
	private float _countdownTimer;
	/// <summary>
	/// Index into _theHurdles of the first hurdle not yet attached to the hurdle layer. It resets
	/// to 0 when the track is rebuilt.
	/// </summary>
	private int _nextHurdleIndex = 0;
	private int _numPlayers = 0;
	private int _startingLineX;
	/// <summary>
	/// Seconds left before another emote may be sent. sendEmote sets it to 1, and the game loop
	/// counts it down.
	/// </summary>
	private float _lastEmoteTimer = 0;
	public GameObject playerPositions;
	/// <summary>
	/// Seeded by each "ri" message. Its draws, in order, are the six AI race seeds, then the track
	/// choice, then one variant per hurdle.
	/// </summary>
	private System.Random _raceRandomizer;
	/// <summary>
	/// Seeded by the start message. It supplies each AI player's setup seed.
	/// </summary>
	private System.Random _gameRandomizer;
	
	
	
	public GameObject _layerHurdles;
	public GameObject _layerLaneTextures;
	public GameObject _layerPlayer;
	public GameObject _groundTile;
	public List<HorseRaceHurdle> _theHurdles;
	public List<GameObject> _hurdleClones;
	public HorseRaceTileManager _trackTiles;
	public HorseRaceAIProfile _aiProfileHard;
	public HorseRaceAIProfile _aiProfileMed;
	public HorseRaceAIProfile _aiProfileEasy;
	public HorseRaceAIProfile[] _aiProfiles;
	
	public float _trackLength = 0f;
	public bool _gameFinished = false;



	
	//state vars
	float _raceResultsTimer = 0f;
	bool _newPlayersJoined = false;

	int _mySfsId;
	public List<ClothingInfo> _avatarAccessories;


	/// <summary>
	/// Allocates the six-slot arrays and builds a table of six AI profiles, one entry per slot,
	/// from three difficulty settings.
	/// </summary>
	public override void MAwake ()
	{
		base.MAwake ();

		_aiplayers = new HorseRacePlayer[MAX_PLAYERS];
		_players = new HorseRacePlayer[MAX_PLAYERS];
		miniGameAvatarInfos = new MiniGameAvatarInfo[MAX_PLAYERS];
		_aiProfileHard = new HorseRaceAIProfile(90, .5f, 50);
		_aiProfileMed = new HorseRaceAIProfile(75, 1f, 100);
		_aiProfileEasy = new HorseRaceAIProfile(60, 1f, 150);
		_aiProfiles = new HorseRaceAIProfile[] {_aiProfileMed, _aiProfileMed, _aiProfileHard, _aiProfileMed, _aiProfileEasy , _aiProfileHard};
	}

	public override void MStart ()
	{
		base.MStart ();
		Init();
	}



	/// <summary>
	/// Works only while racing. The server hears of the boost only when the local boost call
	/// reports success, and the carrot count is then refreshed.
	/// </summary>
	public void onBoostButton()
	{
		if (_gameState == GameState.RACING && _myPlayer != null)
		{
            bool boostSucceeded = _myPlayer.boost(false);
            if (boostSucceeded)
			{
                uiManager.carrots(_myPlayer._boostsAvailable);
                MinigameXtHandler.SendMessage(miniGameID, new string[] {"boo"});
			}
		}
	}
	/// <summary>
	/// Input stays off until PlayGame enables it, so taps made while assets load are ignored.
	/// </summary>
	void Init()
	{
		ExitGameIfFocusChange = true;
		input.enabled = false;
		_horseRaceData = new HorseRaceData();
		
		_avatarAccessories = SharedUtils.GetAvatarItemsBestDressed();
	}

	protected override void StartGame ()
	{
		base.StartGame ();
		StartCoroutine(PlayGame());
	}

	/// <summary>
	/// Runs once per frame until ExitGame sets _gameFinished, then turns input off again.
	/// </summary>
	IEnumerator PlayGame()
	{
		_gameFinished = false;
		
		
		uiManager.showWaiting();
		uiManager.setBoostActive(false);
		input.enabled = true;
		
		while(!_gameFinished)
		{
			if(_lastEmoteTimer > 0)
			{
				_lastEmoteTimer -= Time.deltaTime;
			}
			// Players added by "uj" or by the start message get avatars here, on the game loop.
			// Latecomers are placed on the starting line unless results are showing. The AI pass
			// relies on all six AI slots having been created by the start message.
			if(_newPlayersJoined)
			{
				for(int i = 0; i < _players.Length; i++)
				{
					if(_players[i] != null && _players[i]._avatar == null)
					{
						_players[i].init(i);
						if(_gameState != GameState.RACE_RESULTS)
						{
							_players[i].prepareForStart(_startingLineX);
						}
					}
				}
				//ai reinitialization
				for(int i = 0; i < MAX_PLAYERS; i++)
				{
					if(_aiplayers[i]._avatar == null)
					{
						_aiplayers[i].init(i);
					}
				}
				_newPlayersJoined = false;
			}
			
			//_game tick logic
			switch(_gameState)
			{
			// The tile manager is built only once. The state waits here until the start message
			// has identified the local player.
			case GameState.LOADING_ASSETS:
				//create tile manager and load any preloaded horse race assets
				if(_trackTiles == null)
				{
					_trackTiles = new HorseRaceTileManager(_groundTile, 0, 4, 0, 0, 24);
					_trackTiles.heartbeat(_layerLaneTextures);
				}
				if(_myPlayer != null)
				{
					setGameState(GameState.LOADING_ITEMLISTS);
				}
				break;
			// Entering this state already called resetGame(true), so the code moves straight on.
			// Entering WAITING_FOR_START tells the server the client is ready.
			case GameState.LOADING_ITEMLISTS:
				setGameState(GameState.WAITING_FOR_START);
				
				break;
			// Both states keep avatars idling. A remote human whose avatar is still loading is
			// polled only when it has an inventory id of 0 or more. Only RACE_INTRO advances, and
			// only after every human and every active AI has finished its intro.
			case GameState.WAITING_FOR_START:
			case GameState.RACE_INTRO:
				//load all avis and have them idle
				//check avi creation progress
				bool avatarsHaveBeenLoaded = true;
				for(int i = 0; i < _players.Length; i++)
				{
					if(_players[i] != null && _players[i]._avatar != null)
					{
						HorseRacePlayer player = _players[i];
						if(!player.avatarCreated)
						{
							avatarsHaveBeenLoaded = false;
							if(player != _myPlayer && player._avInvId >= 0)
							{
								player.checkIfAvatarLoaded();
							}
						}
						else
						{
							if(!player.heartbeatIntro(Time.deltaTime))
							{
								avatarsHaveBeenLoaded = false;
							}
						}
					}
				}
				for(int i = 0; i < MAX_PLAYERS; i++)
				{
					if(_aiplayers[i]._avatar.avatar.gameObject.activeSelf && !_aiplayers[i].heartbeatIntro(Time.deltaTime))
					{
						avatarsHaveBeenLoaded = false;
					}
				}
				if(_gameState == GameState.RACE_INTRO && avatarsHaveBeenLoaded)
				{
					setGameState(GameState.WAITING_FOR_INTRO_COMPLETE);
				}
				break;
			// Only counts down the timer set by "cs". The move to RACING comes from the server's
			// "rs" message.
			case GameState.WAITING_FOR_INTRO_COMPLETE:
				if(_countdownTimer > 0)
				{
					_countdownTimer -= Time.deltaTime;
				}
				break;
			// Each rider's progress icon sits on a 914-wide bar. For example, with _trackLength
			// 5000, x 2500 maps to 0 (the centre) and x 0 maps to -457 (the left end). Lane marker
			// n uses the bar's child n-1.
			case GameState.RACING:
				//check if me or other players have reached hurdles
				for(int i = 0; i < _players.Length; i++)
				{
					if(_players[i] != null && _players[i]._avatar != null)
					{
						HorseRacePlayer player = _players[i];
						player.heartbeat(Time.deltaTime);
						
						if(player._laneMarkerIndex > 0 && player._laneMarkerIndex <= 6)
						{
							GameObject mc = progressBar.transform.GetChild(player._laneMarkerIndex-1).GetChild(2).gameObject;
							Vector3 pos = mc.transform.localPosition;
							pos.x = player._avatar.x / _trackLength * 914f - (914f / 2);
							mc.transform.localPosition = pos;
						}
					}
				}
				for(int i = 0; i < MAX_PLAYERS; i++)
				{
					if(_aiplayers[i]._avatar.avatar.gameObject.activeSelf)
					{
						_aiplayers[i].heartbeat(Time.deltaTime);
						if(_aiplayers[i]._laneMarkerIndex > 0 && _aiplayers[i]._laneMarkerIndex <= 6)
						{
							var player = _aiplayers[i];
							GameObject mc = progressBar.transform.GetChild(player._laneMarkerIndex-1).GetChild(2).gameObject;
							Vector3 pos = mc.transform.localPosition;
							pos.x = player._avatar.x / _trackLength * 914f - (914f / 2);
							mc.transform.localPosition = pos;
						}
					}
				}
				// The layers shift by this amount on every call, so the local player's _trackX
				// sets the scroll for all lanes. Without a local player nothing scrolls, but tiles
				// still refresh.
				updateTrack(_myPlayer != null ? _myPlayer._trackX : 0);
				break;
			// "rr" adds one second to the server's value. A value of 5 becomes 6, and the label
			// then shows 5, 4, 3, 2, and stops at 1.
			case GameState.RACE_RESULTS:
				if(_raceResultsTimer > 1)
				{
					_raceResultsTimer -= Time.deltaTime;
					if(_raceResultsTimer <= 1)
					{
						_raceResultsTimer = 1;
					}
					uiManager.lbl_timeToNextRace.text = ((int)_raceResultsTimer).ToString();
				}
				break;
			default:
				break;
			}
			yield return null;
		}
		input.enabled = false;
	}
	
	
	public void setupNewAvatar(int index)
	{
		SetUpAvatarByIndex(miniGameAvatarInfos, index);
	}
	
	/// <summary>
	/// Limits emotes to one per second. It returns false when limited or when there is no local
	/// player, and nothing is sent.
	/// </summary>
	public bool sendEmote(int type)
	{
		if(_lastEmoteTimer <= 0 && _myPlayer != null)
		{
			MinigameXtHandler.SendMessage(miniGameID, new string[] {"em", type.ToString(), _myPlayer._pId.ToString()});
			
			_lastEmoteTimer = 1;
			return true;
		}
		return false;
	}
	
	//--------------------------------------
	// INCOMING COMMANDS
	//--------------------------------------

	public override void ExitGame ()
	{
		if(!_gameFinished)
		{
			for(int i = 0; i < _players.Length; i++)
			{
				if(_players[i] != null && _players[i]._avatar != null)
				{
					_players[i]._avatar.destroy();
				}
			}
			for(int i = 0; i < _aiplayers.Length; i++)
			{
				if(_aiplayers[i] != null && _aiplayers[i]._avatar != null)
				{
					_aiplayers[i]._avatar.destroy();
				}
			}
			_gameFinished = true;
			MiniGameAudioBase.StopAllMusic();
			base.ExitGame ();
		}
	}

	/// <summary>
	/// Fields start at index 2: player count, mode, seed and starting-line x. Each human then takes
	/// five fields: position, sfs id, name, username and inventory id. An AI count follows, then
	/// one string per AI.
	/// </summary>
	protected override void HandleStartMessage (string[] inParams)
	{
		base.HandleStartMessage (inParams);

		int iter = 2;
		int i = 0;
		
		_numPlayers = int.Parse(inParams[iter++]);
		_proMode = int.Parse(inParams[iter++]);								//0 = Intro, 1 = Advanced, 2 = ?
		int stringSeed = int.Parse(inParams[iter++]);
		_startingLineX = int.Parse(inParams[iter++]);
		_mySfsId = UserInfo.Me.User.sfsUserId;
		
		_gameRandomizer = new System.Random(stringSeed);
		
		int _playerPositionId;
		
		for(i = 0; i < _numPlayers; i++)
		{
			_playerPositionId = int.Parse(inParams[iter++]);
			
			_players[_playerPositionId] = new HorseRacePlayer();
			_players[_playerPositionId]._pId = _playerPositionId;
			
			_players[_playerPositionId]._sfsId = int.Parse(inParams[iter++]);
			_players[_playerPositionId]._name = inParams[iter++];								//client side player name will be what the server sends 
			_players[_playerPositionId]._username = inParams[iter++];							//for multiplayer, the displayed username. for ai, custom info parsed later;
			_players[_playerPositionId]._avInvId = int.Parse(inParams[iter++]);
			bool isMe = _players[_playerPositionId]._sfsId == _mySfsId;
            if (isMe) {
			  _myPlayer = _players[_playerPositionId];
            }
			
			_players[_playerPositionId].setupHumanPlayer(_playerPositionId, isMe, _startingLineX, _players[_playerPositionId]._name);
		}
		_newPlayersJoined = true;
		//parse ai players
		int numAI = int.Parse(inParams[iter++]);								//num ai players
		
		for(i = 0; i < numAI && i < MAX_PLAYERS; i++)															
		{
			_aiplayers[i] = new HorseRacePlayer();	
			// Seeds are drawn in slot order from the shared start seed, so each client gives each
			// AI slot the same seed.
			_aiplayers[i].setupAIPlayer(_gameRandomizer.Next(9999999), i, _startingLineX, inParams[iter++]); //every ai will have their own randomizer
		}
	}
	
	/// <summary>
	/// Payload fields for the commands start at index 3. "em" reads fixed indexes 3 and 4 instead.
	/// </summary>
	protected override void HandleMessage (string inCmd, string[] inParams)
	{
		base.HandleMessage (inCmd, inParams);

		int iter = 3;
		int playerPositionId;
		int numPlayers;
		int preferRun;
		int playerSFSId;
		string playerName;
		string playerUserName;
		int availableBoosts;
		Vector3 v;
		int seed;
		int nextLaneMarker;
		int place;
		switch(inCmd)
		{
		case "ex"://minigame exception from server.
			uiManager.showError();
			break;
		// Each entry has six fields. All are read even when the slot is already filled, so later
		// entries stay aligned. The fifth field is stored as _avInvId, and the sixth is passed
		// where the start message passes the starting-line x.
		case "uj"://user joined
			_numPlayers = int.Parse(inParams[iter++]);
			
			for(int i = 0; i < _numPlayers; i++)
			{
				playerPositionId = int.Parse(inParams[iter++]);
				playerSFSId = int.Parse(inParams[iter++]);
				playerName = inParams[iter++];
				playerUserName = inParams[iter++];
				availableBoosts = int.Parse(inParams[iter++]);
				
				preferRun = int.Parse(inParams[iter++]);
				
				if(_players[playerPositionId] == null)
				{
					_players[playerPositionId] = new HorseRacePlayer();
					_players[playerPositionId].setupHumanPlayer(playerPositionId, false, preferRun, playerName); //everyone else gets AI randomizer
					_players[playerPositionId]._username = playerUserName;
					_players[playerPositionId]._avInvId = availableBoosts;
					_players[playerPositionId]._sfsId = playerSFSId;
					_newPlayersJoined = true;
				}
			}
			break;
		// Remote boosts call boost(true). The local player's boost goes through onBoostButton with
		// false.
		case "boo": //user boosted
			//700|boo|player index
			playerPositionId = int.Parse(inParams[iter++]);
			
			if(playerPositionId < MAX_PLAYERS && _players[playerPositionId] != null)
			{
				_players[playerPositionId].boost(true);
			}
			break;
		case "jump":
			playerPositionId = int.Parse(inParams[iter++]);
			if(playerPositionId < MAX_PLAYERS && _players[playerPositionId] != null)
			{
				_players[playerPositionId].jump();
			}
			break;
		case "pos":
			int pid = int.Parse(inParams[iter++]);
			if(pid < MAX_PLAYERS && _players[pid] != null)
			{
				_players[pid].receivePositionData(int.Parse(inParams[iter++]), int.Parse(inParams[iter++]), int.Parse(inParams[iter++]));
			}
			break;
		// The arrows' position is found by adding the player layer's offset to the avatar's
		// position and then subtracting the arrows' parent offset. This places the arrows under
		// the local avatar.
		case "cs"://countdown start
			if(_myPlayer != null && _myPlayer._avatar != null)
			{
				//(avi.x+plane.x) - plane.x,  (avi.z+plane.z) - plane.z
				v = startArrows.transform.localPosition;
				v.x = _myPlayer._avatar.avatar.transform.localPosition.x + _layerPlayer.transform.localPosition.x - startArrows.transform.parent.transform.localPosition.x; 
				v.z = _myPlayer._avatar.avatar.transform.localPosition.z + _layerPlayer.transform.localPosition.z - startArrows.transform.parent.transform.localPosition.z;
				startArrows.transform.localPosition = v;
				startArrows.SetActive(true);
			}
			
			HorseRaceAudio.PlayHorsePopUpSet();
			
			uiManager.showReady();
			_countdownTimer = 1.5f;
			break;
		// The sender's own emote comes back with its own position id and is skipped. Only the
		// first slot with a matching id shows it.
		case "em": //user sent emote
			if(_myPlayer != null)
			{
				if((int.Parse(inParams[4])) != _myPlayer._pId)
				{
					for(int i = 0; i < _players.Length; i++)
					{
						if(_players[i] != null && _players[i]._pId == int.Parse(inParams[4]))
						{
							_players[i].showEmote(int.Parse(inParams[3]));
							break;
						}
					}
				}
			}
			break;
		// Each round, every AI gets a new race seed and is hidden. An AI is shown again only for
		// lanes without a human avatar.
		case "ri"://incoming race info
			seed = int.Parse(inParams[iter++]);
			numPlayers = int.Parse(inParams[iter++]);
			
			_raceRandomizer = new System.Random(seed);
			
			for(int i = 0; i < _aiplayers.Length; i++)
			{
				_aiplayers[i].setAIRaceRandomizer(_raceRandomizer.Next(9999999));
				CoreSharedUtils.SetActive(_aiplayers[i]._avatar.avatar.gameObject, false);
			}
			nextLaneMarker = 2;
			for(int i = 0; i < numPlayers; i++)
			{
				playerPositionId = int.Parse(inParams[iter++]);
				if(_players[playerPositionId] != null)
				{
					if(_gameState == GameState.RACE_RESULTS)
					{
						_players[playerPositionId].prepareForStart(_startingLineX);
					}
					// The local player always gets marker 1 and the other humans get 2, 3 and so
					// on. nextLaneMarker then carries on numbering the AI lanes.
					_players[playerPositionId]._laneMarkerIndex = (_players[playerPositionId] == _myPlayer ? 1 : nextLaneMarker++);
				}
			}
			// For example, suppose humans hold positions 0, 2 and 4, in that message order, and
			// the local player holds 2. Then 0 gets marker 2, 2 gets 1 and 4 gets 3. The AIs in
			// slots 1, 3 and 5 get 4, 5 and 6.
			for(int i = 0; i < _aiplayers.Length; i++)
			{
				if(_players[i] == null || _players[i]._avatar == null)
				{
					_aiplayers[i].prepareForStart(_startingLineX);
					_aiplayers[i]._laneMarkerIndex = nextLaneMarker++;
				}
			}
			
			setGameState(GameState.RACE_INTRO);
			break;
		// AI riders start only if they have an avatar. Hidden AI riders still have their start
		// called.
		case "rs"://race start
			uiManager.setBoostActive(true);
			for(int i = 0; i < _players.Length; i++)
			{
				if(_players[i] != null)
				{
					_players[i].start();
				}
			}
			for(int i = 0; i < _aiplayers.Length; i++)
			{
				if(_aiplayers[i]._avatar != null)
				{
					_aiplayers[i].start();
				}
			}
			
			setGameState(GameState.RACING);
			startArrows.SetActive(false);
			break;
		// Results always list six AI entries, then numPlayers human entries, each a pair of index
		// and place. A place outside 1 to 6 is counted as 6th.
		case "rr"://race results
			_raceResultsTimer = float.Parse(inParams[iter++]);
			_raceResultsTimer += 1;
			numPlayers = int.Parse(inParams[iter++]);
			//start an int pump to set AI results
			for (int i = 0; i < MAX_PLAYERS; i++)
			{
				int index = int.Parse(inParams[iter++]);
				_aiplayers[index]._finishPlace = int.Parse(inParams[iter++]);
				if(_aiplayers[index]._finishPlace < 1 || _aiplayers[index]._finishPlace > 6)
				{
					_aiplayers[index]._finishPlace = 6;
				}
				awardGems(_aiplayers[index]);
			}
			for(int i = 0; i < numPlayers; i++)
			{
				//PLAYER CODE
				playerPositionId = int.Parse(inParams[iter++]);
				place = int.Parse(inParams[iter++]);
				if(playerPositionId < MAX_PLAYERS && _players[playerPositionId] != null)
				{
					_players[playerPositionId]._finishPlace = place;
					if(_players[playerPositionId]._finishPlace < 1 || _players[playerPositionId]._finishPlace > 6)
					{
						_players[playerPositionId]._finishPlace = 6;
					}
					awardGems(_players[playerPositionId]);
				}
			}	
			setGameState(GameState.RACE_RESULTS);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// During the intro or the race, the leaving human's AI slot takes over its rider. At other
	/// times the rider is removed. The count drops even if the slot was already empty.
	/// </summary>
	protected override void HandleLeaveMessage (string[] inParams)
	{
		base.HandleLeaveMessage (inParams);

		int iter = 2;
		
		int j = int.Parse(inParams[iter++]);
		if(_players[j] != null)
		{
			if(_gameState == GameState.RACE_INTRO || _gameState == GameState.WAITING_FOR_INTRO_COMPLETE || _gameState == GameState.RACING)
			{
				playerLeftGame(j);
			}
			else
			{
				_players[j].remove();
			}
			_players[j] = null;
		}
		_numPlayers--;
	}

	/// <summary>
	/// Each place from 1 to 6 reads its award from the balance chart, with a built-in default. A
	/// place outside that range awards nothing. _totalGems builds up across rounds, while
	/// _gemsEarnedThisRound is overwritten. Only the local player is credited, and only a local win
	/// sends achievement 1.
	/// </summary>
	private void awardGems(HorseRacePlayer player)
	{
		int _award = 0;

		switch(player._finishPlace)
		{
		case 1:
			_award = MiniGameBalanceChartData.GetIntWithDefID("30406", 150); //HORSE_RACE_COILS_1RD_PLACE
			break;
		case 2:
			_award = MiniGameBalanceChartData.GetIntWithDefID("30411", 100); //HORSE_RACE_COILS_2ND_PLACE
			break;
		case 3:
			_award = MiniGameBalanceChartData.GetIntWithDefID("30409", 75); //HORSE_RACE_COILS_3RD_PLACE
			break;
		case 4:
			_award = MiniGameBalanceChartData.GetIntWithDefID("30407", 50); //HORSE_RACE_COILS_4TH_PLACE
			break;
		case 5:
			_award = MiniGameBalanceChartData.GetIntWithDefID("30404", 40); //HORSE_RACE_COILS_5TH_PLACE
			break;
		case 6:
			_award = MiniGameBalanceChartData.GetIntWithDefID("30414", 30); //HORSE_RACE_COILS_6TH_PLACE
			break;
		}
		player._totalGems += _award;
		player._gemsEarnedThisRound = _award;
		if(player == _myPlayer)
		{
			GiveGems(_award);
			if(player._finishPlace == 1) { SendAchievementUpdate(1, true, new string[0]); }
		}
	}

	/// <summary>
	/// Entry actions run only when the state actually changes. _gameState is set after the switch,
	/// so the RACE_INTRO case still sees the state being left.
	/// </summary>
	private void setGameState(GameState newState)
	{
		if(_gameState != newState)
		{
			switch(newState)
			{
			case GameState.LOADING_ITEMLISTS:
				resetGame(true);
				break;
			case GameState.WAITING_FOR_START:
				MinigameXtHandler.SendMessage(miniGameID, new string[] {"ready"});
				MiniGameAudioBase.StopAllMusic();
				break;
			case GameState.RACE_INTRO:
				HorseRaceAudio.PlayMusicIntro();
				if(_gameState == GameState.RACE_RESULTS)
				{
					resetGame(true);
				}
				else
				{
					resetGame(false);
				}
				break;
			case GameState.WAITING_FOR_INTRO_COMPLETE:
				MinigameXtHandler.SendMessage(miniGameID, new string[] {"intro"});
				break;
			case GameState.RACING:
				HorseRaceAudio.PlaySceneMusic();
				break;
			case GameState.RACE_RESULTS:
				HorseRaceAudio.PlayMusicOutro();

				//sort results
				int i;
				// Each slot gives its human if that human has an avatar, otherwise its AI if
				// active. Array.Sort is not stable, so the order of tied places is not fixed.
				var realPlayers = new List<HorseRacePlayer>();
				for (i = 0; i < _players.Length; i++)
				{
					//get players
					if (_players[i] != null && _players[i]._avatar != null) 
					{
						realPlayers.Add(_players[i]);
					} else if (_aiplayers[i]._avatar.avatar.gameObject.activeSelf)
					{
						realPlayers.Add(_aiplayers[i]);
					}

				}
				var orderedPlayers = realPlayers.ToArray(); // create array
				Array.Sort(orderedPlayers, new Comparison<HorseRacePlayer>((x, y) => x._finishPlace.CompareTo(y._finishPlace)));
				uiManager.showRoundResults(orderedPlayers);
				break;
			}
			_gameState = newState;
		}
	}

	private void playerLeftGame(int positionIndex)
	{
		_aiplayers[positionIndex].replacePlayer(_players[positionIndex]);
	}

	/// <summary>
	/// Clears per-race data and rebuilds the hurdle list from _raceRandomizer. Before the first
	/// "ri" message, only the layers and icons are reset.
	/// </summary>
	public void resetGame(bool resetTrack)
	{
		uiManager.hideRoundResults();
		_countdownTimer = 0;
		_gameTime = 0;
		_nextHurdleIndex = 0;
		if(_theHurdles == null)
		{
			_theHurdles = new List<HorseRaceHurdle>();
		}
		else
		{
			_theHurdles.Clear();
		}
		uiManager.setBoostActive(false);
		Tile_Finish.SetActive(false);
		
		//remove straggling hurdle clones
		GameObject mc;
		
		// Each child is detached before Destroy because Destroy takes effect at the end of the
		// frame. Without this, childCount would never drop and the loop would not end.
		while(_layerHurdles.transform.childCount > 0)
		{
			mc = _layerHurdles.transform.GetChild(0).gameObject;
			mc.transform.parent = null;
			UnityEngine.Object.Destroy(mc);
		}
		
		//generate track stuff
		if(_raceRandomizer != null)
		{
			float xPos = 1000;//start of the track
			int rand;
			int[][] trackCollection;
			if(_proMode == 1)
			{
				trackCollection = _horseRaceData.proTracks;
			}
			else
			{
				trackCollection = _horseRaceData.beginnerTracks;
			}
			
			int[] track = trackCollection[_raceRandomizer.Next(trackCollection.Length)];
			
			for(int i = 0; i < track.Length; i++)
			{
				int[] tile = _horseRaceData.tiles[track[i]];
				for(int j = 0; j <tile.Length; j++)
				{
					// Values from 0 to 5 are hurdle types. Larger values are gaps measured in
					// track units. The prefab child is type + 3 × variant, so type 2 with variant
					// 4 uses child 14. A collider of size.x 2 and center.x 0 gives a width of 80
					// units.
					if(tile[j] <= 5)//is hurdle type
					{
						rand = _raceRandomizer.Next(6);
						BoxCollider coll = HurdlePrefabs.transform.GetChild(tile[j]+(rand * 3)).GetChild(0).GetComponent<BoxCollider>();
						float width = ((coll.size.x - .5f * coll.center.x) / SCALE_FACTOR);
						
						mc = SharedUtils.Instance(HurdlePrefabs.transform.GetChild(tile[j]+(rand * 3)).gameObject) as GameObject;
						
						_theHurdles.Add(new HorseRaceHurdle(rand, tile[j], width, xPos, mc));
						xPos += width;
					}
					else
					{
						xPos += tile[j];//add y as x pixels
					}
				}
			}
			// Hurdles are laid out in rising x order. This order lets updateTrack stop at the
			// first hurdle still out of range.
			_trackLength = xPos + 1000;//finish length
		}
		
		//position layers to beginning of track
		Vector3 v = _layerLaneTextures.transform.localPosition;
		v.x = 13.46f;
		_layerLaneTextures.transform.localPosition = v;
		v = _layerHurdles.transform.localPosition;
		v.x = 0;
		_layerHurdles.transform.localPosition = v;
		v = _layerPlayer.transform.localPosition;
		v.x = 0;
		_layerPlayer.transform.localPosition = v;
		
		
		//horse icons always start behind starting line
		for(int i = 0; i < MAX_PLAYERS; i++)
		{
			GameObject progressMc = progressBar.transform.GetChild(i).GetChild(2).gameObject;
			Vector3 position = progressMc.transform.localPosition;
			position.x = -(914f / 2);
			progressMc.transform.localPosition = position;
		}
		
		// updateTrack(0) moves nothing. It attaches the hurdles already in range and refreshes the
		// tiles.
		if(resetTrack)
		{
			_trackTiles.reset();
			updateTrack(0);
		}
	}
	
	public void messageServer(string[] msg)
	{
		MinigameXtHandler.SendMessage(miniGameID, msg);
	}
	
	/// <summary>
	/// Subtracts the offset, in track units, from all three layers on every call. Hurdles then
	/// become visible in order.
	/// </summary>
	public void updateTrack(float moveOffset)
	{
		if(_raceRandomizer != null)
		{
			moveOffset *= SCALE_FACTOR;
			//move em
			GameObject obstacle;

			//position layers to world coordinate
			Vector3 v = _layerLaneTextures.transform.localPosition;
			v.x -= moveOffset;
			_layerLaneTextures.transform.localPosition = v;
			v = _layerHurdles.transform.localPosition;
			v.x -= moveOffset;
			_layerHurdles.transform.localPosition = v;
			v = _layerPlayer.transform.localPosition;
			v.x -= moveOffset;
			_layerPlayer.transform.localPosition = v;
			
			//add emerging hurdles
			while(_nextHurdleIndex < _theHurdles.Count)
			{
				// A hurdle is attached once it is within 1000 units of the left edge. For example,
				// with the layer at -5 (which is -200 units), a hurdle at 1150 gives 950. It is
				// attached at local x 28.75.
				if(_theHurdles[_nextHurdleIndex]._x + _layerHurdles.transform.localPosition.x / SCALE_FACTOR < 1000)
				{
					obstacle = _theHurdles[_nextHurdleIndex]._mc;
					CoreSharedUtils.SetActive(obstacle, true);
					obstacle.transform.parent = _layerHurdles.transform;
					v = obstacle.transform.localPosition;
					v.x = _theHurdles[_nextHurdleIndex]._x * SCALE_FACTOR;
					obstacle.transform.localPosition = v;
					_nextHurdleIndex++;
				}
				else
				{
					break;
				}
			}
		}
		
		//always update tiles
		_trackTiles.heartbeat(_layerLaneTextures);
	}
}

}
/// <summary>
/// Holds one placed hurdle. resetGame passes the prefab variant as _type and the tile's hurdle type
/// as _class. Width and x are in track units, and _mc is the clone that is attached when in range.
/// </summary>
public class HorseRaceHurdle
{
	public int _type;
	public int _class;
	public float _width;
	public float _x;
	public GameObject _mc;
	
	public HorseRaceHurdle(int inType, int inClass, float inWidth, float inX, GameObject mc)
	{
		_type = inType;
		_class = inClass;
		_width = inWidth;
		_x = inX;
		_mc = mc;
	}
}

namespace MiniGames.HorseRace {

/// <summary>
/// Turns a tap start, a left click, Space, Up or Return into a jump for the local player.
/// </summary>
public class HorseRaceInputHandler : MonoBehaviour {

	HorseRaceGameManager _game;
	void Start () {
		_game = HorseRaceGameManager.instance;
	}
	
	// Update is called once per frame
	void Update () {
		bool touch = (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
			|| 	Input.GetMouseButtonDown(0)
			|| 	Input.GetKeyDown(KeyCode.Space)
			|| 	Input.GetKeyDown(KeyCode.UpArrow)
			|| 	Input.GetKeyDown(KeyCode.Return);
		if(touch){
			// On mobile, a tap counts only if it landed on no UI object. Elsewhere, every press
			// counts.
			if(UICamera.hoveredObject == UICamera.fallThrough || !CorePlatformUtils.IsMobile)
			{
				HandleHorseRaceTouch();
			}
		}
	}
	
	/// <summary>
	/// Before the race, a successful jump is also sent to the server. During the race, jumps stay
	/// local here. In other states, presses are ignored.
	/// </summary>
	private void HandleHorseRaceTouch()
	{
	//STATE LOGIC
		if(_game._myPlayer != null)
		{
			switch(_game._gameState)
			{
			case HorseRaceGameManager.GameState.WAITING_FOR_START:
			case HorseRaceGameManager.GameState.RACE_INTRO:
			case HorseRaceGameManager.GameState.WAITING_FOR_INTRO_COMPLETE:
				if(_game._myPlayer.jump())
				{
					MinigameXtHandler.SendMessage(_game.miniGameID, new string[] {"jump"});
				}
				break;
			case HorseRaceGameManager.GameState.RACING:
				_game._myPlayer.jump();
				break;
			}
		}
	}
}
}
