/*
 * Runs the single-player true/false question minigame, driven by server messages. StartGame starts
 * the PlayGame coroutine, which shows the how-to-play screen. While a question is shown, it counts
 * the round timer down each frame, updates the UI once per whole second and sends "te" with the
 * player's true/false choice when time runs out. Closing the how-to-play screen sends "init". The
 * server's "start", "tq" and "ta" messages then move the state between ShowQuestion and
 * ShowAnswer, and "ta" awards streak gems. The loop ends once ExitGame sets _gameFinished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace MiniGames.BestGuess
{
	/// <summary>
	/// True False Game Manager.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="test")]
	public class BestGuessGameManager : WorldGameBase<BestGuessGameManager, BestGuessData>
	{
		/// <summary>
		/// The player parsed from the start message.
		/// </summary>
		private struct BestGuessPlayerData
		{
			public int playerId;
			public int sfsId;
			public int dbId;
			public string playerName;
			public Avatar_Network avatar;
		};
		
		private enum GameState
		{
			GameState_ShowHowToPlay = 0,
			GameState_WaitForStart,
			GameState_ShowQuestion,
			GameState_ShowAnswer
		};

		public TrueTrigger _triggerVolume;
		public GameObject _trueFX;
		public GameObject _falseFX;
		
		private BestGuessPlayerData _playerData;
		public BestGuess_UIManagerScript uiManager;
		/// <summary>
		/// Not set in this class; it is read when the timer runs out and sent as "1" or "0".
		/// </summary>
		public bool _playerAnsweredTrue;

		public CoreAudioSource TimerSound;
		public CoreAudioSource ConfettiStinger;
		// member.
		private bool _gameFinished;
		private int _playerStreakCount;
		
		private float _roundTimer;
		
		private string _question;
		private string _answer;
		/// <summary>
		/// Total gems over the game, shown in the exit confirmation and the answer UI.
		/// </summary>
		public int _earnedGems = 0;
		/// <summary>
		/// Gems since the last intra-round popup; reset to 0 when that popup shows.
		/// </summary>
		public int _gemsEarnedThisRound = 0;

		private GameState _gameState;

		public int maxPlayers = 20;

		// Use this for initialization
		public override void MAwake ()
		{
			// initializing the stuff!
			base.MAwake();
		}
		
		public override void MStart ()
		{
			base.MStart();
			Init ();
		}
		
		public override void MUpdate ()
		{
			base.MUpdate();
		}

		/// <summary>
		/// Init the local class members and such.
		/// </summary>
		private void Init ()
		{
			// Resets state for a new run; the state stays at ShowHowToPlay until howToPlayClosed.
			_triggerVolume.toggleObjects(false);
			_gameState = GameState.GameState_ShowHowToPlay;
			_gameFinished = false;
			_gameTime = 0.0f;
			_earnedGems = 0;
			_gemsEarnedThisRound = 0;
		}
		
		protected override void StartGame ()
		{
			base.StartGame();
			StartCoroutine(PlayGame());
		}
		
		//---------------------------------------------------
		// where long running game logic is run.
		//---------------------------------------------------
		private IEnumerator PlayGame()
		{
			if( UI_HUD.instance != null ) {
				UI_HUD.instance.ToggleBoxColliders(true);
			}
			
			uiManager.ShowHowToPlay();
			
			while( !_gameFinished ) {
				if(_gameState == GameState.GameState_ShowQuestion) {
					if( _roundTimer > 0.0f )
					{
						// The integer parts before and after the tick detect a whole-second
						// boundary. The label shows the seconds rounded up: 7.02 ticking to 6.98
						// shows 7. The last flag is true only on the tick that crosses from 5 or
						// more to below 5.
						int _oldRounder = (int)_roundTimer;
						
						_roundTimer -= Time.deltaTime;
						
						int _newRounder = (int)_roundTimer;
						// On reaching zero the timer clamps to 0 and sends "te" once. Afterwards
						// _roundTimer > 0 is false, so nothing repeats until the next "tq" sets a
						// new time.
						if( _roundTimer <= 0.0f ) {
							_roundTimer = 0.0f;
							uiManager.updateRoundTimer( 0, false );
							MinigameXtHandler.SendMessage(miniGameID, new string[]{"te", (_playerAnsweredTrue ? "1" : "0")});
						}
						else if( _oldRounder != _newRounder ) {
							uiManager.updateRoundTimer( _newRounder + 1, ( _oldRounder >= 5 && _newRounder < 5 ) );
						}
					}
				}
				// Yields one frame per pass, so the countdown follows Time.deltaTime.
				yield return null;
			}
		}
		
		public void howToPlayClosed()
		{
			_gameState = GameState.GameState_WaitForStart;
			MinigameXtHandler.SendMessage(miniGameID, new string[]{"init"});
		}
		
		public void handleQuitGamePressed()
		{
			uiManager.showExitConfirm(_earnedGems);
		}

		// member override function 
		public override void ExitGame()
		{
			_gameFinished = true;
			base.ExitGame();
		}

		public override void MOnDestroy()
		{
			base.MOnDestroy();
		}
			
		//---------------------------------------------------
		// message parsers
		//---------------------------------------------------
		protected override void HandleStartMessage( string[] inParams )
		{
			// Player fields start at index 2: player id, sfs id, db id and name; int.Parse throws
			// on a bad number. The avatar is set up only when the sfs id is the local user's.
			base.HandleStartMessage(inParams);
			
			// parsing out who is in the game.
			int paramIndex = 2;

			_playerData = new BestGuessPlayerData();
			int playerId = int.Parse(inParams[ paramIndex++ ]);
			int sfsId = int.Parse(inParams[ paramIndex++ ]);
			int dbId = int.Parse(inParams[ paramIndex++ ]);
			string playerName = inParams[ paramIndex++ ];

			_playerData.playerId = playerId;
			_playerData.sfsId = sfsId;
			_playerData.dbId = dbId;
			_playerData.playerName = playerName;

			if(sfsId == UserInfo.Me.User.sfsUserId) {
				StartCoroutine(InitializePlayerAvatar());
			}
		}


		
		protected override void HandleMessage( string inCmd, string[] inParams )
		{
			base.HandleMessage(inCmd, inParams);

			// Command parameters are read from index 3 onward; "ta" skips one more entry before
			// the streak.
			int paramIndex = 3;
			
			switch(inCmd)
			{
			case "start":
				_gameState = GameState.GameState_ShowQuestion;
				uiManager.showStarting();
				break;
			case "ta": // Tell Answer. Shows True/False/Streak
				// Acts only while a question is shown, so a duplicate "ta" is ignored.
				if(_gameState == GameState.GameState_ShowQuestion) { // in case of double answers
					CoreSceneMusic.Stop ();
					if( TimerSound != null ) {
						TimerSound.Stop();
					}
					
					_gameState = GameState.GameState_ShowAnswer;
					_roundTimer = 0f;
					uiManager.updateRoundTimer( 0, false );
					
					// After the skipped entry come the streak count, the correct flag ("1" for
					// correct), gems per answer and questions correct.
					paramIndex++;
					_playerStreakCount = int.Parse(inParams[paramIndex++]);
					bool playerGotTheAnswerCorrect = inParams[paramIndex++].Equals("1");
					int gemsPerAnswer = int.Parse(inParams[paramIndex++]);
					int questionsCorrect = int.Parse(inParams[paramIndex++]);
					
					// Calculate gem streak bonus for correct answer. We'll give it to the server as well.
					int gemsEarnedForAnswer = 0;
					if(playerGotTheAnswerCorrect) {

						AvatarActionDef act = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(
							"1858", true );
						if(act != null) {
							Avatar_Local.instance.Action( act );
						}
						
						// Gems grow with the streak: a streak of 3 with baseGemsPerAnswer 2 gives
						// 6 gems.
						gemsEarnedForAnswer = _playerStreakCount * data.baseGemsPerAnswer;
						GiveGems (gemsEarnedForAnswer);

						_earnedGems = _earnedGems + gemsEarnedForAnswer;
						_gemsEarnedThisRound = _gemsEarnedThisRound + gemsEarnedForAnswer;
						SendAchievementUpdate(1, true);
						
						if( ConfettiStinger != null ) {
							ConfettiStinger.Play();
						}
					}
					
					// Which effect shows depends on whether the answer text is empty.
					if(playerGotTheAnswerCorrect) {
						if(_answer.Equals(string.Empty)) {
							_trueFX.SetActive(true);	
						} else {
							_falseFX.SetActive(true);	
						}	
					}
					uiManager.setAnswer(_answer, playerGotTheAnswerCorrect, data.baseGemsPerAnswer, _earnedGems, _playerStreakCount);
						
					// When the server's gems-per-answer value is 10 or more, the intra-round popup
					// shows and the round's gem tally restarts.
					if( gemsPerAnswer >= 10 ) {
						uiManager.showIntraRound( questionsCorrect, _gemsEarnedThisRound );
						_gemsEarnedThisRound = 0;
					}
				}
				break;
			case "tq":  // Tell next question
				// Accepted only in the question or answer state, so it does nothing before
				// "start".
				if(_gameState == GameState.GameState_ShowQuestion || _gameState == GameState.GameState_ShowAnswer ) {
					uiManager.btnClicked_closeIntraRoundPopup();
					CoreSceneMusic.Restart ();
					if( TimerSound != null ) {
						TimerSound.Play();
					}
					AvatarActionDef actByID = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(
						"1855", true );
					if(actByID != null) {
						Avatar_Local.instance.Action( actByID );
					}
					
					_trueFX.SetActive(false);
					_falseFX.SetActive(false);
					
					_gameState = GameState.GameState_ShowQuestion;
					// Parameters are the round time in seconds, the question key and the answer
					// key. An empty answer key stays empty and is not looked up.
					_roundTimer = float.Parse(inParams[paramIndex++]);
					
					string question = inParams[paramIndex++];
					string answer = inParams[paramIndex++];
					
					_question = LocalizationChartData.GetString (question);
					
					if(answer.Equals(string.Empty)) {
						_answer = string.Empty;
					} else {
						_answer = LocalizationChartData.GetString(answer);
					}
					
					uiManager.setQuestion(_question);
				}
				break;
			default:
				break;
			}
		}
	}
}
