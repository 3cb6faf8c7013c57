/*
 * Drives the two-player marbles HUD. It shows player names and color highlights, emote and chat
 * bubbles that hide after five seconds, a 20-second turn countdown with warnings and sounds, and
 * marble counters. It also runs the how-to-play, level select, quit, waiting, info text and
 * results popups. Start caches the game manager singleton, which the quit, close and send methods
 * use. SetEmote, SetChat and StartTurnTimer/EndTurnTimer set the timers, and Update is the only
 * place that counts them down. Local emotes and chats are shown in HUD slot 0 and sent through
 * MinigameXtHandler as numeric strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MiniGames.Marbles
{
	public class MarblesUIManager : MonoBehaviour
	{
		public GameObject group_newTimer;
		/// <summary>
		/// Both labels get the same number every frame. Which one is visible depends on a color
		/// index: 0 shows blue, anything else shows red.
		/// </summary>
		public UILabel lbl_newTimer_RED;
		public UILabel lbl_newTimer_BLU;

		/// <summary>
		/// Six marble icons per color per player, 24 in total. ResetUIForRematch plays
		/// marbles_TweenToZero on each of them.
		/// </summary>
		public GameObject obj_player1_red_01;
		public GameObject obj_player1_red_02;
		public GameObject obj_player1_red_03;
		public GameObject obj_player1_red_04;
		public GameObject obj_player1_red_05;
		public GameObject obj_player1_red_06;
		public GameObject obj_player1_blue_01;
		public GameObject obj_player1_blue_02;
		public GameObject obj_player1_blue_03;
		public GameObject obj_player1_blue_04;
		public GameObject obj_player1_blue_05;
		public GameObject obj_player1_blue_06;
		public GameObject obj_player2_red_01;
		public GameObject obj_player2_red_02;
		public GameObject obj_player2_red_03;
		public GameObject obj_player2_red_04;
		public GameObject obj_player2_red_05;
		public GameObject obj_player2_red_06;
		public GameObject obj_player2_blue_01;
		public GameObject obj_player2_blue_02;
		public GameObject obj_player2_blue_03;
		public GameObject obj_player2_blue_04;
		public GameObject obj_player2_blue_05;
		public GameObject obj_player2_blue_06;

		[Header("HUD")]
		public GameObject closeButton;	
        public PlayerHud player1Hud;		
		public GameObject groupChatChoices;
		/// <summary>
		/// Set only by ToggleChatChoices. SendChat does nothing unless this is true.
		/// </summary>
		private bool _chatChoicesOpen;
        public PlayerHud player2Hud;
		public GameObject player1Stool;
		public GameObject player2Stool;

		[Header("How To Play")]
		public GameObject howToPlay;
		public int tweenGroupHowToPlay;
        public GameObject howToPlay_iOS;
        public GameObject howToPlay_PCMAC;
		
		[Header("Quit Confirmation")]
		public GameObject popup_QuitConfirmation;
		
		[Header("Level Select")]
        public GameObject levelSelectWindow;
        public int tweenGroupLevelSelect;
		
		[Header("WaitingForPlayer")]
		public GameObject waitingForPlayer;
		public int tweenGroupWaitingForPlayer;

		[Header("Results")]
		public GameObject results;
		public UI_Tick resultsGemTick;
		public int tweenGroupResults;
		
		[Header("Info Text")]
		public GameObject info;
		public UILabel infoTextFront;
		public UILabel infoTextBack;
		public int tweenGroupInfoText;

		[Header("Player Turn Highlight")]
		public GameObject obj_player1ActiveGroup;
		public GameObject obj_player1ActiveRed;
		public GameObject obj_player1ActiveBlu;
		public GameObject obj_player2ActiveGroup;
		public GameObject obj_player2ActiveRed;
		public GameObject obj_player2ActiveBlu;

		/// <summary>
		/// Localization keys. The Show*Text methods resolve them with
		/// LocalizationChartData.GetString before display.
		/// </summary>
		[RootSelector("Ready Text", "LocalizationChartData", false, false)]
		public string readyTextDefID;
		[RootSelector("Winner Text", "LocalizationChartData", false, false)]
		public string winnerTextDefID;
		[RootSelector("Loser Text", "LocalizationChartData", false, false)]
		public string loserTextDefID;
		[RootSelector("Tie Text", "LocalizationChartData", false, false)]
		public string tieTextDefID;

		/// <summary>
		/// Assigned in Start. Quit, level, emote and chat methods use it without a null check, so
		/// they need Start to have run first.
		/// </summary>
		private MarblesGameManager _game;
		
		/// <summary>
		/// Seconds left before that player's emote or chat bubble hides. Any value above zero means
		/// the bubble is showing.
		/// </summary>
		private float _emote1Timer = 0f;
		private float _emote2Timer = 0f;
		private float _chat1Timer = 0f;
		private float _chat2Timer = 0f;
		
		/// <summary>
		/// Turn countdown in seconds. _lastTurnTimer holds the previous frame's value, so Update
		/// can catch a threshold crossing (for example 10.02 to 9.99) exactly once. A value of -1
		/// means no turn is running.
		/// </summary>
		private float _lastTurnTimer = 0;
		private float _currentTurnTimer = 0;
		private bool _isMyTurn;
		/// <summary>
		/// The local player's color index from SetPlayer1UI: 0 is blue, 1 is red.
		/// </summary>
		private int _myIndex;

		[Header("Marbles")]
		public int marbles_TweenToZero = 999999;
		public int chatChoicesTweenGroupOpen = 42;
		public int chatChoicesTweenGroupClose = 43;
		public int popup_QuitConfirmationTweenIn = 3;
		public int popup_QuitConfirmationTweenOut = 4;
		
		/// <summary>
		/// References for one player's HUD. player1Hud is the local player: SetTurn highlights it
		/// when isMyTurn is true, and the Send methods display into slot 0.
		/// </summary>
		[Serializable]
        public class PlayerHud {
	        public UILabel playerName_Red_Active;
            public UILabel playerName_Red_Inactive;
            public UILabel playerName_Blue_Active;
            public UILabel playerName_Blue_Inactive;
            /// <summary>
            /// Base tween group id. Zero-based marble n for this player uses marbleTweenGroup + n
            /// in ShowMarblesCollected.
            /// </summary>
            public int marbleTweenGroup;
            
            public GameObject emoteBubble;
            public GameObject emoteHeart;
            public GameObject emoteGrin;
            public GameObject emoteWink;
            public GameObject emoteLaugh;
                        
            public GameObject groupMarbles;
			public GameObject groupMarblesBlue;
			public GameObject groupMarblesRed;
			
			public GameObject chatBubbleGroup;
			public int chatBubbleGroupTweenIn = 100;
			/// <summary>
			/// Hides the chat bubble. Played when the chat timer runs out and when an emote
			/// replaces the chat.
			/// </summary>
			public int chatBubbleGrupTweenOut = 101;
			
			/// <summary>
			/// One object per chat message. SetChat activates only the entry whose position equals
			/// chatIndex.
			/// </summary>
			public List<GameObject> chatGroups = new List<GameObject>();
        }

        /// <summary>
        /// The numeric values match the strings the Send methods transmit ("0" to "3").
        /// </summary>
        public enum EmoteType
        {
	        heart = 0,
	        grin  = 1,
	        wink  = 2,
	        laugh = 3
        }
		
        public void btnClicked_LevelSelectLevel()
        {
	        levelSelectWindow.SetActive(false);

        }
		
		// Use this for initialization
		void Start()
		{
			_game = MiniGameBase<MarblesGameManager, PhantomBlastData>.instance;
		}
		
		// Update is called once per frame
		void Update()
		{			
			// Each bubble timer hides its bubble on the frame it reaches zero. Tween groups 101
			// and 104 on this object hide the player 1 and player 2 emote bubbles; SetChat plays
			// the same ids.
			if (_emote1Timer > 0f)
			{
				_emote1Timer -= Time.deltaTime;
				if (_emote1Timer <= 0f)
				{
					UIUtils.PlayTweenGroup(gameObject, 101);
				}
			}
            if (_emote2Timer > 0f)
			{
				_emote2Timer -= Time.deltaTime;
				if (_emote2Timer <= 0f)
				{
					UIUtils.PlayTweenGroup(gameObject, 104);
				}
			}
			if (_chat1Timer > 0f)
			{
				_chat1Timer -= Time.deltaTime;
				if (_chat1Timer <= 0f)
				{
					UIUtils.PlayTweenGroup(player1Hud.chatBubbleGroup, player1Hud.chatBubbleGrupTweenOut);
				}
			}
			if (_chat2Timer > 0f)
			{
				_chat2Timer -= Time.deltaTime;
				if (_chat2Timer <= 0f)
				{
					UIUtils.PlayTweenGroup(player2Hud.chatBubbleGroup, player2Hud.chatBubbleGrupTweenOut);
				}
			}	
			
			// The countdown runs only while positive. After it drops to zero or below it stops, so
			// the timeout block fires once, and EndTurnTimer's -1 also stops it.
			if (_currentTurnTimer > 0f)
			{
				_currentTurnTimer -= Time.deltaTime;
				
				if (_isMyTurn)
				{
					// On the local turn, the countdown label in the player's own color appears
					// only once ten seconds remain.
					if (_lastTurnTimer > 10f && _currentTurnTimer <= 10f)
					{
						UIUtils.PlayTweenGroup(gameObject, 73);
						
						if (_myIndex == 0)
						{
							SharedUtils.SetActiveUI(lbl_newTimer_BLU.gameObject, true);
						}
						else
						{
							SharedUtils.SetActiveUI(lbl_newTimer_RED.gameObject, true);
						}
					}
					// Crossing five seconds shows a warning info text from a fixed localization
					// key, with hurry-up and tick sounds.
					if (_lastTurnTimer > 5f && _currentTurnTimer <= 5f)
					{
						UIUtils.PlayTweenGroup(gameObject, 70);
						infoTextFront.text = LocalizationChartData.GetString("27283");
						infoTextBack.text = infoTextFront.text;
						SharedUtils.SetActiveUI(info, true);
						UIUtils.PlayTweenGroup(gameObject, 7);
						MarblesAudio.PlayHurryUp();
						MarblesAudio.PlayTimerTic();
					}
					
					// Ticks once per whole-second boundary in the last ten seconds. For example,
					// 9.02 to 8.98 ticks because the truncated value goes from 9 to 8, while 8.7
					// to 8.6 does not.
					if ((int)_lastTurnTimer != (int)_currentTurnTimer && _currentTurnTimer <= 10f)
					{
						MarblesAudio.PlayTimerTic();
					}

					// The display rounds up, so 9.3 s shows 10 and 0.2 s shows 1. On the final
					// frame, with for example -0.01 left, the cast gives 0 and the label shows 1.
					int intTimerValue = 1 + (int)_currentTurnTimer;
					
					if (_lastTurnTimer > 1f && _currentTurnTimer <= 1f)
					{
						MarblesAudio.PlayTimerUp();
					}
					
					lbl_newTimer_BLU.text = intTimerValue.ToString();
					lbl_newTimer_RED.text = intTimerValue.ToString();
					
					_lastTurnTimer = _currentTurnTimer;
					
					// Shows the times-up text and tells the game manager through OnTimeRanOut.
					// Only the local player's timeout reaches the manager.
					if (_currentTurnTimer <= 0f)
					{
						MarblesAudio.PlayTimesUp();
                        infoTextFront.text = LocalizationChartData.GetString("27284");
                        infoTextBack.text = infoTextFront.text;
                        SharedUtils.SetActiveUI(info, true);
                        UIUtils.PlayTweenGroup(gameObject, 7);
                        MiniGameBase<MarblesGameManager, PhantomBlastData>.instance.OnTimeRanOut();
					}
				}
				else
				{
					// On the opponent's turn only the ticks, the five-second tween and the label
					// run. There is no info text and no timeout call.
					if ((int)_lastTurnTimer != (int)_currentTurnTimer && _currentTurnTimer <= 10f)
					{
						MarblesAudio.PlayTimerTic();
					}
					
					if (_lastTurnTimer > 5f && _currentTurnTimer <= 5f)
					{
						UIUtils.PlayTweenGroup(gameObject, 70);
					}
					
					int intTimerValue = 1 + (int)_currentTurnTimer;
					lbl_newTimer_BLU.text = intTimerValue.ToString();
					lbl_newTimer_RED.text = intTimerValue.ToString();

					_lastTurnTimer = _currentTurnTimer;
				}
			}
		}
		
		public void BtnClicked_TryClose()
		{
			ShowQuitConfirmation();
		}
		
		public void ShowQuitConfirmation()
		{
			popup_QuitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn);
		}
		
		/// <summary>
		/// Plays the out tween without calling SetActive(false) here.
		/// </summary>
		public void HideQuitConfirmation()
		{
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut);
		}
		
		public void BtnClicked_QuitConfirmationYes()
		{
			_game.ExitGame();
		}
		
		/// <summary>
		/// Unpauses only if the game is paused, then hides the popup.
		/// </summary>
		public void BtnClicked_QuitConfirmationNo()
		{
			if (_game.IsPaused())
			{
				_game.UnPause();
			}

			HideQuitConfirmation();
		}
		
		public void BtnClicked_CloseHowToPlay()
		{
			// The bool cast is Unity's object test, so unassigned or destroyed references are
			// skipped.
			if ((bool)howToPlay)
			{
				howToPlay.SetActive(false);
			}

            if ((bool)_game)
            {
	            _game.OnHowToPlayClosed();
            }
		}
        
        public void PlayMarbleShot()
        {
	        MarblesAudio.PlayMarbleShot();
        }
        
        public void PlayMarbleCollision()
        {
	        MarblesAudio.PlayMarbleHit();
        }
        
        public void PlayArrowPull()
        {
	        MarblesAudio.PlayArrowPull();
        }
        
		/// <summary>
		/// Hides the panel before telling the game manager it was closed.
		/// </summary>
		public void BtnClicked_CloseResults()
		{
			HideResults();

			if ((bool)_game)
			{
				_game.OnResultsClosed();
			}
		}
		
		public void HideCloseButton()
		{
			if ((bool)closeButton)
			{
				closeButton.SetActive(false);
			}
		}

		/// <summary>
		/// Records the local color index and writes the name into both labels of that color. It
		/// shows the inactive label, hides all others and enables that color's marble group. It
		/// never disables the other color's marble group.
		/// </summary>
		public void SetPlayer1UI(string inName, int playerIndex)
		{
            if (playerIndex == 0)
            {
	            _myIndex = 0;
	            
	            SetLabel(player1Hud.playerName_Blue_Active, inName);
	            SetLabel(player1Hud.playerName_Blue_Inactive, inName);
	            
	            player1Hud.playerName_Blue_Inactive.gameObject.SetActive(true);
	            player1Hud.playerName_Blue_Active.gameObject.SetActive(false);
	            player1Hud.playerName_Red_Inactive.gameObject.SetActive(false);
	            player1Hud.playerName_Red_Active.gameObject.SetActive(false);
	            
	            player1Hud.groupMarblesBlue.SetActive(true);
            }
            else
            {
	            _myIndex = 1;

	            SetLabel(player1Hud.playerName_Red_Active, inName);
	            SetLabel(player1Hud.playerName_Red_Inactive, inName);

	            player1Hud.playerName_Red_Inactive.gameObject.SetActive(true);
	            player1Hud.playerName_Red_Active.gameObject.SetActive(false);
	            player1Hud.playerName_Blue_Inactive.gameObject.SetActive(false);
	            player1Hud.playerName_Blue_Active.gameObject.SetActive(false);

	            player1Hud.groupMarblesRed.SetActive(true);
            }
		}

		/// <summary>
		/// Same as SetPlayer1UI but for the opponent's HUD, and it leaves _myIndex untouched.
		/// </summary>
		public void SetPlayer2UI(string inName, int playerIndex)
		{
			if (playerIndex == 0)
			{
				SetLabel(player2Hud.playerName_Blue_Active, inName);
				SetLabel(player2Hud.playerName_Blue_Inactive, inName);

				player2Hud.playerName_Blue_Inactive.gameObject.SetActive(true);
				player2Hud.playerName_Blue_Active.gameObject.SetActive(false);
				player2Hud.playerName_Red_Inactive.gameObject.SetActive(false);
				player2Hud.playerName_Red_Active.gameObject.SetActive(false);

				player2Hud.groupMarblesBlue.SetActive(true);
			}
			else
                {
	            SetLabel(player2Hud.playerName_Red_Active, inName);
	            SetLabel(player2Hud.playerName_Red_Inactive, inName);

	            player2Hud.playerName_Red_Inactive.gameObject.SetActive(true);
	            player2Hud.playerName_Red_Active.gameObject.SetActive(false);
	            player2Hud.playerName_Blue_Inactive.gameObject.SetActive(false);
	            player2Hud.playerName_Blue_Active.gameObject.SetActive(false);

				player2Hud.groupMarblesRed.SetActive(true);
			}
		}

		/// <summary>
		/// playerNumber 0 picks player1Hud and any other value picks player2Hud. playerInfoIndex 0
		/// means blue, otherwise red. Exactly one of that color's two labels ends up visible.
		/// </summary>
		public void SetPlayerActive(int playerNumber, int playerInfoIndex, bool active)
		{
            PlayerHud playerHud;
			if (playerNumber == 0)
			{
                playerHud = player1Hud;
			}
			else
			{
                playerHud = player2Hud;
			}

            if (playerInfoIndex == 0)
			{
				playerHud.playerName_Blue_Active.gameObject.SetActive(active);
				playerHud.playerName_Blue_Inactive.gameObject.SetActive(!active);
			}
			else
			{
				playerHud.playerName_Red_Active.gameObject.SetActive(active);
				playerHud.playerName_Red_Inactive.gameObject.SetActive(!active);
			}
		}
		
		/// <summary>
		/// Gains play one tween group per new marble. For example, with base 10, already 2 and
		/// collected 3, groups 12, 13 and 14 play. Losses walk downward: already 4 and collected -2
		/// give j = 3 then 2, and the matching tweeners are snapped small instead of tweened. Zero
		/// does nothing.
		/// </summary>
		public void ShowMarblesCollected(int playerIndex, int marblesCollected, int marblesAlreadyCollected)
		{
			int tweenGroupBase;
			if (playerIndex == 0)
			{
				tweenGroupBase = player1Hud.marbleTweenGroup;
			}
			else
			{
				tweenGroupBase = player2Hud.marbleTweenGroup;
			}
			
			if (marblesCollected > 0)
			{
				for (int i = marblesAlreadyCollected; i < (marblesAlreadyCollected + marblesCollected); i++)
				{
					UIUtils.PlayTweenGroup(gameObject, tweenGroupBase + i);
				}
			}
			else if (marblesCollected < 0)
			{
				for (int j = marblesAlreadyCollected - 1; j >= marblesAlreadyCollected + marblesCollected; j--)
				{
					// Every child tweener is fetched again on each pass of j, and every tweener in
					// the group is matched.
					UITweener[] children = gameObject.GetComponentsInChildren<UITweener>();
					foreach (UITweener tweener in children)
					{
						if (tweener.tweenGroup == (tweenGroupBase + j))
						{
							tweener.transform.localScale = new Vector3(0.0001f, 0.0001f, 1f);
						}
					}
				}
			}
		}
		
		public void SetLabel(UILabel inLabel, string inText)
		{
			if ((bool)inLabel)
			{
				inLabel.text = inText;
			}
		}
		
		public void SetPlayerWinning(int inPlayerIndex)
		{
		}
		
		public void ShowHowToPlay()
		{
			if ((bool)howToPlay)
			{
				howToPlay.SetActive(true);
				UIUtils.PlayTweenGroup(howToPlay, tweenGroupHowToPlay);
			}
		}
        
        public void ShowLevelSelect()
        {
	        levelSelectWindow.SetActive(true);
			UIUtils.PlayTweenGroup(levelSelectWindow.gameObject, tweenGroupLevelSelect);
			MarblesAudio.PlayLevelSelectPopup();
        }
		
		/// <summary>
		/// Each Show*Text method resolves its key, shows it through ShowInfoText and plays a sound.
		/// </summary>
		public void ShowReadyText()
		{
			string readyText = LocalizationChartData.GetString(readyTextDefID);
			ShowInfoText(readyText);
			MarblesAudio.PlayReadText();
		}
		
		public void ShowWinnerText()
		{
			string winnerText = LocalizationChartData.GetString(winnerTextDefID);
			ShowInfoText(winnerText);
			MarblesAudio.PlayPlacementText();
		}
		
		public void ShowLoserText()
		{
			string loserText = LocalizationChartData.GetString(loserTextDefID);
			ShowInfoText(loserText);
			MarblesAudio.PlayPlacementText();
		}
		
		public void ShowTieText()
		{
			string tieText = LocalizationChartData.GetString(tieTextDefID);
			ShowInfoText(tieText);
			MarblesAudio.PlayPlacementText();
		}

		/// <summary>
		/// Front and back labels always get the same text. Nothing happens if info is unassigned.
		/// </summary>
		public void ShowInfoText(string inText)
		{
			if ((bool)info)
			{
				infoTextFront.text = inText;
				infoTextBack.text = inText;
				info.SetActive(true);
				UIUtils.PlayTweenGroup(info, tweenGroupInfoText);
			}
		}

		public void ShowWaitingForPlayer()
		{
			MarblesAudio.PlayPlayerEnter();
			
			if ((bool)waitingForPlayer)
			{
				waitingForPlayer.SetActive(true);
				UIUtils.PlayTweenGroup(waitingForPlayer, tweenGroupWaitingForPlayer);
			}
			
			// Tween group 650 plays on this object and on both stools.
			UIUtils.PlayTweenGroup(gameObject, 650);
			UIUtils.PlayTweenGroup(player1Stool, 650);
			UIUtils.PlayTweenGroup(player2Stool, 650);
		}
		
		public void HideWaitingForPlayer()
		{
			if ((bool)waitingForPlayer)
			{
				waitingForPlayer.SetActive(false);
			}
		}
		
        /// <summary>
        /// Shows the emote locally in slot 0, then sends its EmoteType value as a string. SendGrin,
        /// SendWink and SendLaugh follow the same pattern.
        /// </summary>
        public void SendHeart()
        {
           EmoteType emoteType = EmoteType.heart;
			
			SetEmote(0, emoteType);
			
			MinigameXtHandler.SendMessage(_game.miniGameID, "emote", "0");
        }
        
        public void SendGrin()
        {
           EmoteType emoteType = EmoteType.grin;
			
			SetEmote(0, emoteType);

			MinigameXtHandler.SendMessage(_game.miniGameID, "emote", "1");
        }
        
        public void SendWink()
        {
           EmoteType emoteType = EmoteType.wink;
			
			SetEmote(0, emoteType);

			MinigameXtHandler.SendMessage(_game.miniGameID, "emote", "2");
        }
        
        public void SendLaugh()
        {
           EmoteType emoteType = EmoteType.laugh;
			
			SetEmote(0, emoteType);

			MinigameXtHandler.SendMessage(_game.miniGameID, "emote", "3");
        }
        
        /// <summary>
        /// If the bubble is hidden (timer at or below zero), it pops in with tween 100 or 103.
        /// Otherwise only the icon changes, with a select sound. Any chat bubble for that player is
        /// closed and its timer cleared, so emote and chat never show together. The timer restarts
        /// at five seconds, so each new emote extends the display. Exactly one icon stays active.
        /// Indexes other than 0 and 1 are ignored.
        /// </summary>
        public void SetEmote(int playerIndex, EmoteType emoteType)
		{
			switch (playerIndex)
			{
				case 0:
					if (_emote1Timer <= 0f)
					{
						MarblesAudio.PlayEmotePopup();
						player1Hud.emoteBubble.SetActive(true);
						UIUtils.PlayTweenGroup(gameObject, 100);
					}
					else
					{
						MarblesAudio.PlayEmoteSelect();
					}
					
					if (_chat1Timer > 0f)
					{
						_chat1Timer = 0f;
						UIUtils.PlayTweenGroup(player1Hud.chatBubbleGroup, player1Hud.chatBubbleGrupTweenOut);
					}
					
					_emote1Timer = 5f;
					player1Hud.emoteHeart.SetActive((emoteType == EmoteType.heart));
					player1Hud.emoteGrin.SetActive((emoteType == EmoteType.grin));
					player1Hud.emoteWink.SetActive((emoteType == EmoteType.wink));
					player1Hud.emoteLaugh.SetActive((emoteType == EmoteType.laugh));
					
					break;
				case 1:
					if (_emote2Timer <= 0f)
					{
						MarblesAudio.PlayEmotePopup();
						player2Hud.emoteBubble.SetActive(true);
						UIUtils.PlayTweenGroup(gameObject, 103);
					}
					else
					{
						MarblesAudio.PlayEmoteSelect();
					}
					
					if (_chat2Timer > 0f)
					{
						_chat2Timer = 0f;
						UIUtils.PlayTweenGroup(player2Hud.chatBubbleGroup, player2Hud.chatBubbleGrupTweenOut);
					}
					
					_emote2Timer = 5f;
					player2Hud.emoteHeart.SetActive((emoteType == EmoteType.heart));
					player2Hud.emoteGrin.SetActive((emoteType == EmoteType.grin));
					player2Hud.emoteWink.SetActive((emoteType == EmoteType.wink));
					player2Hud.emoteLaugh.SetActive((emoteType == EmoteType.laugh));
				
					break;
			}
		}
		
		/// <summary>
		/// Opens only when the flag is false and the group is not active in the hierarchy. That
		/// also fails if a parent is inactive. Closes whenever the group is active in the
		/// hierarchy; the close path only plays a tween.
		/// </summary>
		public void ToggleChatChoices()
		{
			if ((!_chatChoicesOpen) && (!groupChatChoices.activeInHierarchy))
			{
				_chatChoicesOpen = true;
				groupChatChoices.SetActive(true);
				UIUtils.PlayTweenGroup(groupChatChoices, chatChoicesTweenGroupOpen);
			}
			else if (groupChatChoices.activeInHierarchy)
			{
				_chatChoicesOpen = false;
				UIUtils.PlayTweenGroup(groupChatChoices, chatChoicesTweenGroupClose);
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
		/// Ignored unless the choices are open. It closes them, shows the chat locally in slot 0,
		/// then sends the index.
		/// </summary>
		private void SendChat(int chatIndex)
		{
			if (_chatChoicesOpen)
			{
				ToggleChatChoices();
				SetChat(0, chatIndex);
				MinigameXtHandler.SendMessage(_game.miniGameID, "chat", chatIndex.ToString());
			}
		}
		
		/// <summary>
		/// Mirrors SetEmote. A fresh bubble tweens in, any emote bubble is closed, and the timer
		/// resets to five seconds. A chatIndex outside the list hides every chat group.
		/// </summary>
		public void SetChat(int playerIndex, int chatIndex)
		{
			switch (playerIndex)
			{
			case 0:
				if (_chat1Timer <= 0f)
				{
					UIUtils.PlayTweenGroup(player1Hud.chatBubbleGroup, player1Hud.chatBubbleGroupTweenIn);
				}
				
				if (_emote1Timer > 0f)
				{
					_emote1Timer = 0f;
					UIUtils.PlayTweenGroup(gameObject, 101);
				}
				
				_chat1Timer = 5f;
				
				for (int i = 0; i < player1Hud.chatGroups.Count; i++)
				{
					player1Hud.chatGroups[i].SetActive((i == chatIndex));	
				}
				
				break;
			case 1:
				if (_chat2Timer <= 0f)
				{
					UIUtils.PlayTweenGroup(player2Hud.chatBubbleGroup, player2Hud.chatBubbleGroupTweenIn);
				}
				
				if (_emote2Timer > 0f)
				{
					_emote2Timer = 0f;
					UIUtils.PlayTweenGroup(gameObject, 104);
				}
				
				_chat2Timer = 5f;
				
				for (int i = 0; i < player2Hud.chatGroups.Count; i++)
				{
					player2Hud.chatGroups[i].SetActive((i == chatIndex));
				}
				
				break;
			}
		}
		
		/// <summary>
		/// Starts the timer, then shows the highlight. isMyTurn picks the player 1 or player 2
		/// group, and playerIndex picks blue (0) or red. Earlier highlights are cleared only by
		/// EndTurn.
		/// </summary>
		public void SetTurn(int playerIndex, bool isMyTurn)
		{
			StartTurnTimer(playerIndex, isMyTurn);
			
			if (isMyTurn)
			{
				obj_player1ActiveGroup.SetActive(true);
				
				if (playerIndex == 0)
				{
					obj_player1ActiveBlu.SetActive(true);
				}
				else
				{
					obj_player1ActiveRed.SetActive(true);
				}
			}
			else
			{
				obj_player2ActiveGroup.SetActive(true);
				
				if (playerIndex == 0)
				{
					obj_player2ActiveBlu.SetActive(true);
				}
				else
				{
					obj_player2ActiveRed.SetActive(true);
				}
			}
		}
		
		/// <summary>
		/// Stops the timer first, then hides all six highlight objects.
		/// </summary>
		public void EndTurn()
		{
			EndTurnTimer();

			obj_player1ActiveGroup.SetActive(false);
			obj_player1ActiveBlu.SetActive(false);
			obj_player1ActiveRed.SetActive(false);
			
			obj_player2ActiveGroup.SetActive(false);
			obj_player2ActiveBlu.SetActive(false);
			obj_player2ActiveRed.SetActive(false);
		}

		/// <summary>
		/// Both values start at 20, so no threshold check fires on the first frame. On the
		/// opponent's turn the label appears at once with tweens 4 and 73. On the local turn,
		/// Update shows it at ten seconds.
		/// </summary>
		private void StartTurnTimer(int playerIndex, bool isMyTurn)
		{
			_isMyTurn = isMyTurn;
			_lastTurnTimer = 20;
			_currentTurnTimer = 20;

			if (!isMyTurn)
			{
				if (playerIndex == 0)
				{
					SharedUtils.SetActiveUI(lbl_newTimer_BLU.gameObject, true);
				}
				else
				{
					SharedUtils.SetActiveUI(lbl_newTimer_RED.gameObject, true);
				}

				UIUtils.PlayTweenGroup(gameObject, 4);
				UIUtils.PlayTweenGroup(gameObject, 73);
			}
		}
		
		private void EndTurnTimer()
		{
			
			// Plays tween 74 and stops tween 70 when the countdown got to ten seconds or below, or
			// when it was the opponent's turn.
			if (_lastTurnTimer <= 10 || _isMyTurn == false)
			{
				UIUtils.StopTweenGroup(gameObject, 70);
				UIUtils.PlayTweenGroup(gameObject, 74);
			}

			// Setting -1 stops Update's countdown block until the next StartTurnTimer.
			_lastTurnTimer = -1f;
			_currentTurnTimer = -1f;
				
			SharedUtils.SetActiveUI(lbl_newTimer_BLU.gameObject, false);
			SharedUtils.SetActiveUI(lbl_newTimer_RED.gameObject, false);
		}

		/// <summary>
		/// Sets the gem tick range from 0 to the gems won and calls Reset before the panel is
		/// activated and tweened.
		/// </summary>
		public void ShowResults(int inGemsWon)
		{
			if ((bool)results)
			{
				if ((bool)resultsGemTick)
				{
					resultsGemTick.m_min = 0f;
					resultsGemTick.m_max = inGemsWon;
					resultsGemTick.Reset();
				}
				results.SetActive(true);
				UIUtils.PlayTweenGroup(results, tweenGroupResults);
			}
		}
		
		public void HideResults()
		{
			if ((bool)results)
			{
				results.SetActive(false);
			}
		}
		
		/// <summary>
		/// Plays marbles_TweenToZero on all 24 marble icons of both players and both colors.
		/// </summary>
		public void ResetUIForRematch()
		{
			UIUtils.PlayTweenGroup(obj_player1_red_01, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_red_02, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_red_03, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_red_04, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_red_05, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_red_06, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_red_01, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_red_02, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_red_03, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_red_04, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_red_05, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_red_06, marbles_TweenToZero);

			UIUtils.PlayTweenGroup(obj_player1_blue_01, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_blue_02, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_blue_03, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_blue_04, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_blue_05, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player1_blue_06, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_blue_01, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_blue_02, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_blue_03, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_blue_04, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_blue_05, marbles_TweenToZero);
			UIUtils.PlayTweenGroup(obj_player2_blue_06, marbles_TweenToZero);
		}
	}
}
