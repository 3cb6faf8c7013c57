/*
 * Runs the client side of a two-player trivia match that is driven by server messages. PlayGame
 * sends "init", and HandleMessage then reacts to each reply: "init" fills the player slots, builds
 * the avatars and answers "ready"; "question" opens a question; "answer" applies both players'
 * scores and plays the opponent's effects. The local player's choice, from a button or from the
 * timer, goes through QuestionAnswered. That method acts only in the AnswerQuestion state, so each
 * question takes a single answer. ReadyForNextQuestion either asks for more or picks the winner
 * for HandleEndGame, and a rematch reruns Init keeping the player data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartFoxClientAPI;

namespace MiniGames.PvpTrivia
{
    [System.Serializable]
    public class TriviaData : MiniGameData
    {
    }
	
    public class PvpTriviaGameManager : PVPGameBase<PvpTriviaGameManager, TriviaData>
    {
			#region PvpTrivia vars
			public Camera gameCamera = null;
			public PvpTriviaUIManager uiManager;
			public PvpTriviaInputHandler input;

			/// <summary>
			/// Set by ExitGame; it ends the PlayGame loop and makes later ExitGame calls return
			/// early.
			/// </summary>
			public bool _gameFinished = false;

			/// <summary>
			/// Light-shaft effects made on each correct answer; Init(true) destroys them and clears
			/// the list.
			/// </summary>
			private List<GameObject> _activeAnswerEffects = new List<GameObject>();
			
			public GameObject _pillar1;
			public GameObject _pillar2;
			public GameObject _avatarPos1;
			public GameObject _avatarPos2;
			public float _turnTimer = 0.0f;

			private int _totalQuestions;
			/// <summary>
			/// Compared with _totalQuestions to spot the last question, where the looping
			/// celebration is skipped.
			/// </summary>
			private int _questionNumber;

			public GameObject[] _answerFXs;
			public GameObject _pillarRiseFX;

			private struct PvpTriviaPlayerData 
			{
				public int playerId;
				public string playerName;
				public string displayName;
				public GameObject playerAvatar;
				public int playerAvatarId;
				public int totalCorrect;
				public bool lastAnswerCorrect;
			}
			/// <summary>
			/// Indexed in the order the server lists players in "init", not by screen side; avatar
			/// slot 0 is always the local player and slot 1 the opponent.
			/// </summary>
			private PvpTriviaPlayerData[] _playerData;

			int _myPlayerIndex;
			int _otherPlayerIndex;

			private enum GameState
			{
				GameState_WaitForStart = 0,
				GameState_AnswerQuestion,
				GameState_WaitForQuestionComplete,
				GameState_RoundEnding,
				GameState_GameEnding,
				GameState_GameEnded
			};
			private GameState _gameState;

			// Emote indices sent with "emote" and shown by the UI manager (the same order as the other PVP games).
			public enum EmoteType
			{
				EMOTE_CRY = 0,
				EMOTE_GRIN,
				EMOTE_WINK,
				EMOTE_GASP
			};

			/// <summary>
			/// Index of the correct choice sent with "question", compared with the button index 0
			/// to 2.
			/// </summary>
			public int _answerId;

			public override void MStart()
			{
				base.MStart();

				_activeAnswerEffects = new List<GameObject>();
			}

			protected override void StartGame()
            {
                base.StartGame();
                Init(false);
            }

			public override void MOnDisable()
			{

			}

			public override void MOnDestroy()
			{
				base.MOnDestroy();
			}

			/// <summary>
			/// The first game allocates player data and starts PlayGame; a rematch keeps ids, names
			/// and avatars, and only resets totals, effects, animations, pillars and UI.
			/// </summary>
			void Init(bool inRematch)
			{
				ExitGameIfFocusChange = true;
				
				// Turn off collider input
				input.enabled = false;

				_pillarRiseFX.SetActive(false);

				for (int a = 0; a < _answerFXs.Length; ++a)
				{
					if (_answerFXs[a] != null)
						_answerFXs[a].SetActive(false);
				}

				_gameTime = 0.0f;

				// A rematch keeps the existing array so the names and indices from the first
				// "init" stay valid.
				if (!inRematch)
					_playerData = new PvpTriviaPlayerData[2];

				for (int i = 0; i < 2; ++i)
				{
					_playerData[i].totalCorrect = 0;
				}

				if (!inRematch)
				{
					StartCoroutine(PlayGame());
				}
				else
				{
					// Remove light shaft FXs
					foreach(GameObject obj in _activeAnswerEffects)
					{
						obj.SetActive(false);
						GameObject.Destroy(obj);
					}
					_activeAnswerEffects.Clear();

					SetAvatarAnimation(0, ActorMesh.AnimationMovementTriggerName, false);
					SetAvatarAnimation(1, ActorMesh.AnimationMovementTriggerName, false);
					uiManager.ShowCloseButton();
				
					// Reset pillars.
					Animator animator;
				
					animator = _pillar1.GetComponentInChildren<Animator>();
					if (animator != null)
					{
						animator.SetBool("Rock_Raise", false);
						animator.SetBool("Rock_Reset", true);
						animator.SetBool("Rock_Raise", false);
					}
					animator = _pillar2.GetComponentInChildren<Animator>();
					if (animator != null)
					{
						animator.SetTrigger("Rock_Reset");
					}

					uiManager.PrepareUIForRematch();
				}
			}
		
			IEnumerator PlayGame()
			{			
				input.enabled = true;

				_gameFinished = false;
				MinigameXtHandler.SendMessage(miniGameID, "init");

				while (!_gameFinished)
				{
					// True only in the frame where _gameTime is below 5 and this frame's delta
					// takes it to 5 or more, so the instructions close once, about five seconds
					// in.
					if (_gameTime < 5.0f && _gameTime + Time.deltaTime >= 5.0f)
					{
						uiManager.BtnClicked_CloseInstructions();
					}

					yield return null;
				}	
				
				input.enabled = false;

			}

			public override void ExitGame()
			{
				// The guard stops base.ExitGame from running twice.
				if (_gameFinished)
					return;

				_gameFinished = true;
				
				base.ExitGame();
			}

			public void handleCloseEndGamePopup()
			{
				ShowRematchWindow();
			}

			protected override void HandleMessage(string inCmd, string[] inParams)
			{
				base.HandleMessage(inCmd, inParams);

				// Payload fields start at index 3 and each read advances index, so the reads must
				// keep the order the server sends them in.
				int index = 3;

				switch(inCmd) 
				{
					case "init":
					{
						// For "init": [3] question count, [4..6] id, name and avatar of player 0,
						// [7..9] the same for player 1.
						_totalQuestions	= int.Parse(inParams[index++]);

						_playerData[0].playerId	= int.Parse(inParams[index++]);
						_playerData[0].playerName = inParams[index++];
						_playerData[0].playerAvatarId = int.Parse(inParams[index++]);

						_playerData[1].playerId = int.Parse(inParams[index++]);
						_playerData[1].playerName = inParams[index++];
						_playerData[1].playerAvatarId = int.Parse(inParams[index++]);
						
						// Finds which server slot is the local user by matching ids; any other id
						// makes us slot 1.
						if (_playerData[0].playerId == UserInfo.Me.User.sfsUserId)
						{
							_myPlayerIndex = 0;
							_otherPlayerIndex = 1;
						}
						else
						{
							_myPlayerIndex = 1;
							_otherPlayerIndex = 0;
						}							

						_playerData[_myPlayerIndex].displayName = UserInfo.Me.User.GetUserName(true);
							
						UserInfo currentOpponent = UserInfo.GetByUserName(_playerData[_otherPlayerIndex].playerName);
						// An opponent not found by name gets an empty display name.
						_playerData[_otherPlayerIndex].displayName = currentOpponent != null ? currentOpponent.GetUserName(true) : string.Empty;

						uiManager.SetPlayer1Name(_playerData[_myPlayerIndex].displayName);
						uiManager.SetPlayer2Name(_playerData[_otherPlayerIndex].displayName);

						// The local player always goes to _avatarPos1 and the opponent to
						// _avatarPos2, whatever their server order.
						MiniGameBase.MiniGameAvatarInfo[] setupInfo = new MiniGameBase.MiniGameAvatarInfo[2];

						setupInfo[0] = new MiniGameBase.MiniGameAvatarInfo();
						setupInfo[0].userName				= _playerData[_myPlayerIndex].playerName;
						setupInfo[0].avatarInvId				= _playerData[_myPlayerIndex].playerAvatarId;
						setupInfo[0].avatarTransform			= _avatarPos1.transform;
						setupInfo[0].parentToTransform			= true;
						setupInfo[0].avatarActorDefID           = "22115";
						
						setupInfo[1] = new MiniGameBase.MiniGameAvatarInfo();
						setupInfo[1].userName				= _playerData[_otherPlayerIndex].playerName;
						setupInfo[1].avatarInvId				= _playerData[_otherPlayerIndex].playerAvatarId;
						setupInfo[1].avatarTransform			= _avatarPos2.transform;
						setupInfo[1].avatarActorDefID           = "22115";
						setupInfo[1].parentToTransform			= true;
						
						SetUpAvatars(setupInfo);
						
						MinigameXtHandler.SendMessage(miniGameID, "ready");
						uiManager.ShowCloseButton();

						break;
					}

					case "startup":
					{
						_gameState = GameState.GameState_WaitForStart;
						uiManager.ReceivedStartup();
					
						break;
					}

					case "question":
					{
						MiniGameAudioBase.PlayMusic();
						PvpTriviaAudio.PlayTimerLPSFX();

						_gameState = GameState.GameState_AnswerQuestion;
						_answerId = int.Parse(inParams[index++]);
						_questionNumber = int.Parse(inParams[index++]);
						uiManager.ActivateQuestion(_totalQuestions, _questionNumber, inParams[index++], inParams[index++], inParams[index++], inParams[index++]);
						break;
					}

					case "answer":
					{
						MiniGameAudioBase.StopMusic();

						// [3] is 1 when this was the last round; [4] is the player count, then one
						// pair (last answer correct flag, running total) per player.
						if (int.Parse(inParams[index++]) == 1)
							_gameState = GameState.GameState_GameEnding;
						else
							_gameState = GameState.GameState_RoundEnding;

						// Captured before the update so a rise in the opponent's total can trigger
						// the effect; the local player's effect was already played in
						// QuestionAnswered.
						int otherTotalCorrect = _playerData[_otherPlayerIndex].totalCorrect;

						// update player data
						int playerCount = int.Parse(inParams[index++]);
						// Capped at 2 so the loop never reads past the two-slot array; a lower
						// count leaves the missing slots unchanged.
						if (playerCount > 2)
							playerCount = 2;

						for (int i = 0; i < playerCount; i++)
						{
							_playerData[i].lastAnswerCorrect = int.Parse(inParams[index++]) == 1;
							_playerData[i].totalCorrect = int.Parse(inParams[index++]);
						}

						if (otherTotalCorrect < _playerData[_otherPlayerIndex].totalCorrect)
							AnsweredCorrectFX(otherTotalCorrect, _otherPlayerIndex, _avatarPos2, _pillar2);

						if (_questionNumber != _totalQuestions && _playerData[_otherPlayerIndex].lastAnswerCorrect == true)
							SetAvatarAnimation(1, "PVP_Celebrate", true);

						if (_playerData[_myPlayerIndex].lastAnswerCorrect == true)
							PvpTriviaAudio.PlayCorrectNumbSFX();

						if (_gameState == GameState.GameState_GameEnding && _playerData[_myPlayerIndex].totalCorrect >= _playerData[_otherPlayerIndex].totalCorrect)
							PvpTriviaAudio.PlaySuccessFinalSFX();

						uiManager.HandleAnswersComplete(_playerData[_myPlayerIndex].totalCorrect, _playerData[_otherPlayerIndex].totalCorrect);
						
						break;
					}

					case "emote":
					{
						// Emote and chat take the id at [3] and always show it on the opponent's
						// side (1).
						uiManager.SetEmote(1, int.Parse(inParams[3]));

						break;
					}

					case "chat":
					{
						uiManager.SetChat(1, int.Parse(inParams[3]));

						break;
					}

					case "invalid":
					case "wp":
					{
						break;
					}

				}				
			}
			
			protected override void HandleLeaveMessage(string[] inParams)
			{
				base.HandleLeaveMessage(inParams);
				
				// An opponent leaving mid-game counts as a win for the local player.
				if(_gameState != GameState.GameState_GameEnded)
				{
					HandleEndGame(_myPlayerIndex);
					// The string is formatted with the display name of the slot that is not the
					// local player.
					uiManager.PlayerLeft(string.Format(LocalizationChartData.GetString("20365"), _playerData[_myPlayerIndex == 0 ? 1 : 0].displayName));
				}
			}

			public void HandleEndGame(int inPlayerThatWon)
			{
				// Ending runs once; the leave handler and ReadyForNextQuestion can both reach
				// here.
				if(_gameState == GameState.GameState_GameEnded)
					return;
				
				PvpTriviaAudio.StopTimerLPSFX();
				PvpTriviaAudio.StopTimerFlash();

				uiManager.HideCloseButton();
				_gameState = GameState.GameState_GameEnded;
				
				int gemsFast = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34154").Int;
				int gemsWin 	= ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34150").Int;
				int gemsTie 	= ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34164").Int;
		
				// inPlayerThatWon is a server slot (0 or 1), or 2 for a tie; condition goes to the
				// popup as 0 loss, 1 win, 2 tie.
				int gemsEarned = gemsWin;
				int condition = 0;
				MiniGameAudioBase.StopMusic();

				if (inPlayerThatWon == 2)
				{
					GameOver(EWinCondition.TIE);
					SetAvatarAnimation(0, "PVP_Celebrate", false);
					SetAvatarAnimation(1, "PVP_Celebrate", false);
					gemsEarned = gemsTie;
					condition = 2;
					StartCoroutine(HandleEndGamePopup(0.5f, condition, gemsEarned, _playerData[_myPlayerIndex].totalCorrect == _totalQuestions));
				}
				else
				{
					// Maps the server slot to avatar slot: the local player is 0, so a win by the
					// opponent makes avatar 1 celebrate and avatar 0 fail.
					SetAvatarAnimation(inPlayerThatWon == _myPlayerIndex ? 0 : 1, "PVP_Celebrate", false);
					SetAvatarAnimation(inPlayerThatWon != _myPlayerIndex ? 0 : 1, "PVP_Fail", false);
				

					if (inPlayerThatWon == _myPlayerIndex)
					{
						GameOver(EWinCondition.SUCCESS);
						gemsEarned = _gameTime > 15.0f ? gemsFast : gemsTie;
						condition = 1;
					}
					else
					{
						GameOver(EWinCondition.FAILURE);
						PvpTriviaAudio.PlayFinalFailSFX();
					}

					StartCoroutine(HandleEndGamePopup(1.25f, condition, gemsEarned, _playerData[_myPlayerIndex].totalCorrect == _totalQuestions));
				}

				// A loss keeps the default gemsWin, so that amount is also paid on a loss if it is
				// not zero. Any non-zero award gains 25 when every question was answered
				// correctly, e.g. a 5-gem award with 10 of 10 correct pays 30.
				if (gemsEarned != 0)
				{
					if (_playerData[_myPlayerIndex].totalCorrect == _totalQuestions)
						gemsEarned += 25;

					GiveGems(gemsEarned);
				}
			}

			public IEnumerator  HandleEndGamePopup(float inSecondsToDelay, int inResultType, int inGemsWon, bool allAnsweredCorrect)
			{
				// Popup is delayed for dramatic effect.
                yield return new WaitForSeconds(inSecondsToDelay);
				
				uiManager.ActivateEndGamePopup(inResultType, inGemsWon, allAnsweredCorrect);
			}

			public void HandleTouchDown(Vector3 inTouchPoint)
			{
			}

			public void HandleTouchUp()
			{
			
			}

			/// <summary>
			/// userPressed is false for timer answers, which skip the selection sound.
			/// </summary>
			void QuestionAnswered(int index, bool userPressed = true)
			{		
				if (_gameState == GameState.GameState_AnswerQuestion)
				{
                    PvpTriviaAudio.StopTimerLPSFX();
                    PvpTriviaAudio.StopTimerFlash();

                    if (userPressed)
						PvpTriviaAudio.PlayAnsSelectSFX();
                    
                    // Leaving AnswerQuestion here makes every later click or timeout for this
                    // question a no-op until the next "question" message.
                    _gameState = GameState.GameState_WaitForQuestionComplete;
			        uiManager.QuestionAnswered(index,_answerId);

					if (index == _answerId)
					{
						// Passes the local total before the server's "answer" update, so the first
						// correct answer uses _answerFXs[0].
						AnsweredCorrectFX(_playerData[_myPlayerIndex].totalCorrect, _myPlayerIndex, _avatarPos1, _pillar1);

						if (_questionNumber < _totalQuestions)
							SetAvatarAnimation(0, "PVP_Celebrate", true);
						else if (_playerData[_myPlayerIndex].totalCorrect >= _playerData[_otherPlayerIndex].totalCorrect)
							SetAvatarAnimation(0, "PVP_Celebrate", false);	
							
						PvpTriviaAudio.PlayCorrectSFX();
					}
					else
						PvpTriviaAudio.PlayIncorrectSFX();
        		}
			}

			public void Answer1Click()
			{
				QuestionAnswered(0);
			}

			public void Answer2Click()
			{
				QuestionAnswered(1);
			}
        
        	public void Answer3Click()
			{
				QuestionAnswered(2);
			}

			public void ReadyForNextQuestion()
			{
				switch (_gameState)
				{
					case GameState.GameState_GameEnding:
					{					
						int inPlayerThatWon;

						// Compares server slots directly, so the winner value fits HandleEndGame's
						// slot numbering.
						if (_playerData[0].totalCorrect == _playerData[1].totalCorrect)
							inPlayerThatWon = 2; // tie
						else if (_playerData[0].totalCorrect < _playerData[1].totalCorrect)
							inPlayerThatWon = 1;
						else
							inPlayerThatWon = 0;

						HandleEndGame(inPlayerThatWon);
							
						break;
					}
					
				    default:
				    {
						// Every state other than GameEnding sends "ready", including the
						// round-ending state after an answer.
						MinigameXtHandler.SendMessage(miniGameID, "ready");
				        break;
				    }
				}
			}

			public void TimerFlash()
			{
				PvpTriviaAudio.StopTimerLPSFX();

				if (_gameState == GameState.GameState_AnswerQuestion)
					PvpTriviaAudio.PlayTimerRedSFX();
			}

			public void TimesUp()
			{
				if (_gameState == GameState.GameState_AnswerQuestion)
					PvpTriviaAudio.PlayTimerUpSFX();
	
				// Submits any index other than _answerId, so a timeout always counts as a wrong
				// answer.
				if (_answerId == 0)
					QuestionAnswered(1, false);
				else
					QuestionAnswered(0, false);
			}

			private void AnsweredCorrectFX(int totalCorrect, int playerIndex, GameObject parentObj, GameObject pillar)
			{
				// totalCorrect is the count before this answer and must be below
				// _answerFXs.Length; a null entry skips the effect but still raises the pillar.
				GameObject prevObj = _answerFXs[totalCorrect];
				if (prevObj != null)
				{
					// Instantiate light shaft to turn on.
					GameObject FXObj = SharedUtils.Instance(prevObj) as GameObject;
					FXObj.transform.parent = parentObj.transform;
					// Cancels the parent's world rotation so the effect is placed with no world
					// rotation, whatever way the avatar faces.
					FXObj.transform.localRotation = Quaternion.Inverse(parentObj.transform.rotation);
					FXObj.transform.localPosition = CoreSharedUtils.Zero;
					FXObj.SetActive(true);

					_activeAnswerEffects.Add(FXObj);
				}
				
				// start pillar rising sequence
				switch (_playerData[_myPlayerIndex].totalCorrect)
				{
					// The sound depends on the local player's total whichever player scored; the
					// success sound plays only when the effect is the local player's.
					case 1:
					{
						PvpTriviaAudio.PlaySuccessConfetSFX();						
						break;
					}
					
					case 4:
						PvpTriviaAudio.PlayGemBagDropSFX();
				        
				        if (playerIndex == _myPlayerIndex)
				        	PvpTriviaAudio.PlaySuccessSFX();

				        break;

					default:
				        if (playerIndex == _myPlayerIndex)
				        	PvpTriviaAudio.PlaySuccessSFX();
				        
				       break;
				}
				
				Animator animator = pillar.GetComponentInChildren<Animator>();
				if (animator != null)
				{
					GCR.instance.StartCoroutine(HandlePillarRaise(animator));
				}
			}

			private IEnumerator HandlePillarRaise(Animator animator)
			{
				PvpTriviaAudio.PlayStoneRiseSFX();

				// Toggling the bool, rather than setting it, lets each call step the pillar
				// animator to its next rise.
				bool trigger = animator.GetBool("Rock_Raise");
				animator.SetBool("Rock_Raise", (!trigger));

				yield return new WaitForSeconds(5.0f);
			}

			public override void DoRematch()
			{
				// Passing true keeps player data and skips starting a second PlayGame coroutine.
				Init(true);
			}
			
			// Dev / test methods
			[MGConsoleCommand]
			void testOpponentEmote(int emoteIndex)
			{
				uiManager.SetEmote(1, emoteIndex);
			}

			// Dev / test methods
			[MGConsoleCommand]
			void testOpponentChat(int chatIndex)
			{
				uiManager.SetChat(1, chatIndex);
			}
			#endregion
    }
}
