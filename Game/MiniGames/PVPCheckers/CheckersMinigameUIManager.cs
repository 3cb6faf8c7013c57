/*
 * Drives the checkers HUD: the per-turn countdown, emote and chat bubbles, turn banners, info
 * text, popups and the end-of-game results. Start caches CheckerManager.instance in _game, and
 * Update reads it every frame, so Start must run first. Update counts down four five-second bubble
 * timers, and also the turn timer that SetPlayerActive resets, but only while the game state is
 * MyMove or WaitForOpponentsMove. Button handlers mostly pass straight through to CheckerManager.
 * Tween-complete callbacks read turnUntilTie and timedOutTurns to decide which follow-up message
 * or popup to show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniGames.GemBreaker;

namespace MiniGames.PVPCheckers
{
	public class CheckersMinigameUIManager : MonoBehaviour
	{
		// feature object references

		[Header("chat feature objects")]
		public GameObject obj_player1_chatBubble; // parent group for player 1 chat bubble and bubble tails
		public uint player1_chatBubble_tweenIn = 110;
		public uint player1_chatBubble_tweenOut = 111;
		public List<GameObject> player1ChatGroups = new List<GameObject>();
		public GameObject obj_player2_chatBubble; // parent group for player 2 chat bubble and bubble tails
		public uint player2_chatBubble_tweenIn = 110;
		public uint player2_chatBubble_tweenOut = 111;
		public List<GameObject> player2ChatGroups = new List<GameObject>();
		public GameObject obj_player1_chatOptionsButtons; // parent group of chat button options
		public uint chatOptionsButtons_tweenIn = 42;
		public uint chatOptionsButtons_tweenOut = 43;
		public UIButton btn_player1_chatOption1;
		public UIButton btn_player1_chatOption2;
		public UIButton btn_player1_chatOption3;
		public UIButton btn_player1_chatOption4;



		// labels for copy change
		[Header("In Game UI")]
		// main game HUD
		public GameObject obj_mainGameScreen;
		public GameObject obj_xButton;
		public GameObject obj_timerUI;
		public GameObject obj_timerUI_player;
		public UILabel lbl_timerUI_player;
		public GameObject obj_timerUI_opponent;
		public UILabel lbl_timerUI_opponent;
		public GameObject grp_mainHUD_gems;
		public UILabel lbl_mainHUD_gems;
		public UILabel lbl_mainHUD_gems_back;
		public GameObject grp_player1ExpressionButtons;
		// player 1 labels
		[Header("Player 1")]
		public GameObject grp_player1Info;
		public GameObject grp_player1_name_Active; // the UIsprite background for player names is now toggled to signify who's turn it is
		public UILabel lbl_player1_name_Active_front;
		public UILabel lbl_player1_name_Active_back;
		public GameObject grp_player1_name_Inactive;
		public UILabel lbl_player1_name_Inactive;
		// player 1 emotions
		public GameObject grp_player1ExpressionBubble;
		public GameObject spr_player1_cry;
		public GameObject spr_player1_grin;
		public GameObject spr_player1_wink;
		public GameObject spr_player1_openMouthSmile;
		// player 1 captures
		[Header("Player 1 Player Captures")]
		public GameObject grp_player1Captures_NEW;
		public UILabel lbl_player1Captures_front;
		public UILabel lbl_player1Captures_back;
		// player 2 labels
		[Header("Player 2")]
		public GameObject grp_player2Info;
		public GameObject grp_player2_name_Active; // the UIsprite background for player names is now toggled to signify who's turn it is
		public UILabel lbl_player2_name_Active_front;
		public UILabel lbl_player2_name_Active_back;
		public GameObject grp_player2_name_Inactive;
		public UILabel lbl_player2_name_Inactive;
		// player 2 emotions
		public GameObject grp_player2ExpressionBubble;
		public GameObject spr_player2_cry;
		public GameObject spr_player2_grin;
		public GameObject spr_player2_wink;
		public GameObject spr_player2_openMouthSmile;
		// player 2 captures
		[Header("Player 2 Player Captures")]
		public GameObject grp_player2Captures_NEW;
		public UILabel lbl_player2Captures_front;
		public UILabel lbl_player2Captures_back;
		// how to play 3 pg instruction popup
		[Header("How To Play POPUP")]
		public GameObject pop_howToPlay; // popup
		public UIButton btn_openInfoPop;
		public GameObject piece_jamaa;
		public GameObject piece_phantom;
		public GameObject pop_howToPlay_iOS;
		public GameObject pop_howToPlay_PCMAC;
		[Header("Inactivity POPUP")]
		public GameObject pop_timedOutTwice;
		public GameObject pop_inactivityBoot;
		// end of level - WIN POPUP
		[Header("Level Results POPUP")]
		public GameObject pop_levelResultsWin;
		public UILabel lbl_resultsPop_header; // depending on level win or loss / SUCCESS or FAILURE	
		public UILabel lbl_resultsPop_gemsEarned;
		public UILabel lbl_resultsPop_bonusGems;
		public UILabel lbl_resultsPop_totalGemsEarned;
		// end of level popup - Play Again
		[Header("Play Again POPUP")]
		public GameObject pop_playAgain; // popup
		[Header("Quit Confirmation / Return To Menu POPUP")]
		public GameObject pop_quitConfirmation;
		public UILabel lbl_XXXTotalGemsEarnedNumber;  // mid quit warning pop up
		[Header("Further Info POPUP")]
		// further info
		public GameObject pop_info;
		public UIButton btn_closePopInfo;
		[Header("Text Popups")]
		public GameObject popText_infoText;
		public UILabel lbl_popText_infoText_front;
		public UILabel lbl_popText_infoText_back;
		public GameObject popText_yourTurn;
		public UILabel lbl_popText_yourTurn_front;
		public UILabel lbl_popText_yourTurn_back;
		public GameObject popText_opponentTurn;
		public UILabel lbl_popText_opponentTurn_front;
		public UILabel lbl_popText_opponentTurn_back;
		public GameObject popText_playerHasLeft;
		public UILabel lbl_popText_playerHasLeft_front;
		public UILabel lbl_popText_playerHasLeft_back;
		public GameObject popText_waitingForPlayer;
		public UILabel lbl_popText_waitingForPlayer_front;
		public UILabel lbl_popText_waitingForPlayer_back;


		[Header("Point Burst")]
		public GemBreakerPointBurst pop_pointBurst;
		public UILabel lbl_pointBurst_gems;

		/// <summary>
		/// Whether a countdown is on screen. During the opponent's turn it gates the opponent
		/// countdown in Update, and it is cleared when that count reaches zero, so the times-up
		/// sound plays only once.
		/// </summary>
		public bool timerActive { get; set; }

		/// <summary>
		/// Set in Start; it is null until then, and Update, every button handler and every callback
		/// dereference it.
		/// </summary>
		private CheckerManager _game = null;
		private bool _myTurn;
		/// <summary>
		/// Holds the previous frame's turn time, so that each threshold check in Update (10, 5 and
		/// 0 seconds) fires only on the frame the timer crosses it.
		/// </summary>
		private float _lastTurnTimer;
		private float _currentTurnTimer;
		/// <summary>
		/// Seconds left before each bubble hides. A value of zero or less means the bubble is idle,
		/// and SetEmote and SetChat use that to decide whether to play the entrance tween.
		/// </summary>
		private float _emote1Timer;
		private float _emote2Timer;
		private float _chat1Timer;
		private float _chat2Timer;
		/// <summary>
		/// Only SendChat reads this; chats can be sent only while the choice buttons were opened
		/// through ToggleChatChoices.
		/// </summary>
		private bool _chatChoicesOpen;
		private string _opponentName;
		/// <summary>
		/// Makes the timed-out-twice popup in TurnPopUp_tweenComplate appear at most once per game;
		/// ShowResults clears it.
		/// </summary>
		private bool _timeOutWarningShown;

		public enum EmoteType
		{
			cry,
			grin,
			wink,
			laugh
		}

		/// <summary>
		/// Fetched lazily on the first ShowResults call; the bonus-gems tick doubles as the
		/// "already fetched" check.
		/// </summary>
		private UI_Tick _tickResultsBonusGems = null;
		private UI_Tick _tickResultsGemsEarned = null;
		private UI_Tick _tickResultsTotalGems = null;
		
		/// <summary>
		/// Set by other code; the turn-banner and info-text callbacks read it to choose the tie
		/// countdown message.
		/// </summary>
		public int turnUntilTie { get; set; }
		
		private void Start()
		{
			_game = CheckerManager.instance;
		}
		
		private void Update()
		{
			// Each bubble timer counts down only while positive and triggers its hide tween on the
			// frame it reaches zero. For example, 0.02 left with a deltaTime of 0.033 gives
			// -0.013, so the tween plays; on the next frame the guard is false and it does not
			// play again.
			if (_emote1Timer > 0.0f)
			{
				if ((_emote1Timer -= Time.deltaTime) <= 0.0f)
				{
					UIUtils.PlayTweenGroup(gameObject, 101, true, true);
				}
			}
			if (_emote2Timer > 0.0f)
			{
				if ((_emote2Timer -= Time.deltaTime) <= 0.0f)
				{
					UIUtils.PlayTweenGroup(gameObject, 103, true, true);
				}
			}
			if (_chat1Timer > 0.0f)
			{
				if ((_chat1Timer -= Time.deltaTime) <= 0.0f)
				{
					UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut, true, true);
				}
			}
			if (_chat2Timer > 0.0f)
			{
				if ((_chat2Timer -= Time.deltaTime) <= 0.0f)
				{
					UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut, true, true);
				}
			}

			if (_game.gameState == CheckerManager.CheckersGameState.MyMove ||
			    _game.gameState == CheckerManager.CheckersGameState.WaitForOpponentsMove)
			{
				_currentTurnTimer -= Time.deltaTime;
				// The cast truncates toward zero, so the label rounds up. For example, 9.4 gives 1
				// + 9 = 10, 0.3 gives 1, -0.5 still gives 1, and only values at or below -1 give
				// 0.
				int ticks = Mathf.Max(0, (1 + (int) _currentTurnTimer));
				if (_myTurn)
				{
					// Comparing the previous frame's value with the current one shows the local
					// countdown only on the frame the time crosses 10 seconds.
					if (_lastTurnTimer > 10 && _currentTurnTimer <= 10)
					{
						CheckerAudio.PlayTimerPopUp();
						timerActive = true;
						obj_timerUI_opponent.SetActive(false);
						obj_timerUI_player.SetActive(true);
						UIUtils.PlayTweenGroup(obj_timerUI, 3004, true, true);
					}
					// The hurry-up warning fires once at the 5-second crossing. SetPlayerActive
					// stops the tween group it starts.
					if (_lastTurnTimer > 5 && _currentTurnTimer <= 5)
					{
						StartCoroutine(ShowInfoText(LocalizationChartData.GetString("27283")));
						CheckerAudio.PlayHurryUp();
						UIUtils.PlayTweenGroup(obj_timerUI, 9000, true, true);
					}

					string ticksAsString = ticks.ToString();
					// A tick sounds only in the last 10 seconds, and only when the whole-second
					// digit actually changes from what the label shows.
					if (_currentTurnTimer <= 10 && ticksAsString != lbl_timerUI_player.text)
					{
						CheckerAudio.PlayTimerTick();
					}
					lbl_timerUI_player.text = ticksAsString;

					_lastTurnTimer = _currentTurnTimer;
					// A timedOutTurns count of 3 is the case in which infoTweenComplete shows the
					// inactivity popup, so the turn is no longer forfeited here.
					if (_currentTurnTimer <= 0 && _game.timedOutTurns != 3)
					{
						CheckerAudio.PlayTimesUp();
						StartCoroutine(ShowInfoText(LocalizationChartData.GetString("27284")));
						UIUtils.PlayTweenGroup(obj_timerUI, 3004, true, true);
						
						_game.OnTimeRanOut();
					}
				}
				else if (timerActive)
				{
					string ticksAsString = ticks.ToString();
					if (ticksAsString != lbl_timerUI_opponent.text)
					{
						CheckerAudio.PlayTimerTick();
					}
					lbl_timerUI_opponent.text = ticksAsString;
					// Clearing timerActive here stops the opponent countdown, so the times-up
					// sound and tween fire only once per turn.
					if (_currentTurnTimer <= 0)
					{
						CheckerAudio.PlayTimesUp();
						UIUtils.PlayTweenGroup(obj_timerUI, 3005, true, true);
						timerActive = false;
					}
				}
				
				_lastTurnTimer = _currentTurnTimer;
			}
		}
		
		//============================================================
		//============================================================
		//============================================================
		# region button methods
		public void btnClicked_openInfoPopup()
		{
			pop_info.SetActive(true);
			UIUtils.PlayTweenGroup(pop_info, 7400, true, true);
			UIUtils.PlayTweenGroup(pop_howToPlay, 7001, true, true);
		}

		public void btnClicked_closeInfoPopup()
		{
			UIUtils.PlayTweenGroup(pop_howToPlay, 7000, true, true);
			UIUtils.PlayTweenGroup(pop_info, 7401, true, true);
		}
		
		/// <summary>
		/// Hides the X and the emote buttons while the quit prompt is open; the stay button
		/// restores them.
		/// </summary>
		public void btnClicked_eXitGame()
		{
			obj_xButton.SetActive(false);
			grp_player1ExpressionButtons.SetActive(false);
			pop_quitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(pop_quitConfirmation, 7300, true, true);
			// The quit prompt shows how many gems have been won so far.
			lbl_XXXTotalGemsEarnedNumber.text = _game.gemsWon.ToString();
		}
		
		public void btnClicked_quitConfirmation_quit()
		{
			_game.ExitGame();
		}

		public void btnClicked_timedOutTwice_close()
		{
			pop_timedOutTwice.SetActive(false);
		}

		public void btnClicked_gameOverInactivity_close()
		{
			pop_inactivityBoot.SetActive(false);
			// Stops InactiveExit, which would otherwise call this method again after its 5-second
			// wait, and stops any pending info text coroutines.
			StopAllCoroutines();
			_game.ExitGame();
		}
		
		public void btnClicked_quitConfirmation_stay()
		{
			obj_xButton.SetActive(true);
			grp_player1ExpressionButtons.SetActive(true);
			UIUtils.PlayTweenGroup(pop_quitConfirmation, 7301, true, true);
		}
		
		
		public void btnClicked_closeHowToPlay()
		{
			obj_xButton.SetActive(true);
			pop_howToPlay.SetActive(false);
			_game.OnHowToPlayClosed();
		}
		/// <summary>
		/// The local emote buttons all use player index 0, so SetEmote also sends the emote to the
		/// opponent.
		/// </summary>
		public void btnClicked_cryEmo()
		{
			SetEmote(0, EmoteType.cry);
		}
		public void btnClicked_grinEmo()
		{
			SetEmote(0, EmoteType.grin);
		}
		public void btnClicked_winkEmo()
		{
			SetEmote(0, EmoteType.wink);
		}
		public void btnClicked_laughEmo()
		{
			SetEmote(0, EmoteType.laugh);
		}
		
		public void btnClicked_closeResultsPopup()
		{
			UIUtils.PlayTweenGroup(pop_levelResultsWin, 7101, true, true);
			pop_levelResultsWin.SetActive(false);
			_game.HandleResultsClosed();
		}
		
		/// <summary>
		/// Resets the game through Cleanup, then goes through the how-to-play close path, which
		/// shows the X again and calls OnHowToPlayClosed.
		/// </summary>
		public void btnClicked_playAgain_yes()
		{
			pop_playAgain.SetActive(false);
			_game.Cleanup();
			btnClicked_closeHowToPlay();
		}
		
		public void btnClicked_playAgain_no()
		{
			_game.ExitGame();
		}
		
		# endregion
		//============================================================
		//============================================================
		//============================================================
		# region chat and emotion button methods
		public void player1Emote_tweenComplete()
		{
			spr_player1_cry.SetActive(false);
			spr_player1_grin.SetActive(false);
			spr_player1_wink.SetActive(false);
			spr_player1_openMouthSmile.SetActive(false);
			grp_player1ExpressionBubble.SetActive(false);
		}
		public void player2Emote_tweenComplete()
		{
			spr_player2_cry.SetActive(false);
			spr_player2_grin.SetActive(false);
			spr_player2_wink.SetActive(false);
			spr_player2_openMouthSmile.SetActive(false);
			grp_player2ExpressionBubble.SetActive(false);
		}
		#endregion
		//============================================================
		//============================================================
		//============================================================
		# region tween complete methods
		public void gameCompletePopupClose_tweenComplete()
		{
		}
		public void quitConfirmationPopupClose_tweenComplete()
		{
		}
		public void howToPlayPopupClose_tweenComplete()
		{
		}
		public void playAgainPopupClose_tweenComplete()
		{
		}
		
		/// <summary>
		/// Runs when a turn banner's tween ends. It hides both banners, then shows at most one
		/// follow-up: the tie countdown with the count when more than one turn is left, a separate
		/// message when exactly one is left, or otherwise the timed-out-twice popup, once per game,
		/// after two timeouts when it is the opponent's turn.
		/// </summary>
		public void TurnPopUp_tweenComplate()
		{
			if ( popText_yourTurn.activeSelf  )
				popText_yourTurn.SetActive(false);
			if ( popText_opponentTurn.activeSelf )
				popText_opponentTurn.SetActive(false);


			if (turnUntilTie > 1)
			{
				StartCoroutine(ShowInfoText(string.Format(LocalizationChartData.GetString("35078"), turnUntilTie.ToString())));
			}
			else if (turnUntilTie == 1)
			{
				StartCoroutine(ShowInfoText(LocalizationChartData.GetString("35077")));
			}
			else if (!_timeOutWarningShown && _game.timedOutTurns == 2 && _game.gameState == CheckerManager.CheckersGameState.WaitForOpponentsMove)
			{
				_timeOutWarningShown = true;
				pop_timedOutTwice.SetActive(true);
			}
		}
		
		/// <summary>
		/// Runs when an info text tween ends. Three timeouts show the inactivity popup and start a
		/// 5-second automatic exit.
		/// </summary>
		public void infoTweenComplete()
		{
			if ( turnUntilTie >= 1 && _game.timedOutTurns == 2 && _game.gameState == CheckerManager.CheckersGameState.WaitForOpponentsMove)
			{
				pop_timedOutTwice.SetActive(true);
			}
			else if (_game.timedOutTurns == 3)
			{
				pop_inactivityBoot.SetActive(true);
				StartCoroutine(InactiveExit());
			}
		}

		/// <summary>
		/// Closes the game automatically after the popup has been on screen for 5 seconds, unless
		/// the close button ends it sooner.
		/// </summary>
		private IEnumerator InactiveExit()
		{
			yield return new WaitForSeconds(5);
			btnClicked_gameOverInactivity_close();
		}
		
		# endregion
		//============================================================
		//============================================================
		//============================================================
		# region GAMEPLAY methods
		public void SetEmote(int playerIndex, EmoteType emoteType)
		{
			// Index 0 is the local player and index 1 is the opponent. Only index 0 sends a
			// network message, so showing the opponent's emote through index 1 sends nothing back.
			switch (playerIndex)
			{
				case 0:
					// The entrance tween plays only when no emote is showing. A repeat within 5
					// seconds only swaps the sprite and restarts the timer.
					if (_emote1Timer <= 0f)
					{
						CheckerAudio.PlayEmotePopup();
						grp_player1ExpressionBubble.SetActive(true);
						UIUtils.PlayTweenGroup(grp_player1ExpressionBubble, 100, true, true);
					}
					// no double chat bubbles
					if (_chat1Timer > 0.0f)
					{
						_chat1Timer = 0.0f;
						UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut, true, true);
					}
					// Each call restarts the 5-second display time, which Update counts down
					// before playing the exit tween.
					_emote1Timer = 5.0f;
					spr_player1_cry.SetActive(emoteType == EmoteType.cry);
					spr_player1_grin.SetActive(emoteType == EmoteType.grin);
					spr_player1_wink.SetActive(emoteType == EmoteType.wink);
					spr_player1_openMouthSmile.SetActive(emoteType == EmoteType.laugh);
					// The emote goes out as its enum name, for example "wink".
					MinigameXtHandler.SendMessage(_game.miniGameID, new[] {"emote", emoteType.ToString()});
					break;
				
				case 1:
					if (_emote2Timer <= 0f)
					{
						CheckerAudio.PlayEmotePopup();
						grp_player2ExpressionBubble.SetActive(true);
						UIUtils.PlayTweenGroup(grp_player2ExpressionBubble, 102, true, true);
					}
					// no double chat bubbles
					if (_chat2Timer > 0.0f)
					{
						_chat2Timer = 0.0f;
						UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut, true, true);
					}
					_emote2Timer = 5.0f;
					spr_player2_cry.SetActive(emoteType == EmoteType.cry);
					spr_player2_grin.SetActive(emoteType == EmoteType.grin);
					spr_player2_wink.SetActive(emoteType == EmoteType.wink);
					spr_player2_openMouthSmile.SetActive(emoteType == EmoteType.laugh);
					break;
			}
		}
		
		
		/// <summary>
		/// Opens the choice buttons when they are closed and inactive, and plays the out tween when
		/// they are active. Both SendChat and a tap on the chat button go through here.
		/// </summary>
		public void ToggleChatChoices()
		{
			if (!_chatChoicesOpen && !obj_player1_chatOptionsButtons.activeInHierarchy)
			{
				_chatChoicesOpen = true;
				obj_player1_chatOptionsButtons.SetActive(true);
				UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenIn, true, true);
			}
			else if (obj_player1_chatOptionsButtons.activeInHierarchy)
			{
				_chatChoicesOpen = false;
				UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenOut, true, true);
			}
		}
		
		
		
		public void SendChat1()
		{
			SendChat(0);
		}
		
		public void SendChat2()
		{
			SendChat(1);
		}
		
		public void SendChat3()
		{
			SendChat(2);
		}
		
		public void SendChat4()
		{
			SendChat(3);
		}
		
		/// <summary>
		/// Does nothing unless the choices were opened. Otherwise it closes them, shows the bubble
		/// locally, and sends the chosen index as a string, for example "2" for SendChat3.
		/// </summary>
		private void SendChat(int chatIndex)
		{
			if (_chatChoicesOpen)
			{
				ToggleChatChoices();
				
				SetChat(0, chatIndex);
				MinigameXtHandler.SendMessage(_game.miniGameID, new[] {"chat", chatIndex.ToString()});
			}
		}

		public void SetChat(int playerIndex, int chatIndex)
		{
			switch (playerIndex)
			{
				case 0:
					// The entrance tween plays only when no chat bubble is showing. A new chat
					// within 5 seconds only swaps the text group.
					if (_chat1Timer <= 0f)
					{
						CheckerAudio.PlayEmotePopup();
						UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenIn, true, true);
					}
					// no double emotions
					if (_emote1Timer > 0.0f)
					{
						UIUtils.PlayTweenGroup(gameObject, 101, true, true);
						_emote1Timer = 0.0f;
					}	
					_chat1Timer = 5.0f;
					// Exactly one group, the one whose index matches chatIndex, is shown. An index
					// outside the list leaves all groups hidden.
					for (int i = 0; i < player1ChatGroups.Count; i++)
					{
						player1ChatGroups[i].SetActive(i == chatIndex);
					}
					break;
					
				case 1:
					if (_chat2Timer <= 0f)
					{
						CheckerAudio.PlayEmotePopup();
						UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenIn, true, true);
					}
					// no double emotions
					if (_emote2Timer > 0.0f)
					{
						UIUtils.PlayTweenGroup(gameObject, 103, true, true);
						_emote2Timer = 0.0f;
					}	
					_chat2Timer = 5.0f;
					for (int i = 0; i < player2ChatGroups.Count; i++)
					{
						player2ChatGroups[i].SetActive(i == chatIndex);
					}
					break;
			}
		}

		public void ShowWaitingForPlayer()
		{
			popText_waitingForPlayer.SetActive(true);
		}

		public void HideWaitingForPlayer()
		{
			popText_waitingForPlayer.SetActive(false);
		}

		/// <summary>
		/// Starts a turn. Both timer values reset to the manager's turnTime, so the threshold
		/// crossings in Update can fire again. The hurry-up tween from the previous turn is
		/// stopped.
		/// </summary>
		public void SetPlayerActive(bool inMe)
		{
			_myTurn = inMe;
			_lastTurnTimer = _currentTurnTimer = _game.turnTime;
			
			UIUtils.StopTweenGroup(obj_timerUI, 9000, true);

			if (inMe)
			{
				CheckerAudio.PlayPopUpPlayerName();
				grp_player1_name_Inactive.SetActive(false);
				grp_player1_name_Active.SetActive(true);
				grp_player2_name_Inactive.SetActive(true);
				grp_player2_name_Active.SetActive(false);
				popText_yourTurn.SetActive(true);
				UIUtils.PlayTweenGroup(popText_yourTurn, 8, true, true);
				// On the local turn the countdown stays hidden until Update sees the time cross 10
				// seconds.
				timerActive = false;
			}
			else
			{
				grp_player1_name_Inactive.SetActive(true);
				grp_player1_name_Active.SetActive(false);
				grp_player2_name_Inactive.SetActive(false);
				grp_player2_name_Active.SetActive(true);
				popText_opponentTurn.SetActive(true);
				UIUtils.PlayTweenGroup(popText_opponentTurn, 8, true, true);
				// On the opponent's turn the countdown is shown for the whole turn, not only the
				// last 10 seconds.
				timerActive = true;
				CheckerAudio.PlayTimerPopUp();
				UIUtils.PlayTweenGroup(obj_timerUI, 3004, true, true);
				obj_timerUI_opponent.SetActive(true);
				obj_timerUI_player.SetActive(false);
			}
		}
		
		public void SetPlayerUI(string inMyName, string inOpponentName)
		{
			_opponentName = inOpponentName;
			// The same localized format is filled with each name for the two turn banners. The
			// plain names go to the active and inactive name labels.
			string fullName = string.Format(LocalizationChartData.GetString("19806"), inMyName);
			lbl_popText_yourTurn_back.text = lbl_popText_yourTurn_front.text = fullName;

			lbl_player1_name_Active_back.text = lbl_player1_name_Active_front.text = lbl_player1_name_Inactive.text = inMyName;

			fullName = string.Format(LocalizationChartData.GetString("19806"), inOpponentName);
			lbl_popText_opponentTurn_back.text = lbl_popText_opponentTurn_front.text = fullName;

			lbl_player2_name_Active_back.text = lbl_player2_name_Active_front.text = lbl_player2_name_Inactive.text = inOpponentName;
		}
		
		/// <summary>
		/// A coroutine, so callers must start it with StartCoroutine. It stops the music and
		/// announces the outcome, waits 2 seconds, then shows the results popup. Any condition
		/// other than SUCCESS gets the second header. The total tick counts to the sum of the two
		/// amounts, for example 30 + 10 = 40.
		/// </summary>
		public IEnumerator ShowResults(int inGemsWon,int inBonusGems)
		{
			obj_xButton.SetActive(false);
			UIUtils.PlayTweenGroup(grp_player1ExpressionButtons, 41, true, true);
			MiniGameAudioBase.StopMusic();

			if (_game.winCondition == EWinCondition.SUCCESS )
			{	
				CheckerAudio.PlayPlayerFirstPlace();
				StartCoroutine(ShowInfoText(LocalizationChartData.GetString("27455")));
			}
			else if(_game.winCondition == EWinCondition.FAILURE)
			{
				CheckerAudio.PlayPlayerSecondPlace();
				StartCoroutine(ShowInfoText(LocalizationChartData.GetString("27454")));

			}
			else 
			{
				CheckerAudio.PlayPlayerFirstPlace();
				StartCoroutine(ShowInfoText(LocalizationChartData.GetString("19800")));	
			}

			yield return new WaitForSeconds( 2f );

			if (!_tickResultsBonusGems)
			{
				_tickResultsGemsEarned = lbl_resultsPop_gemsEarned.GetComponent<UI_Tick>();
				_tickResultsBonusGems = lbl_resultsPop_bonusGems.GetComponent<UI_Tick>();
				_tickResultsTotalGems = lbl_resultsPop_totalGemsEarned.GetComponent<UI_Tick>();
			}
			pop_levelResultsWin.SetActive(true);
			UIUtils.PlayTweenGroup(pop_levelResultsWin, 7100, true, true);
			
			if (_game.winCondition == EWinCondition.SUCCESS )
			{
				lbl_resultsPop_header.text = LocalizationChartData.GetString("19072");
			}
			else 
			{
				lbl_resultsPop_header.text = LocalizationChartData.GetString("27423");
			}
			
			tickIt(_tickResultsGemsEarned, inGemsWon.ToString(),lbl_resultsPop_gemsEarned.text );
			tickIt(_tickResultsBonusGems, inBonusGems.ToString(), lbl_resultsPop_bonusGems.text);
			tickIt(_tickResultsTotalGems, (inGemsWon + inBonusGems).ToString(), lbl_resultsPop_totalGemsEarned.text);

			// Re-arms the once-per-game timed-out warning for the next round.
			_timeOutWarningShown = false;

		}

		public void ShowPointBurst(Vector3 inPos, int inPoints)
		{
			GemBreakerPointBurst newPointBurst = InstantiatePointBurst(pop_pointBurst, inPos);
			if (newPointBurst)
			{
				newPointBurst.ShowPointBurst(inPoints);
			}
		}
		
		
		/// <summary>
		/// Returns null if no prefab is set. Otherwise it parents the copy under the flashup's UI
		/// root, restores unit scale, gives it the board's game camera and shows it at the given
		/// world position.
		/// </summary>
		private GemBreakerPointBurst InstantiatePointBurst(GemBreakerPointBurst inBurstPrefab,  Vector3 inWorldPos)
		{
			if (inBurstPrefab == null) return null;
			
			GemBreakerPointBurst newBurst = Instantiate<GemBreakerPointBurst>(inBurstPrefab);
			
			if (newBurst)
			{
				GameObject newBurstObj = newBurst.gameObject;
				UILabel_Flashup burstLbl = newBurstObj.GetComponent<UILabel_Flashup>();
				
				if (burstLbl)
				{
					newBurstObj.transform.parent = burstLbl.uiRoot.transform;
					newBurstObj.transform.localScale = Vector3.one;
					burstLbl.gameCamera = _game.gameBoard.gameCamera;
					
					burstLbl.ShowFlashup(null, inWorldPos);
				}
			}
			return newBurst;
		}
		
		/// <summary>
		/// Restarts a UI_Tick counter with a new maximum. The text always comes from an int's
		/// ToString, so float.Parse receives a plain integer.
		/// </summary>
		private void tickIt(UI_Tick inTick, string inText,string inLblText)
		{
			inLblText = "00";
			inTick.enabled = false;
			inTick.m_max = float.Parse(inText);
			inTick.Reset();
			inTick.enabled = true;
		}
		
		public void ShowHowToPlay()
		{
			pop_howToPlay.SetActive(true);
			UIUtils.PlayTweenGroup(pop_howToPlay, 7000, true, true);
			UIUtils.PlayTweenGroup(piece_jamaa, 8888, true, true);
			UIUtils.PlayTweenGroup(piece_phantom, 8889, true, true);
		}

		/// <summary>
		/// Writes the text to both the front and back labels, shows it for 2 seconds, then hides
		/// it.
		/// </summary>
		private IEnumerator ShowInfoText(string inText)
		{
			lbl_popText_infoText_back.text = lbl_popText_infoText_front.text = inText;
			popText_infoText.SetActive(true);
			UIUtils.PlayTweenGroup(popText_infoText, 8, true, true);
			yield return new WaitForSeconds(2);
			popText_infoText.SetActive(false);
		}

		/// <summary>
		/// Uses the name stored by SetPlayerUI, so that method must run first.
		/// </summary>
		public IEnumerator ShowOtherPlayerLeft()
		{
			lbl_popText_playerHasLeft_back.text =
				lbl_popText_playerHasLeft_front.text = string.Format(LocalizationChartData.GetString("20365"), _opponentName);
			popText_playerHasLeft.SetActive(true);
			UIUtils.PlayTweenGroup(popText_playerHasLeft, 8, true, true);
			yield return new WaitForSeconds(2);
			popText_playerHasLeft.SetActive(false);
		}
		
		#endregion
		//============================================================
		//============================================================
		//============================================================	
	}
}
