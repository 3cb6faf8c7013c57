/*
 * Runs a two-player balloon-popping match in which the server decides scores and the winner.
 * StartGame calls Init(false), and that starts the PlayGame coroutine, which sends "init" and
 * counts the round clock down each frame while a round is active. HandleMessage answers the
 * server: "init" sets up players, HUD colours and avatars; "start" seeds the balloons and runs
 * BeginGame; "score" updates scores and records balloon IDs; "gameover" calls HandleEndGame.
 * _gameState moves from WaitForStart to RoundActive, then RoundEnding, then GameEnded, and it
 * gates pops, the clock and the end-of-game handling.
 */
namespace MiniGames.PopN {
	
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class PopNGameManager : PVPGameBase<PopNGameManager, PopNData>
	{
		/// <summary>
		/// Holds one player's data; slot 0 and slot 1 follow the order in which the server's init
		/// message lists the players.
		/// </summary>
		private struct PopNPlayerData
		{
			public int playerId;
			public string playerName;
			public string displayName;
			public GameObject playerAvatar;
			public int playerAvatarInvId;
			public int score;
		}

		/// <summary>
		/// Allocated only by Init(false), so a rematch keeps the same array and only its scores are
		/// reset.
		/// </summary>
		private PopNPlayerData[] _playerData;
		/// <summary>
		/// This is 0 when the first player in the init message is the local user, otherwise 1. It
		/// picks the local slot in _playerData and also picks the local balloon colour.
		/// </summary>
		private int _myPlayerIndex;
		private int _otherPlayerIndex;

		// little state machine
		private enum GameState
		{
			GameState_WaitForStart,
			GameState_RoundActive,
			GameState_RoundEnding,
			GameState_GameEnded
		}

		private GameState _gameState;
		/// <summary>
		/// The PlayGame loop runs until this is true; ExitGame sets it.
		/// </summary>
		public bool _gameFinished;
	
		public Camera gameCamera;
		public PopNUIManager uiManager;
		public BalloonManager balloons;
		public Collider boundary;
	
		public Player player1;
		public Player player2;

		/// <summary>
		/// The round length in seconds; BeginGame copies it into _roundTimer.
		/// </summary>
		public int gameRoundTime;
		/// <summary>
		/// Counts down only inside PlayGame, and only while the state is RoundActive.
		/// </summary>
		private float _roundTimer;

		/// <summary>
		/// The number of seconds before the How To Play popup closes by itself, counted down in
		/// MUpdate.
		/// </summary>
		public float autoStartTime = 10.0f;

		private EWinCondition _myWinCondition;
	
		[System.Serializable]
		public class Player
		{
			public Transform position;
			public GameObject winnerFX;

			[System.NonSerialized]
			public int playerIndex;
			[System.NonSerialized]
			public int playerInfoIndex;
			[System.NonSerialized]
			public int playerId;
		}
		
		private MiniGameAvatarInfo[] _storedPlayerInfo;
		private int _storedRandomSeed = 0;
	
		private Player _me;
		private Player _opponent;

		public bool IsRoundActive()
		{
			return _gameState == GameState.GameState_RoundActive;
		}

		/// <summary>
		/// Slot 0 gets Yellow and slot 1 gets Purple. This matches the HUD graphics that the init
		/// handler turns on: yellow for slot 0, pink for slot 1.
		/// </summary>
		public BalloonType GetMyBalloonType()
		{
			if ( _myPlayerIndex == 0 )
			{
				return BalloonType.Yellow;
			}

			return BalloonType.Purple;
		}

		/// <summary>
		/// Reports a pop to the server as a "score" message made of a code, a value from
		/// balloonInfo and the balloon ID. The codes are "1" for your own colour, "2" for the
		/// opponent's colour, "-1" for Negative and "3" for Positive. Only pops whose PoppedType is
		/// Player send anything, yet the method still returns true for other pops during an active
		/// round. Outside an active round it returns false. Example: in slot 1, popping a Purple
		/// balloon sends {"score","1",scoreValue,id}.
		/// </summary>
		public bool OnBalloonPopped( BalloonType inType, PoppedType poppedType, int inBalloonID )
		{
			if ( _gameState == GameState.GameState_RoundActive ) {
				BalloonType myBalloonType;
				BalloonType otherBalloonType;
			
				if ( _myPlayerIndex == 0 )
				{
					myBalloonType = BalloonType.Yellow;
					otherBalloonType = BalloonType.Purple;
				}
				else
				{
					myBalloonType = BalloonType.Purple;
					otherBalloonType = BalloonType.Yellow;
				}
			
				if ( inType == myBalloonType )
				{
					if ( poppedType == PoppedType.Player )
					{
						MinigameXtHandler.SendMessage(miniGameID, new string[] { "score", "1", balloons.balloonInfo.scoreValue.ToString(), inBalloonID.ToString() } );
					}
				}
				else if ( inType == otherBalloonType )
				{
					if ( poppedType == PoppedType.Player )
					{
						MinigameXtHandler.SendMessage(miniGameID, new string[] { "score", "2", balloons.balloonInfo.scoreValue.ToString(), inBalloonID.ToString() } );
					}
				}
				else if ( inType == BalloonType.Negative )
				{
					if ( poppedType == PoppedType.Player )
					{
						MinigameXtHandler.SendMessage(miniGameID, new string[] { "score", "-1", balloons.balloonInfo.scoreValueBad.ToString(), inBalloonID.ToString() } );
					}
				}
				else if ( inType == BalloonType.Positive)
				{
					if ( poppedType == PoppedType.Player )
					{
						MinigameXtHandler.SendMessage(miniGameID, new string[] { "score", "3", balloons.balloonInfo.scoreValueBonus.ToString(), inBalloonID.ToString() } );
					}
				}		
			
				return true;
			}

			return false;
		}

		/// <summary>
		/// The match starts waiting; the state only becomes RoundActive after the server's "start"
		/// message runs BeginGame.
		/// </summary>
		public override void MStart ()
		{
			base.MStart ();
		
			_gameState = GameState.GameState_WaitForStart;
		}
	
		protected override void StartGame()
		{
			base.StartGame();
			Init(false);
		}
		
		
		/// <summary>
		/// A positive value means the auto-close countdown is running. PlayGame arms it, and
		/// OnHowToPlayClosed sets it to -1 so it stops.
		/// </summary>
		private float _autoCloseHowToPlayTimer = 0.0f;
		private bool opponentLeft = false;
		
		
		public override void MUpdate ()
		{
			base.MUpdate ();

			// When the countdown crosses zero, the popup is closed as if its button had been
			// pressed, which sends "ready" through OnHowToPlayClosed. The timer then sits at or
			// below zero, so this fires only once.
			if(_autoCloseHowToPlayTimer > 0.0f)
			{
				_autoCloseHowToPlayTimer -= Time.deltaTime;
				if(_autoCloseHowToPlayTimer <= 0.0f && uiManager != null)
				{
					uiManager.BtnClicked_CloseHowToPlay();
				}
			}
		}
	
		public override void MOnDestroy ()
		{
			base.MOnDestroy();

		}
	
		/// <summary>
		/// Holds balloon IDs the server reported in "score" messages; NetworkPopped removes each
		/// one when it is asked about it. Dictionary.Add throws if the same ID arrives again before
		/// it is removed.
		/// </summary>
		private Dictionary<int, int> _networkPoppedIDs;
	
		/// <summary>
		/// Resets timers, popped IDs, both scores and the HUD. A first game also allocates player
		/// data and starts PlayGame. A rematch instead hides the winner effects and resets both
		/// avatars, and leaves the PlayGame loop, which keeps running until _gameFinished is set.
		/// </summary>
		private void Init(bool inRematch)
		{
			ExitGameIfFocusChange = true;
			_gameTime = 0.0f;
			_roundTimer = 0.0f;
			
			this._networkPoppedIDs = new Dictionary<int, int>();
		
			if ( inRematch == false )
			{	
				_playerData = new PopNPlayerData[2];
			}
			else
			{
				// reset avi anim
				player1.winnerFX.SetActive(false);
				player2.winnerFX.SetActive(false);
				
				SetAvatarAnimation(0, ActorMesh.AnimationMovementTriggerName, false);
				SetAvatarAnimation(1, ActorMesh.AnimationMovementTriggerName, false);
				
			}
			
			for(int i = 0; i < 2; i++)
			{
				_playerData[i].score = 0;	
			}
			
			// clear the score
			uiManager.SetScoreP1(0);
			uiManager.SetScoreP2(0);
			
			uiManager.ShowCloseButton();

			PopNAudio.PlayMainMusic();
	
			if(inRematch == false)
			{
				StartCoroutine(PlayGame());
			}

		}
	
		/// <summary>
		/// Sends "init" and waits for the server's reply in HandleMessage. It then ticks the round
		/// clock every frame.
		/// </summary>
		IEnumerator PlayGame()
		{
			_gameFinished = false;

			// send init HERE!
			// send to server, when you get the response, we can continue
		
			MinigameXtHandler.SendMessage( miniGameID, new string[] { "init" }); 
			
			_autoCloseHowToPlayTimer = autoStartTime;
			_gameTime = 0.0f;

			while ( _gameFinished == false )
			{
				if ( _gameState == GameState.GameState_RoundActive && _roundTimer >= 0.0f )
				{
					_roundTimer -= Time.deltaTime;
					
					uiManager.UpdateClock(_roundTimer);

					// When the clock runs out, the round moves to RoundEnding, spawning stops and
					// "gameover" goes to the server; the server's "gameover" reply then calls
					// HandleEndGame. Example: with gameRoundTime 60, this runs about 60 seconds
					// after BeginGame.
					if ( _roundTimer < 0.0f )
					{
						//end round
						// stop spawning and destroy remaining objects
						_gameState = GameState.GameState_RoundEnding;
						balloons.StopBalloons();

						MinigameXtHandler.SendMessage (miniGameID, new string[] { "gameover" });

						// If the opponent has already quit, the local player is declared the
						// winner directly instead.
						if (OpponentQuit == true)
						{
							// player did not close results
							// game ended due to time
							// opponent had quit, game did not realise
							
							HandleEndGame( _myPlayerIndex, 1.25f);
						}
					}
			
				}
			
				yield return null;
			}
		}
	
		public override void ExitGame()
		{
			// The flag is set before the base exit so the PlayGame loop stops on its next frame.
			_gameFinished = true;
			base.ExitGame();
		}

		protected override void HandleMessage(string inCmd, string[] inParams)
		{
			base.HandleMessage(inCmd,inParams);
		
			// Fields before index 3 are not read here; every command reads its own fields in order
			// from index 3.
			int paramIndex = 3;
		
			switch (inCmd)
			{
				case "init":
				{
					// The init layout is id, name and avatar inventory id for the first player,
					// then the same three for the second.
					_playerData[0].playerId = int.Parse(inParams[paramIndex++]);
					_playerData[0].playerName = inParams[paramIndex++];
					_playerData[0].playerAvatarInvId = int.Parse(inParams[paramIndex++]);
					
					_playerData[1].playerId = int.Parse(inParams[paramIndex++]);
					_playerData[1].playerName = inParams[paramIndex++];
					_playerData[1].playerAvatarInvId = int.Parse(inParams[paramIndex++]);
					

					// The local slot is found by comparing the first player's id with the local
					// user's id.
					_myPlayerIndex = _playerData[0].playerId == UserInfo.Me.User.sfsUserId ? 0 : 1;
					_otherPlayerIndex = _myPlayerIndex == 0 ? 1 : 0;
				
					// player1Hud always shows the local user, so its colour graphic follows the
					// local slot.
					if (_myPlayerIndex == 0)
					{
						uiManager.player1Hud.yellowGraphic.SetActive(true);
						uiManager.player2Hud.pinkGraphic.SetActive(true);
						uiManager.yellowInstructionsGraphic.SetActive(true);
						uiManager.pinkInstructionsGraphic.SetActive(false);
					}
					else
					{
						uiManager.player1Hud.pinkGraphic.SetActive(true);
						uiManager.player2Hud.yellowGraphic.SetActive(true);
						uiManager.pinkInstructionsGraphic.SetActive(true);
						uiManager.yellowInstructionsGraphic.SetActive(false);
					}
				
					// show how to play before countdown too
					if (uiManager) uiManager.ShowHowToPlay();
				
				
					_playerData[_myPlayerIndex].displayName = UserInfo.Me.User.GetUserName(true);
					
					UserInfo otherUser = UserInfo.GetByUserName(_playerData[_otherPlayerIndex].playerName);
					// If the opponent's name is not found, an empty display name is shown.
					_playerData[_otherPlayerIndex].displayName = otherUser != null ? otherUser.GetUserName(true) : string.Empty;
					
					uiManager.SetPlayer1Name(_playerData[_myPlayerIndex].displayName);
					uiManager.SetPlayer2Name(_playerData[_otherPlayerIndex].displayName);
				
					// setup avatars
					MiniGameAvatarInfo[] infos = new MiniGameAvatarInfo[2];

					// infos[0] is the local user at player1.position, so avatar 0 in
					// SetAvatarAnimation always means the local player.
					infos[0].userName = _playerData[_myPlayerIndex].playerName;
					infos[0].avatarInvId = _playerData[_myPlayerIndex].playerAvatarInvId;
					infos[0].avatarTransform = player1.position;
					infos[0].parentToTransform = true;
					infos[0].avatarActorDefID = "22115";
					

					infos[1].userName = _playerData[_otherPlayerIndex].playerName;
					infos[1].avatarInvId = _playerData[_otherPlayerIndex].playerAvatarInvId;
					infos[1].avatarTransform = player2.position;
					infos[1].avatarActorDefID = "22115";
					infos[1].parentToTransform = true;

					// create avatars
					SetUpAvatars(infos);
					break;
				}
				case "start":
				{
					// The balloon seed comes from this server message.
					balloons.SetSeed(int.Parse(inParams[paramIndex++]));

					StartCoroutine(BeginGame());
					break;
				}
			
				// Layout: [3] is an id compared with the local user id, [4] is that user's score,
				// and then, unless the last field is "null", [5] is skipped, [6] is the other
				// score and [7] is a balloon ID. Example: if [3] is the local id, P1 shows [4] and
				// P2 shows [6]; otherwise the two are swapped.
				case "score":
				{	
					int ownedBalloonId;
					int userScore = int.Parse(inParams[paramIndex++]);
					int otherScore = int.Parse(inParams[paramIndex++]);
					if(inParams[inParams.Length - 1] != "null")
					{
						paramIndex++;
					
						// if not null, update full scores.
						int oScore = int.Parse(inParams[paramIndex++]);
						ownedBalloonId = int.Parse(inParams[paramIndex++]);
					
						if (userScore == UserInfo.Me.User.sfsUserId)
						{
							_playerData[_myPlayerIndex].score = otherScore;
							_playerData[_otherPlayerIndex].score = oScore;
					
							uiManager.SetScoreP1(otherScore);
							uiManager.SetScoreP2(oScore);
						}
						else
						{
							_playerData[_myPlayerIndex].score = oScore;
							_playerData[_otherPlayerIndex].score = otherScore;
					
							uiManager.SetScoreP2(otherScore);
							uiManager.SetScoreP1(oScore);
						}
					}
					else
					{
						
						// single value only, only update your own scores.
						ownedBalloonId = int.Parse(inParams[paramIndex++]);
						
						_playerData[_myPlayerIndex].score = otherScore;	// if you are scoring, other score is your score
					
						uiManager.SetScoreP1(otherScore);

					}

					// A negative balloon ID means no balloon is recorded.
					if(ownedBalloonId >= 0)
					{
						_networkPoppedIDs.Add(ownedBalloonId, 1);
					}
					break;
				}

				case "gameover":
				{
					// The winner is given as a slot index in the server's player order; 2 means a
					// draw.
					HandleEndGame(int.Parse(inParams[paramIndex++]), 1.25f);
					break;
				}
			}
		}
		
		IEnumerator LeaveGame()
		{
			yield return new WaitForSeconds(0.5f);
					
			ExitGame();
		}

		/// <summary>
		/// While the round is ending, the staying player wins at once. Before the start, all
		/// coroutines, PlayGame among them, are stopped and the game exits after half a second. In
		/// the other states nothing more happens here.
		/// </summary>
		protected override void HandleLeaveMessage( string[] inParams )
		{
			base.HandleLeaveMessage(inParams);
		
		
			// other player left
			if (_gameState == GameState.GameState_RoundEnding)
			{
				HandleEndGame(_myPlayerIndex, 1.25f);
			}
			else if(_gameState == GameState.GameState_WaitForStart)
			{
				StopAllCoroutines();
				StartCoroutine(LeaveGame());
			}
		}
		
		/// <summary>
		/// The state check makes this run once per game, so a later server "gameover" after a local
		/// decision does nothing. Gems: a draw gives minScore; a win gives fastScore when _gameTime
		/// is over 15, otherwise minScore; a loss gives slowScore. Example: a win with _gameTime 20
		/// gives fastScore.
		/// </summary>
		public void HandleEndGame( int inPlayerThatWon, float inSecondsToDelay )
		{
			// stop timer updating
		
			if ( _gameState != GameState.GameState_GameEnded )
			{
				PopNAudio.PlayGameOverMusic();
				balloons.StopBalloons();
				uiManager.HideCloseButton();
			
				_gameState = GameState.GameState_GameEnded;
			
				int fastScore = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34153", true).Int;
				int slowScore = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34157", true).Int;
				int minScore = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34152", true).Int;
			
				int gemsWon = slowScore;
				_myWinCondition = EWinCondition.FAILURE;

				if ( inPlayerThatWon == 2 ) // draw
				{
					// draw
					// show results screen
					player1.winnerFX.SetActive(true);
					player2.winnerFX.SetActive(true);
				
					SetAvatarAnimation(0, "PVP_Celebrate", false);
					SetAvatarAnimation(1, "PVP_Celebrate", false);

					gemsWon = minScore;
					_myWinCondition = EWinCondition.TIE;
					// A draw always uses a 0.5 second delay instead of inSecondsToDelay.
					StartCoroutine(HandleEndGamePopup( 0.5f, gemsWon ));
				}
				else
				{
					// player1 is the local side, so its effect marks a local win.
					if ( inPlayerThatWon == _myPlayerIndex )
					{
						player1.winnerFX.SetActive(true);
					}
					else
					{
						player2.winnerFX.SetActive(true);
					}
				
					// The winner's avatar celebrates and the other avatar plays the fail
					// animation.
					SetAvatarAnimation( inPlayerThatWon == _myPlayerIndex ? 0 : 1, "PVP_Celebrate", false);
					SetAvatarAnimation( inPlayerThatWon != _myPlayerIndex ? 0 : 1, "PVP_Fail", false);
				
					if ( inPlayerThatWon == _myPlayerIndex )
					{
						gemsWon =_gameTime > 15.0f ? fastScore : minScore;
						_myWinCondition = EWinCondition.SUCCESS;
					}
				
					StartCoroutine(HandleEndGamePopup( inSecondsToDelay, gemsWon ));
				
				}
			
				// GiveGems is skipped when the amount is zero.
				if (gemsWon != 0)	
				{
					GiveGems( gemsWon );
				}
			
			}
		}
	
		/// <summary>
		/// A tie counts as a winner for the text shown, because only FAILURE counts as a loss. The
		/// text appears at once; GameOver and the results come after the delay. Without a uiManager
		/// the game exits instead.
		/// </summary>
		public IEnumerator HandleEndGamePopup( float inSecondsToDelay, int inGemsWon )
		{
			bool winner = _myWinCondition != EWinCondition.FAILURE;
		
			if ( uiManager) uiManager.HandleEndGame( winner );
		
			yield return new WaitForSeconds(inSecondsToDelay );

			GameOver(_myWinCondition);
		

			if (uiManager) uiManager.ShowResults( inGemsWon, _playerData[_myPlayerIndex].score );
	
			if(!uiManager)
			{
				ExitGame();
			}
			
		}

		private IEnumerator BeginGame()
		{
			// NOT_AVAILABLE stays the outcome until HandleEndGame sets the real one.
			_myWinCondition = EWinCondition.NOT_AVAILABLE;
				
			if (uiManager)
			{
				uiManager.HideWaitingForPlayer();
				uiManager.ShowReadyText();
			}
			yield return new WaitForSeconds(1.5f);
			
			
			// The timer is filled before the state changes, so PlayGame's check sees a positive
			// clock on the first active frame.
			_roundTimer = gameRoundTime;
			_gameState = GameState.GameState_RoundActive;

			balloons.StartBalloons();

		}

		/// <summary>
		/// Called by the close button and by the auto-close in MUpdate. Setting the timer to -1
		/// stops MUpdate from closing the popup a second time.
		/// </summary>
		public void OnHowToPlayClosed()
		{
			// signal to anyone that's waiting that the player is ready to go
			MinigameXtHandler.SendMessage(miniGameID, new string[] { "ready" } );

			// destroy auto timer
			_autoCloseHowToPlayTimer = -1.0f;
			
			// show waiting screen
			if(uiManager && !opponentLeft)
				uiManager.ShowWaitingForPlayer();
		}

		/// <summary>
		/// Returns true once for each recorded ID, removing it, so asking about the same ID again
		/// returns false.
		/// </summary>
		public bool NetworkPopped(int inBalloonID)
		{
			if (_networkPoppedIDs.ContainsKey(inBalloonID))
			{
				_networkPoppedIDs.Remove(inBalloonID);
				return true;
			}
		
			return false;
		}
		
		public void OnResultsClosed()
		{
						
			ShowRematchWindow();

		}
		
		public override void OnGamePaused()
		{
		}
		
		public override void OnGameUnPaused()
		{

		}


		/// <summary>
		/// Reuses Init with inRematch set to true.
		/// </summary>
		public override void DoRematch()
		{
			Init(true); 
		}
	}
	
}
