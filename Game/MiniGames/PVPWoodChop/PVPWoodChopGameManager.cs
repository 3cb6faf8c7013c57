/*
 * Runs one two-player wood-chop match and tells other components about it through Action events. A
 * start message supplies the two user names and a shared random seed; setup then shows
 * how-to-play, closing it sends "ready", and a "start" message plays the intro and countdown.
 * ReportStartCountdownComplete starts the match timer, while local chops send "chop" messages and
 * received ones raise the opponent's score. MUpdate decides the result when the timer runs out,
 * and HandleEndGame pays gems, shows results and plays a stinger. DoRematch clears scores and gem
 * totals and replays the start audio.
 */
using UnityEngine;
using System.Collections;
using System;

namespace MiniGames.PVPWoodChop
{
	public class PVPWoodChopGameManager : PVPGameBase<PVPWoodChopGameManager, PVPWoodChopData>
	{
		#region Delegates
		/// <summary>
		/// Each event is raised only if it has listeners. OnScoreUpdated and OnGemCollected always
		/// pass the player's value first, then the opponent's.
		/// </summary>
		public Action OnPlayersReady;
        public Action<int> OnRandomSeedProvided;
		public Action OnGameplayStarted;
		public Action<Direction> OnOpponentChop;
		public Action<int, int> OnScoreUpdated;
        public Action<int, int> OnGemCollected;
		public Action OnGameplayEnded;
		public Action OnResetGame;
		#endregion

		#region Classwide_Variables
		[SerializeField]
		private PVPWoodChopUIManager _uiManager;

		private MiniGameAvatarInfo[] _storedPlayerInfo;

		[SerializeField]
		private GameObjectPoolManager _pool;
		#endregion

		#region Member_Variables
		private int _playerScore;
        private int _playerGemPickups;

		private int _opponentScore;
        private int _opponentGemPickups;

		private bool _gameplayStarted;
		private float _gameplayTimer;
		#endregion

        #region Properties
        public GameObjectPoolManager Pool
        {
            get { return _pool; }
        }

        /// <summary>
        /// Setting either score raises OnScoreUpdated with both current totals; DoRematch writes
        /// the fields directly, so its reset does not raise it.
        /// </summary>
        public int PlayerScore
        {
            get { return _playerScore; }
            set
            {
                _playerScore = value;
				if (OnScoreUpdated != null)
					OnScoreUpdated(value, _opponentScore);
            }
        }

		public int OpponentScore
		{
			get { return _opponentScore; }
			set
			{
				_opponentScore = value;
				if (OnScoreUpdated != null)
					OnScoreUpdated(_playerScore, value);
			}
		}

		/// <summary>
		/// Remaining match time rounded up to whole seconds: 14.2 s reads 15, 0.3 s reads 1, and a
		/// small overshoot past zero such as -0.02 reads 0.
		/// </summary>
		public int GameplayTimer
		{
			get { return Mathf.CeilToInt(_gameplayTimer); }
		}
		#endregion

		#region MonoBehaviour_Methods
		public override void MAwake()
		{
			base.MAwake();
		}

		public override void MStart()
		{
			base.MStart();
		}

		public override void MUpdate()
		{
			base.MUpdate();

			// Counts down only while a match runs; the block below fires once because
			// _gameplayStarted is cleared when the timer reaches zero.
			if (_gameplayStarted && _gameplayTimer > 0.0f)
			{
				_gameplayTimer -= Time.deltaTime;

				if (_gameplayTimer <= 0.0f)
				{
					_gameplayStarted = false;
					_winCondition = EWinCondition.NOT_AVAILABLE;
					// OpponentQuit wins regardless of score; otherwise the scores decide, e.g. 12
					// to 9 is SUCCESS, 9 to 12 FAILURE and 10 to 10 TIE.
					if (OpponentQuit || _playerScore > _opponentScore)
						_winCondition = EWinCondition.SUCCESS;
					else if (_opponentScore > _playerScore)
						_winCondition = EWinCondition.FAILURE;
					else
						_winCondition = EWinCondition.TIE;

					// The end-game coroutine runs on GCR.instance rather than on this component.
					GCR.instance.StartCoroutine(HandleEndGame(_winCondition));
				}
			}
		}

		public override void MOnDestroy()
		{
			base.MOnDestroy();
		}
		#endregion

		#region Main_Methods
        protected override void StartGame()
        {
            base.StartGame();

            // Passes the local user name in both player slots and a seed string from 0 to 99,
            // since Random.Range with int bounds excludes 100.
            SpoofCustomMiniGameStartForFakeServer("ms", (2).ToString(), null, UserInfo.Me.UserName, UserInfo.Me.UserName, UnityEngine.Random.Range(0, 100).ToString());
        }
		#endregion

		#region Rematch_Methods
		public override void DoRematch()
		{
			base.DoRematch();

			// Clears the result, scores and gem totals without going through the properties, then
			// lets listeners reset through OnResetGame and OnPlayersReady and restarts the intro
			// and countdown audio.
			_winCondition = EWinCondition.NOT_AVAILABLE;

			_playerScore = 0;
			_opponentScore = 0;

            _playerGemPickups = 0;
            _opponentGemPickups = 0;

			if (OnResetGame != null)
				OnResetGame();

			if (OnPlayersReady != null)
				OnPlayersReady();

            PVPWoodChopAudio.PlayIntro();
            PVPWoodChopAudio.PlayCountdown();
		}
		#endregion

		#region Xt_Message_Methods
        protected override void HandleStartMessage(string[] inParams)
        {
            base.HandleStartMessage(inParams);

            int paramsPos = 3; // first 3 params are controller ones.
            // Reads the two user names and the shared seed in that order; int.Parse throws if the
            // seed is not an integer.
            string firstPlayerUsername = inParams[paramsPos++];
            string secondPlayerUsername = inParams[paramsPos++];
            int randomSeed = int.Parse(inParams[paramsPos++]);

			if (OnRandomSeedProvided != null)
				OnRandomSeedProvided(randomSeed);

            if (_uiManager)
            {
                // Shows whichever of the two names is not the local user's, resolved to a display
                // name through UserInfo.
                _uiManager.SetOpponentUsername(firstPlayerUsername == UserInfo.Me.UserName ? UserInfo.GetByUserName(secondPlayerUsername).GetUserName(true) : UserInfo.GetByUserName(firstPlayerUsername).GetUserName(true));
            }

            StartCoroutine(SetupGame());
        }

		protected override void HandleLeaveMessage(string[] inParams)
		{
			base.HandleLeaveMessage(inParams);

			// Only covers an opponent leaving before play starts; during play the timer end
			// settles the result through OpponentQuit.
			if (!_gameplayStarted && _winCondition == EWinCondition.NOT_AVAILABLE)
            	GCR.instance.StartCoroutine(HandleEndGame(EWinCondition.SUCCESS));
		}
		#endregion

		#region Setup_Game_Methods
		private IEnumerator SetupGame()
		{
			// Yields one frame, then stops without showing how-to-play if OpponentLeft is already
			// set.
			yield return null;

			//If our opponent dc'ed before we finished loading, abort
			if (OpponentLeft)
				yield break;

			if (_uiManager)
				_uiManager.ShowHowToPlay();

			yield return null;
		}

		public void ReportHowToPlayClosed()
		{
			//Tell our opponent we're ready
			MinigameXtHandler.SendMessage(miniGameID, "ready");

			if (_uiManager)
				_uiManager.ShowWaitingForPlayer();
		}

		public void ReportStartCountdownComplete()
		{
			// Starts the countdown that MUpdate runs, from data.matchDuration, whose field default
			// is 15 s.
			_gameplayStarted = true;
			_gameplayTimer = data.matchDuration;

			PVPWoodChopAudio.PlayWoodChopMusic();

			if (OnGameplayStarted != null)
				OnGameplayStarted();
		}

		public void ReportResultsClosed()
		{
			ShowRematchWindow();
		}
		#endregion

		#region Client_Messages
		public void ReportPlayerChop(Direction inChopSide)
		{
			// The direction goes out as its integer value, which ReceiveChopMessage reads at index
			// 3; incrementing through PlayerScore raises OnScoreUpdated.
			MinigameXtHandler.SendMessage(miniGameID, "chop", ((int)inChopSide).ToString());

			PlayerScore++;
		}

        public void ReportPlayerCollectedGem(int inValue)
        {
            // Gem totals build up over the match and both are passed to OnGemCollected; DoRematch
            // clears them.
            _playerGemPickups += inValue;

            if (OnGemCollected != null)
                OnGemCollected(_playerGemPickups, _opponentGemPickups);
        }

        public void ReportOpponentCollectedGem(int inValue)
        {
            _opponentGemPickups += inValue;

            if (OnGemCollected != null)
                OnGemCollected(_playerGemPickups, _opponentGemPickups);
        }
		#endregion
        
		#region Server_Messages
		[MinigameMessage("start")]
		public void ReceiveStartMessage(string[] data)
		{
			// Hides the waiting panel shown by ReportHowToPlayClosed, then starts the same intro
			// and countdown audio as DoRematch.
			_uiManager.HideWaitingForPlayer();
			PVPWoodChopAudio.PlayIntro();
			PVPWoodChopAudio.PlayCountdown();

			if (OnPlayersReady != null)
				OnPlayersReady();
		}

		[MinigameMessage("chop")]
		public void ReceiveChopMessage(string[] data)
		{
			int paramsPos = 3;
			// Index 3 is the first value after the controller params; the console test commands
			// put 0 and 1 there.
			Direction chopDirection = (Direction)int.Parse(data[paramsPos++]);

			if (OnOpponentChop != null)
				OnOpponentChop(chopDirection);

			// OnOpponentChop runs before the score changes, so its listeners still see the old
			// OpponentScore.
			OpponentScore++;
		}

		[MGConsoleCommand("oppChopLeft")]
		private void TestOpponentChopLeft()
		{
			ReceiveChopMessage(new string[] { "","","","0" });
		}

		[MGConsoleCommand("oppChopRight")]
		private void TestOpponentChopRight()
		{
			ReceiveChopMessage(new string[] { "","","","1" });
		}

		[MinigameMessage("mr")]
		public void ReceiveRematchMessage(string[] data)
		{
			int paramsPos = 3; // first 3 params are controller ones.
			// Only passes the seed on through OnRandomSeedProvided.
			int randomSeed = int.Parse(data[paramsPos++]);

			if (OnRandomSeedProvided != null)
				OnRandomSeedProvided(randomSeed);
		}

		[MGConsoleCommand("mr")]
		private void TestRematch() //OnlyForTesting
		{
			if (OnRandomSeedProvided != null)
				OnRandomSeedProvided(UnityEngine.Random.Range(0, 100));
			DoRematch();
		}
		#endregion

		#region UI_Methods
		private IEnumerator HandleEndGame(EWinCondition inWinCondition)
		{
			if (OnGameplayEnded != null)
				OnGameplayEnded();

			int gemWinAmount = data.gemPayoutWin;
			int gemLoseAmount = data.gemPayoutLose;
			int gemTieAmount = data.gemPayoutTie;
			// Stays 0 when the condition is NOT_AVAILABLE, since no case matches it.
			int gemAmount = 0;

			switch (inWinCondition)
			{
				case EWinCondition.SUCCESS:
					gemAmount = gemWinAmount;
					break;

				case EWinCondition.FAILURE:
					gemAmount = gemLoseAmount;
					break;
					
				case EWinCondition.TIE:
					gemAmount = gemTieAmount;
					break;
			}

			_uiManager.ShowResultText(inWinCondition);
			// The result text stays alone on screen for 1.5 s before GameOver and the payout.
			yield return new WaitForSeconds(1.5f);

			GameOver(inWinCondition);

            // Pays the base result amount plus the collected gem value; with default data a win
            // with 3 pickups gives 250 + 3 = 253.
            GiveGems(gemAmount + _playerGemPickups);
			_uiManager.ShowResultsPopup(gemAmount, _playerGemPickups);


			// Only FAILURE plays the fail stinger; TIE, SUCCESS and NOT_AVAILABLE all play the win
			// stinger.
			if (inWinCondition == EWinCondition.FAILURE)
			{
				PVPWoodChopAudio.PlayStingerFail();
			}
			else
			{
				PVPWoodChopAudio.PlayStingerWin();
			}
		}
		#endregion
	}
}
