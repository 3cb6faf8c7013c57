/*
 * Runs a two-player cube-matching round. It keeps each player's match count, sends the local
 * player's picks to the opponent with MinigameXtHandler, and applies the opponent's picks and
 * matches as HandleMessage receives them. StartGame calls Init(false), which starts the PlayGame
 * coroutine. That loop closes the how-to-play popup after 5 seconds, and once a "round" message
 * sets a 4-second countdown, it enables input when the countdown runs out. Matches from both
 * players add to _totalMatches, and checkGameOver ends the round at 32 by calling HandleEndGame,
 * which chooses animations, gems and the delayed results popup. DoRematch calls Init(true), which
 * resets the scores without starting a new PlayGame coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.MatchingCube
{
	public class MatchingCubeGameManager : PVPGameBase<MatchingCubeGameManager, MatchingCubeData>
	{

		public Camera gameCamera;

		public MatchingCubeUIManager uiManager;
		public MatchingCubeInputHandler input;
		public CubeHolder cubeHolder;

		public GameObject _avatarPos1;
		public GameObject _avatarPos2;
		public GameObject _endGameEffect;

		/// <summary>
		/// Set true only by ExitGame. It ends the PlayGame loop and makes later ExitGame calls do
		/// nothing.
		/// </summary>
		public bool   	  	_gameFinished = false;

		/// <summary>
		/// The cube the local player has highlighted, or null. handleCubeSelect compares each
		/// tapped cube with it to decide between unselecting, matching and switching.
		/// </summary>
		private MatchingCubeCube 			_currentSelection;

		private enum GameState 
		{
			GameState_WaitForStart,
			GameState_Started,
			GameState_RoundEnding,
			GameState_RoundEnded,
		}
		
		/// <summary>
		/// HandleEndGame sets RoundEnding so the end-of-round work runs once per round, and
		/// Init(true) sets it back to Started for a rematch.
		/// </summary>
		private GameState 	_gameState;

		// Player Data Struct
		private struct MatchingCubePlayerData
		{
			public int playerId;
			public string playerName;
			public string displayName;
			public int playerAvatarId;
			/// <summary>
			/// This player's matches in the current round. Init(true) zeroes it, and checkGameOver
			/// compares the two players' values to pick the winner.
			/// </summary>
			public int matches;
		}

		// Player Data Info
		private MatchingCubePlayerData[] _playerData;
		
		// Index numbers for players
		private int _myPlayerIndex;
		/// <summary>
		/// Both indexes are filled by the "init" message: 0 if player 0's id equals the local
		/// user's id, otherwise 1, and _theirPlayerIndex is the other one.
		/// </summary>
		private int _theirPlayerIndex;

		// Track which cube is currently highlighted for the opponent
		private MatchingCubeCube           _otherPlayerCubeSelection;

		// Matches 
		private int _totalMatches;
		/// <summary>
		/// Seconds PlayGame has counted since Init reset it. It drives the 5-second instructions
		/// timeout and the winner's gem amount in HandleEndGame.
		/// </summary>
		private float _timeElapsed;
		/// <summary>
		/// Seconds left before input opens. The "round" message sets it to 4, and PlayGame counts
		/// it down to 0.
		/// </summary>
		private float _countdownToStart;

		#region MonoBehaviour
		public override void MStart() 
		{
			base.MStart();
		}

		public override void MOnDisable()
		{
		}
		#endregion

		protected override void StartGame()
		{
			base.StartGame();
			Init(false);
		}

		/// <summary>
		/// Both paths disable input first, so no cube can be tapped until a countdown or delay
		/// turns it back on. The first game allocates _playerData and starts PlayGame. A rematch
		/// keeps the names and ids from "init" and only zeroes the scores, animations and cube
		/// rotation.
		/// </summary>
		private void Init(bool inRematch) {
			ExitGameIfFocusChange = true;
			input.enabled = false;
			_currentSelection = null;
			_timeElapsed = 0f;
			_countdownToStart = 0f;
			_endGameEffect.SetActive(false);

			if (!inRematch) {
				// Initialize player array
				_playerData = new MatchingCubePlayerData[2];

				// Reset UI
				if(uiManager)
				{
					uiManager.labelPlayer1.text = string.Empty; 
					uiManager.labelPlayer2.text = string.Empty;
				}

				// Start playing game
				StartCoroutine(PlayGame());
			} 
			else 
			{
				_gameState = GameState.GameState_Started;
				uiManager.ShowCloseButton();
				_totalMatches = 0;
				_playerData[0].matches = 0;
				_playerData[1].matches = 0;
				uiManager.labelPlayer1Matches.text = "0";
				uiManager.labelPlayer2Matches.text = "0";
				input.enabled = false;

				// Reset animation
				SetAvatarAnimation(0, ActorMesh.AnimationMovementTriggerName, false);
				SetAvatarAnimation(1, ActorMesh.AnimationMovementTriggerName, false);

				// Reset cube rotation
				cubeHolder.transform.localRotation = Quaternion.identity;

				// Ticket 3733, just pause 4 seconds before activating cube interaction on rematch
				StartCoroutine(WaitAndEnableInput());
			}
		}

		/// <summary>
		/// Per-frame loop that runs until ExitGame sets _gameFinished. After the loop exits, it
		/// turns input off.
		/// </summary>
		private IEnumerator PlayGame()
		{
			// Reset flags
			_gameFinished = false;

			MinigameXtHandler.SendMessage(miniGameID, "init");

			// display how to play
			uiManager.showHowToPlay();
			MatchingCubeAudio.PlayHowToPlay();

			// Wait until game is finished.
			while(!_gameFinished)
			{
				// This is true only on the frame where _timeElapsed crosses 5 seconds, so the
				// popup is closed once. For example, 4.98 plus a 0.03 step fires it, and the next
				// frame at 5.01 fails the first test.
				if(_timeElapsed < 5f && (_timeElapsed + Time.deltaTime) >= 5f)
				{
					// dismiss how to play to start
					uiManager.BtnClicked_CloseInstructions(); 
				}

				if(_countdownToStart > 0f)
				{
					// The same crossing test plays the countdown sound once, on the frame where
					// the timer passes 3 seconds. The "round" handler already played it once when
					// it set the timer to 4.
					if(_countdownToStart > 3f && (_countdownToStart - Time.deltaTime) <= 3f) 
					{
						// display 3 on play sound
						MatchingCubeAudio.PlayCountDown();
					}

					_countdownToStart -= Time.deltaTime;
					// Clamping to 0 makes the outer test false from then on, so input is enabled
					// only once per countdown.
					if(_countdownToStart <= 0f)
					{
						// countdown reached zero
						_countdownToStart = 0f;
						input.enabled = true;
					}
				}

				_timeElapsed += Time.deltaTime;
				yield return null;
			}

			input.enabled = false;
		}

		// Ticket 3733, just pause 4 seconds before activating cube interaction on rematch
		IEnumerator WaitAndEnableInput()
		{
			yield return new WaitForSeconds(4);
			input.enabled = true;
		}

		// Game Messages
		public void handleCubeSelect(GameObject cube)
		{
			MatchingCubeCube cubeComponenet = cube.GetComponent<MatchingCubeCube>();
			if (cubeComponenet)
			{
				if(_currentSelection) {
					// unselect same cube or make match attempt
					if(_currentSelection == cubeComponenet) {
						// unselect cube
						MinigameXtHandler.SendMessage(miniGameID, new string[] {"select", "-1"});
						_currentSelection.UnHighlight();
						_currentSelection = null;
					} 
					else if(_currentSelection._textureID == cubeComponenet._textureID) 
					{
						MinigameXtHandler.SendMessage(miniGameID, new string[] {"match", _currentSelection._textureID.ToString()});

						// match sound
						int numMatched = cubeHolder.removeMatch(_currentSelection._textureID);
						// _totalMatches grows by the count removeMatch returns, and checkGameOver
						// compares that total with 32.
						_totalMatches += numMatched;
						_currentSelection = null;
						MatchingCubeAudio.PlayCubeExpo();
						MatchingCubeAudio.PlayPointPlayer();
						MatchingCubeAudio.PlayCubeSelect();

						// labelPlayer1Matches always shows the local player's score, because
						// "init" puts the local name in labelPlayer1.
						uiManager.labelPlayer1Matches.text = (++_playerData[_myPlayerIndex].matches).ToString();
						checkGameOver();
					} 
					else {
						//  switch selection
						_currentSelection.UnHighlight();
						cubeComponenet.Highlight(true, true);
						_currentSelection = cubeComponenet;

						MatchingCubeAudio.PlayCubeSelect();
						MinigameXtHandler.SendMessage(miniGameID, new string[] {"select", _currentSelection._id.ToString()});
					}
				} 
				else 
				{
					// make selection
					cubeComponenet.Highlight(true, true);
					MatchingCubeAudio.PlayCubeSelect();
					_currentSelection = cubeComponenet;
					MinigameXtHandler.SendMessage(miniGameID, new string[] {"select", _currentSelection._id.ToString()});
				}
			}
		}

		public void HandleResultsClosed()
		{
			ShowRematchWindow();
		}
		
		public override void DoRematch()
		{
			Init(true);
		}

		/// <summary>
		/// The _gameFinished guard means only the first call, from the quit popup or the popup
		/// green button, stops input audio and exits.
		/// </summary>
		public override void ExitGame()
		{
			if(!_gameFinished)
			{
				input.Destroy();
				MatchingCubeAudio.StopHowToPlay();
				_gameFinished = true;
				base.ExitGame();
			}
		}

		#region Network Handler

		protected override void HandleLeaveMessage(string[] inParams)
		{
			base.HandleLeaveMessage(inParams);

			// if the game is ending, it's okay if the player leaves
			if(_gameState != GameState.GameState_RoundEnding)
			{
				// If the opponent leaves before the round is ending, the local player is declared
				// the winner, and the message names the opponent.
				HandleEndGame(_myPlayerIndex);
				uiManager.PlayerLeft(string.Format(LocalizationChartData.GetString("20365"), _playerData[_myPlayerIndex == 0 ? 1 : 0].displayName));
			}
		}

		/// <summary>
		/// Each command's own values start at index 3 of inParams. For "init", those are the id,
		/// name and avatar id of player 0, followed by the same three values for player 1.
		/// </summary>
		protected override void HandleMessage(string inCmd, string[] inParams)
		{
			base.HandleMessage (inCmd, inParams);

			int inIndex = 3;			
			switch(inCmd)
			{
				case "init":
					_playerData[0].playerId = int.Parse(inParams[inIndex + 0]);
					_playerData[0].playerName = inParams[inIndex + 1];
					_playerData[0].playerAvatarId = int.Parse(inParams[inIndex + 2]); // consumable avatar id

					_playerData[1].playerId = int.Parse(inParams[inIndex + 3]);
					_playerData[1].playerName = inParams[inIndex + 4];
					_playerData[1].playerAvatarId = int.Parse(inParams[inIndex + 5]); // consumable avatar id

					// figure out which player we are
					_myPlayerIndex = _playerData[0].playerId == UserInfo.Me.User.sfsUserId ? 0 : 1;
					_theirPlayerIndex = _myPlayerIndex == 0 ? 1 : 0;

					// Store the display name for opponent
					_playerData[_myPlayerIndex].displayName = UserInfo.Me.User.GetUserName(true);
					UserInfo theirInfo = UserInfo.GetByUserName(_playerData[_theirPlayerIndex].playerName);
					// If no UserInfo is found for the opponent's name, the label is left empty.
					_playerData[_theirPlayerIndex].displayName = theirInfo != null ? theirInfo.GetUserName(true) : string.Empty;

					// update names
					uiManager.labelPlayer1.text = _playerData[_myPlayerIndex].displayName;
					uiManager.labelPlayer2.text = _playerData[_theirPlayerIndex].displayName;

					// setup avatars
					MiniGameAvatarInfo[] avatarInfo = new MiniGameAvatarInfo[2];
					avatarInfo[0].userName = _playerData[_myPlayerIndex].playerName;
					avatarInfo[0].avatarInvId = _playerData[_myPlayerIndex].playerAvatarId; // consumable avatar id
					avatarInfo[0].avatarTransform = _avatarPos1.transform;
					avatarInfo[0].avatarActorDefID = "22118"; // target birds eye view avatar id
					avatarInfo[1].userName = _playerData[_theirPlayerIndex].playerName;
					avatarInfo[1].avatarInvId = _playerData[_theirPlayerIndex].playerAvatarId; // consumable avatar id
					avatarInfo[1].avatarTransform = _avatarPos2.transform;
					avatarInfo[1].avatarActorDefID = "22118"; // target birds eye view avatar id
					SetUpAvatars(avatarInfo);
					break;

				// The first value is passed to cubeHolder.Init. The 4-second countdown in PlayGame
				// then gates input.
				case "round":

					// received round data
					cubeHolder.Init(int.Parse(inParams[inIndex + 0]));
					MatchingCubeAudio.PlayCubeSpawn();
					uiManager.hideWaitingForPlayer();
					MiniGamePopupUIManager.Show321Countdown();
					MatchingCubeAudio.PlayCountDown();
					_countdownToStart = 4f;
					break;

				// The opponent's pick is ignored if it is the cube the local player holds.
				// Otherwise their previous highlight is removed when the id changes, and a
				// non-negative id highlights the new cube.
				case "select":

					// other person's cube selection
					int otherCubeID = int.Parse(inParams[inIndex++]);
					if(_currentSelection == null || _currentSelection._id != otherCubeID)
					{
						if(_otherPlayerCubeSelection && _otherPlayerCubeSelection._id != otherCubeID)
						{
							// the opponent's prior cube selection is no longer selected
							_otherPlayerCubeSelection.UnHighlight();
						}

						// -1 is unselect
						if(otherCubeID >= 0)
						{
							// the opponent has highlighted a new cube
							_otherPlayerCubeSelection = cubeHolder.highlightSelection(otherCubeID, false);							
						}
					}
					break;

				// _totalMatches grows by one only when removeMatch reports cubes removed, while
				// the opponent's score always grows by one. If the local selection had the matched
				// texture, it is cleared.
				case "match":

					int matchTextureID = int.Parse(inParams[inIndex++]);
					int matches = cubeHolder.removeMatch(matchTextureID);
					if (matches > 0) {
						_totalMatches++;
						MatchingCubeAudio.PlayCubeExpo();
						MatchingCubeAudio.PlayPointOpponent();
					}
					if (_currentSelection && _currentSelection._textureID == matchTextureID) {
						_currentSelection = null;
					}

					uiManager.labelPlayer2Matches.text = (++_playerData[_theirPlayerIndex].matches).ToString();
					checkGameOver();
					break;

				// Accepted and ignored.
				case "mr":
					// received status
					break;
			}
		}

		/// <summary>
		/// Ends the round when _totalMatches equals exactly 32. The winner index is 0 or 1, or 2
		/// for a tie. For example, 9 against 9 gives 2.
		/// </summary>
		private void checkGameOver()
		{
			// this means that everything has been found.
			if (_totalMatches == 32) {
				int playerThatWon = -1;
				if(_playerData[_myPlayerIndex].matches > _playerData[_theirPlayerIndex].matches) {
					playerThatWon = _myPlayerIndex;
				} else if (_playerData[_myPlayerIndex].matches < _playerData[_theirPlayerIndex].matches) {
					playerThatWon = _theirPlayerIndex;
				} else {
					playerThatWon = 2; // tie 
				}

				HandleEndGame(playerThatWon);
			}
		}

		/// <summary>
		/// Runs only once per round because of the RoundEnding check. The gem amount starts at the
		/// slowGemDef value, which is what a loss pays. A tie pays the tieGemDef value. A local win
		/// pays fastGemDef when _timeElapsed is over 15 seconds and tieGemDef otherwise. resultType
		/// 0, 1 and 2 mean lose, win and tie, matching ActivateEndGamePopup.
		/// </summary>
		public void HandleEndGame(int inPlayerThatWon)
		{
			if (_gameState != GameState.GameState_RoundEnding)
			{
				_gameState = GameState.GameState_RoundEnding;

				MatchingCubeAudio.PlayMatchEnd();

				MiniGameBalanceDef fastGemDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34151", true); 
				MiniGameBalanceDef slowGemDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34160", true); 
				MiniGameBalanceDef tieGemDef = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34158", true); 
				int numGems = slowGemDef.Int;
				int resultType = 0;
	
				// handle tie
				if(inPlayerThatWon == 2)
				{
					GameOver(EWinCondition.TIE);
					numGems = tieGemDef.Int;
					resultType = 2;
					SetAvatarAnimation(0, "PVP_Celebrate", false);
					SetAvatarAnimation(1, "PVP_Celebrate", false);
					StartCoroutine(HandleEndGamePopup(0.5f, resultType, numGems));
				} else {
					// Index 0 is the local avatar, so the winner's slot celebrates and the other
					// slot plays the fail animation.
					SetAvatarAnimation(inPlayerThatWon == _myPlayerIndex ? 0 : 1, "PVP_Celebrate", false);
					SetAvatarAnimation(inPlayerThatWon != _myPlayerIndex ? 0 : 1, "PVP_Fail", false);
					if(inPlayerThatWon == _myPlayerIndex)
					{
						GameOver(EWinCondition.SUCCESS);
						_endGameEffect.SetActive(true);
						MatchingCubeAudio.PlayFireworks();
						if(_timeElapsed > 15f)
						{
							numGems = fastGemDef.Int;
						} 
						else 
						{
							numGems = tieGemDef.Int;
						}
						resultType = 1;
					} else {
						GameOver(EWinCondition.FAILURE);
						resultType = 0;
					}

					StartCoroutine(HandleEndGamePopup(1.5f, resultType, numGems));
				}

				// now give numGems to the user
				if (numGems != 0)
				{
					// Skipped when the chart value is 0.
					GiveGems(numGems);
				}
			}
		}
		
		/// <summary>
		/// Waits the given delay: 0.5 seconds for a tie and 1.5 seconds otherwise. It then shows
		/// the results with the local player's match count.
		/// </summary>
		public IEnumerator HandleEndGamePopup(float inSecondsToDelay, int inResultType, int inGemsWon)
		{
			yield return new WaitForSeconds(inSecondsToDelay);
			uiManager.ActivateEndGamePopup(inResultType, inGemsWon, _playerData[_myPlayerIndex].matches);
		}
		#endregion
	}
	
}
