/*
 * Runs the on-screen interface of the Four Gem two-player minigame: turn banners, the end-game
 * popup, quit confirmation, the how-to-play panel, timer warnings, and timed chat and emote
 * bubbles. Start fetches the shared game manager and resets the panels. After that, most handlers
 * either toggle UI groups and play tween groups, or call back into the manager and send messages
 * through MinigameXtHandler. Four float timers, counted down in Update, decide when each player's
 * chat or emote bubble is tweened out, and a player's chat and emote bubbles cancel each other.
 * Player index 0 is the local player, as the send methods show, and index 1 is the other player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.FourGem
{
    public class FourGemUIManager : MonoBehaviour
    {
        public UIRoot              uiRoot;
        public Camera              uiCamera;
        public UIButton            closeButton;

        /// <summary>
        /// Set in Start, so every method that uses the game manager needs Start to have run first.
        /// </summary>
        private FourGemGameManager _game;

        [Header("Quit Confirmation")]
        public GameObject popup_QuitConfirmation;
        /// <summary>
        /// Tween group ids played on the quit popup to show it and to hide it.
        /// </summary>
        public int        popup_QuitConfirmationTweenIn  = 3;
        public int        popup_QuitConfirmationTweenOut = 4;

        [Header("chat feature objects")]
        public GameObject obj_player1_chatBubble;
        /// <summary>
        /// Tween group ids are stored as uint and cast to int at each PlayTweenGroup call.
        /// </summary>
        public uint player1_chatBubble_tweenIn  = 110;
        public uint player1_chatBubble_tweenOut = 111;

        /// <summary>
        /// Each entry holds one canned chat message. SetChat turns on the entry whose position
        /// equals the chat index and turns off all the others.
        /// </summary>
        public List<GameObject> player1ChatGroups = new List<GameObject>();

        public GameObject obj_player2_chatBubble;
        public uint       player2_chatBubble_tweenIn  = 110;
        public uint       player2_chatBubble_tweenOut = 111;

        public List<GameObject> player2ChatGroups = new List<GameObject>();

        public GameObject obj_player1_chatOptionsButtons;
        public UIButton   btn_player1_chatOption1;
        public UIButton   btn_player1_chatOption2;
        public UIButton   btn_player1_chatOption3;
        public UIButton   btn_player1_chatOption4;

        /// <summary>
        /// Tween group ids played on the local chat option buttons when ToggleChatChoices opens or
        /// closes them.
        /// </summary>
        public uint chatOptionsButtons_tweenIn  = 42;
        public uint chatOptionsButtons_tweenOut = 43;

        [Header("expression feature objects")]
        public GameObject grp_player1ExpressionButtons;
        public GameObject grp_player1ExpressionBubble;
        public GameObject spr_player1_cry;
        public GameObject spr_player1_grin;
        public GameObject spr_player1_wink;
        public GameObject spr_player1_openMouthSmile;

        public GameObject grp_player2ExpressionBubble;
        public GameObject spr_player2_cry;
        public GameObject spr_player2_grin;
        public GameObject spr_player2_wink;
        public GameObject spr_player2_openMouthSmile;

        public UILabel    labelPlayer1;
        public UILabel    labelPlayer2;
        public UILabel    labelPlayer1TurnFG;
        public UILabel    labelPlayer1TurnBG;
        public UILabel    labelPlayer2TurnFG;
        public UILabel    labelPlayer3TurnBG;

        public GameObject groupPlayerLeftGame;
        public UILabel    labelPlayerLeftGameFG;
        public UILabel    labelPlayerLeftGameBG;

        public UILabel    labelRoundResult;
        public UILabel    labelGemsEarned;
        public UILabel    labelGems;
        public UILabel    labelBtnClose;

        public GameObject groupPlayer1Turn;
        public GameObject groupPlayer2Turn;
        public GameObject groupEndGamePopup;


        public GameObject graphic_leftPlayerIconRed;
        public GameObject graphic_leftPlayerIconBlue;
        public GameObject graphic_leftPlayerGlowRed;
        public GameObject graphic_leftPlayerGlowBlue;

        public GameObject graphic_rightPlayerIconRed;
        public GameObject graphic_rightPlayerIconBlue;
        public GameObject graphic_rightPlayerGlowRed;
        public GameObject graphic_rightPlayerGlowBlue;

        public GameObject groupHowToPlay;
        public UILabel labelHowToPlayTitle;
        public UILabel labelInstructions;
        public GameObject groupHowToPlay_iOS;
        public GameObject groupHowToPlay_PCMAC;

        public GameObject groupDraw;
        public UILabel    labelDrawFG;
        public UILabel    labelDrawBG;
        public UIButton   closeHowToPlayButton;

        public UILabel    labelWaitingForPlayerFG;
        public UILabel    labelWaitingForPlayerBG;
        public GameObject groupWaitingForPlayer;

        public GameObject groupHurryUp;
        public UILabel    labelHurryUpFG;
        public UILabel    labelHurryUpBG;

        public GameObject group543210;

        public GameObject groupTimeIsUp;
        public UILabel    labelTimeIsUpFG;
        public UILabel    labelTimeIsUpBG;

        public GameObject groupPlayAgain;
        public UILabel    labelPlayAgainHeader;
        public UILabel    labelPlayAgainBody;
        public UIButton button_playAgainYes;
        public UILabel  label_playAgainYes;
        public UIButton button_playAgainNo;
        public UILabel  label_playAgainNo;

        /// <summary>
        /// Seconds left before each bubble is tweened out; zero or below means the bubble is not
        /// being timed. SetEmote and SetChat set these to 5 and can also zero the other kind of
        /// timer.
        /// </summary>
        float _chat1Timer  = 0;
        float _chat2Timer  = 0;
        float _emote1Timer = 0;
        float _emote2Timer = 0;
        /// <summary>
        /// Tracks whether the local chat option menu is meant to be open; SendChat ignores clicks
        /// while it is false.
        /// </summary>
        bool  _chatChoicesOpen = false;

        public bool ChatChoicesOpen => _chatChoicesOpen;

        void Start()
        {
            _game = MiniGameBase<FourGemGameManager, FourGemData>.instance;
            // Hides the close button and the turn, end-game, player-left and waiting groups at
            // startup.
            ResetUI();
        }

        void Update()
        {
            // A timer counts down only while it is positive, so its tween-out fires once, on the
            // frame it crosses zero, and not on every later frame. Example: a timer at 0.01 with
            // deltaTime 0.016 drops to -0.006 and triggers the tween; on the next frame the outer
            // test fails.
            if (_emote1Timer > 0)
            {
                _emote1Timer -= Time.deltaTime;
                if (_emote1Timer <= 0)
                {
                    // Emote tween-outs are played on this manager's own object, while chat
                    // tween-outs are played on each chat bubble object.
                    UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.playerExpressionBubbleTweenOut1);
                }
            }
            if (_emote2Timer > 0)
            {
                _emote2Timer -= Time.deltaTime;
                if (_emote2Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.playerExpressionBubbleTweenOut2);
                }
            }
            if (_chat1Timer > 0)
            {
                _chat1Timer -= Time.deltaTime;
                if (_chat1Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut);
                }
            }
            if (_chat2Timer > 0)
            {
                _chat2Timer -= Time.deltaTime;
                if (_chat2Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut);
                }
            }
        }

        /// <summary>
        /// Passes the end of the countdown display on to the game manager.
        /// </summary>
        public void timeIsUpCounterComplete()
        {
            _game.TimeIsUpCounterTriggered();
        }

        /// <summary>
        /// Hides the close button and the turn, end-game, player-left and waiting groups; the
        /// how-to-play, timer and quit popups are left as they are.
        /// </summary>
        public void ResetUI()
        {
            HideCloseButton();
            SharedUtils.SetActiveUI(groupPlayer1Turn, false);
            SharedUtils.SetActiveUI(groupPlayer2Turn, false);
            SharedUtils.SetActiveUI(groupEndGamePopup, false);
            SharedUtils.SetActiveUI(groupPlayerLeftGame, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
        }

        /// <summary>
        /// Hiding the close button first keeps it from being pressed again while the quit popup is
        /// up; the No handler shows it again.
        /// </summary>
        public void BtnClicked_Closed()
        {
            HideCloseButton();
            ShowQuitConfirmation();
        }

        public void ShowQuitConfirmation()
        {
            popup_QuitConfirmation.SetActive(true);
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn);
        }

        /// <summary>
        /// Only the tween-out is played here; the popup is not deactivated, whereas
        /// ShowQuitConfirmation activates it.
        /// </summary>
        public void HideQuitConfirmation()
        {
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut);
        }

        public void BtnClicked_QuitConfirmationYes()
        {
            _game.ExitGame();
        }

        public void BtnClicked_QuitConfirmationNo()
        {
            // Resumes only if the manager reports a pause, so declining to quit while unpaused
            // changes only the UI.
            if (_game.IsPaused())
            {
                _game.UnPause();
            }
            HideQuitConfirmation();
            ShowCloseButton();
        }

        public void BtnClicked_CloseInstructions()
        {
            // Acts only while the how-to-play panel is showing, and hides that panel, so "ready"
            // is sent once each time the panel is shown.
            if (groupHowToPlay.activeSelf)
            {
                FourGemAudio.StopHowToPlay();
                SharedUtils.SetActiveUI(groupHowToPlay, false);
                // Puts the localized waiting text on the FG label and copies it to the BG label,
                // so the two always hold the same string.
                labelWaitingForPlayerFG.text = LocalizationChartData.GetString("17573");
                labelWaitingForPlayerBG.text = labelWaitingForPlayerFG.text;
                SharedUtils.SetActiveUI(groupWaitingForPlayer, true);

                UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.bubbleTweenOut);

                // Tells the other side, over MinigameXtHandler, that this player has closed the
                // instructions.
                MinigameXtHandler.SendMessage(_game.miniGameID, new string[] { "ready" });
                ShowCloseButton();
            }
        }

        /// <summary>
        /// Each of the three timer methods activates its group before tweening it in; none of them
        /// hides the group again.
        /// </summary>
        public void ShowTimerWarning()
        {
            SharedUtils.SetActiveUI(groupHurryUp, true);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.showTimerWarningTweenIn);
        }

        public void ShowTimerCountdown()
        {
            SharedUtils.SetActiveUI(group543210, true);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.showTimerCountdownTweenIn);
        }

        public void ShowTimeIsUp()
        {
            SharedUtils.SetActiveUI(groupTimeIsUp, true);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.showTimeIsUpTweenIn);
        }

        public void HideCloseButton()
        {
            closeButton.gameObject.SetActive(false);
        }

        public void ShowCloseButton()
        {
            closeButton.gameObject.SetActive(true);
        }

        public void btnClicked_closeEndGamePopup()
        {
            // Hides the popup before notifying the manager.
            SharedUtils.SetActiveUI(groupEndGamePopup, false);
            _game.handleCloseEndGamePopup();
        }

        /// <summary>
        /// Tweens out the turn banners and bubble, hides the overlapping groups, then fills in the
        /// end-game popup and tweens it in. inResultType values 2, 1 and 0 each pick a localized
        /// result string; any other value leaves whatever text the result label already had.
        /// inGemsWon is not written to the label as text but goes to the UI_Tick component on the
        /// gem count label as its m_max.
        /// </summary>
        public void ActivateEndGamePopup( int inResultType, int inGemsWon )
        {
            HideCloseButton();

            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player1TurnFGTweenOut, false, false);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2TurnFGTweenOut, false, false);

            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player1TurnBGTweenOut, false, false);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2TurnBGTweenOut, false, false);

            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.bubbleTweenOut, false, false);

            SharedUtils.SetActiveUI(groupPlayer1Turn, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
            SharedUtils.SetActiveUI(groupPlayer2Turn, false);
            SharedUtils.SetActiveUI(groupPlayerLeftGame, false);

            FourGemEndGamePopUp endPopUp = groupEndGamePopup.GetComponent( "FourGemEndGamePopUp" ) as FourGemEndGamePopUp ;

            endPopUp.labelClose.text = LocalizationChartData.GetString("2568");

            switch( inResultType )
            {
                case 2:
                    endPopUp.labelRoundResult.text = LocalizationChartData.GetString("19800");
                    break;
                case 1:
                    endPopUp.labelRoundResult.text = LocalizationChartData.GetString("17646");
                    break;
                case 0:
                    endPopUp.labelRoundResult.text = LocalizationChartData.GetString("17828");
                    break;
            }

            endPopUp.labelGemsEarned.text = LocalizationChartData.GetString("17647");
            UI_Tick tick = endPopUp.labelNumGems.GetComponent<UI_Tick>();
            tick.m_max = inGemsWon;
            tick.Reset();

            SharedUtils.SetActiveUI( groupEndGamePopup, true );

            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.showEndGamePopupTweenIn);
        }

        /// <summary>
        /// Tweens out the bubble and both sets of FG and BG banners, hides the waiting group and
        /// both turn groups, then shows only the group for inPlayerTurn. A value of 1 picks player
        /// 1; any other value, 0 included, picks player 2. isMyTurn is passed as is for the player
        /// 1 tweens and negated for the player 2 tweens.
        /// </summary>
        public void ActivatePlayerTurn( int inPlayerTurn, bool isMyTurn)
        {
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.bubbleTweenOut, false );

            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player1TurnFGTweenOut, isMyTurn, true );
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2TurnFGTweenOut, !isMyTurn, true );

            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player1TurnBGTweenOut, isMyTurn, true );
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2TurnBGTweenOut, !isMyTurn, true );

            SharedUtils.SetActiveUI( groupWaitingForPlayer, false );

            SharedUtils.SetActiveUI( groupPlayer1Turn, false );
            SharedUtils.SetActiveUI( groupPlayer2Turn, false );

            if ( inPlayerTurn == 1 )
            {
                SharedUtils.SetActiveUI( groupPlayer1Turn, true );
                UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.currentPlayerTurnTweenIn, true );
                UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.currentPlayerTurnTweenIn, false );
            }
            else
            {
                SharedUtils.SetActiveUI( groupPlayer2Turn, true );
                UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.otherPlayerTurnTweenIn, true );
                UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.otherPlayerTurnTweenIn, false );
            }
        }

        /// <summary>
        /// Shows the player-left banner with its current label text; unlike PlayerLeft, it neither
        /// changes the text nor hides the close button.
        /// </summary>
        public void BtnClicked_TestPlayerToggle()
        {
            SharedUtils.SetActiveUI( groupPlayerLeftGame, true );
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2LeftTweenIn, true );
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2LeftTweenIn, false );
        }

        public void ShowHowToPlay()
        {
            SharedUtils.SetActiveUI(groupHowToPlay, true);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.howToPlayTweenIn);
        }

        public void PlayerTurn(int inPlayer, bool inBool)
        {
            // inPlayer is used directly as the tween group id, not as a player index.
            UIUtils.PlayTweenGroup(gameObject, inPlayer, inBool);
        }

        /// <summary>
        /// Stops the how-to-play audio and hides that panel if it was open, then puts inText on
        /// both left-game labels and tweens the banner in.
        /// </summary>
        public void PlayerLeft( string inText )
        {
            HideCloseButton();

            if ( groupHowToPlay.activeSelf )
            {
                FourGemAudio.StopHowToPlay();
                SharedUtils.SetActiveUI( groupHowToPlay, false );
            }

            labelPlayerLeftGameFG.text = inText;
            labelPlayerLeftGameBG.text = inText;

            SharedUtils.SetActiveUI( groupPlayerLeftGame, true );
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2LeftTweenIn, true);
            UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.player2LeftTweenIn, false);
    
        }

        /// <summary>
        /// The four emote buttons pass indices 0 to 3, which match the cry, grin, wink and
        /// open-mouth-smile sprites that SetEmote picks from.
        /// </summary>
        public void btnClicked_cryEmo()
        {
            SendEmote(0);
        }

        public void btnClicked_grinEmo()
        {
            SendEmote(1);
        }

        public void btnClicked_winkEmo()
        {
            SendEmote(2);
        }

        public void btnClicked_laughEmo()
        {
            SendEmote(3);
        }

        /// <summary>
        /// Shows the emote locally as player 0, then sends "emote" with the index to the other
        /// side.
        /// </summary>
        void SendEmote(int emoteIndex)
        {
            SetEmote(0, emoteIndex);
            MinigameXtHandler.SendMessage(_game.miniGameID, new string[] { "emote", emoteIndex.ToString() });
        }

        /// <summary>
        /// Shows an emote bubble for playerIndex 0 or 1; any other value does nothing. The bubble
        /// tweens in only when its timer has run out, so a second emote within five seconds just
        /// swaps the sprite and restarts the five-second timer. A chat bubble still timed for the
        /// same player is tweened out and its timer zeroed, so only one of the two is timed at a
        /// time. An emoteIndex outside 0 to 3 leaves all four sprites off.
        /// </summary>
        public void SetEmote(int playerIndex, int emoteIndex)
        {
            switch (playerIndex)
            {
                case 0:
                    if (_emote1Timer <= 0)
                    {
                        grp_player1ExpressionBubble.SetActive(true);
                        UIUtils.PlayTweenGroup(grp_player1ExpressionBubble, (int)UITweenGroupFourGem.playerExpressionBubbleTweenIn1);
                    }
                    if (_chat1Timer > 0)
                    {
                        _chat1Timer = 0;
                        UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut);
                    }
                    _emote1Timer = 5f;
                    spr_player1_cry.SetActive(emoteIndex == 0);
                    spr_player1_grin.SetActive(emoteIndex == 1);
                    spr_player1_wink.SetActive(emoteIndex == 2);
                    spr_player1_openMouthSmile.SetActive(emoteIndex == 3);
                    break;
                case 1:
                    if (_emote2Timer <= 0)
                    {
                        grp_player2ExpressionBubble.SetActive(true);
                        UIUtils.PlayTweenGroup(grp_player2ExpressionBubble, (int)UITweenGroupFourGem.playerExpressionBubbleTweenIn2);
                    }
                    if (_chat2Timer > 0)
                    {
                        _chat2Timer = 0;
                        UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut);
                    }
                    _emote2Timer = 5f;
                    spr_player2_cry.SetActive(emoteIndex == 0);
                    spr_player2_grin.SetActive(emoteIndex == 1);
                    spr_player2_wink.SetActive(emoteIndex == 2);
                    spr_player2_openMouthSmile.SetActive(emoteIndex == 3);
                    break;
            }
        }

        /// <summary>
        /// Opens the menu when the flag is false and the buttons are inactive in the hierarchy.
        /// Otherwise, if the buttons are active, it clears the flag and plays the tween-out. If the
        /// flag is true but the buttons are inactive, neither branch runs.
        /// </summary>
        public void ToggleChatChoices()
        {
            if (!_chatChoicesOpen && !obj_player1_chatOptionsButtons.activeInHierarchy)
            {
                _chatChoicesOpen = true;
                obj_player1_chatOptionsButtons.SetActive(true);
                UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenIn);
            }
            else if (obj_player1_chatOptionsButtons.activeInHierarchy)
            {
                _chatChoicesOpen = false;
                UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenOut);
            }
        }

        /// <summary>
        /// The four chat buttons pass indices 0 to 3, which select entries in player1ChatGroups.
        /// </summary>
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
        /// Clicks are ignored unless the menu is open. The menu is closed first, then the message
        /// is shown locally as player 0 and sent as "chat" with the index.
        /// </summary>
        void SendChat(int chatIndex)
        {
            if (_chatChoicesOpen)
            {
                ToggleChatChoices();
                SetChat(0, chatIndex);
                MinigameXtHandler.SendMessage(_game.miniGameID, new string[] { "chat", chatIndex.ToString() });
            }
        }

        /// <summary>
        /// Works like SetEmote but for chat: the bubble tweens in only when its timer has run out,
        /// any emote bubble still timed for the same player is cancelled, and a five-second timer
        /// restarts. The group at position chatIndex is activated and every other group
        /// deactivated, so an index past the end of the list shows none. Example: chatIndex 2 with
        /// four groups activates entry 2 and hides entries 0, 1 and 3.
        /// </summary>
        public void SetChat(int playerIndex, int chatIndex)
        {
            switch (playerIndex)
            {
                case 0:
                    if (_chat1Timer <= 0)
                    {
                        UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenIn);
                    }
                    if (_emote1Timer > 0)
                    {
                        UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.playerExpressionBubbleTweenOut1);
                        _emote1Timer = 0;
                    }
                    _chat1Timer = 5f;
                    for (int i = 0; i < player1ChatGroups.Count; i++)
                    {
                        player1ChatGroups[i].SetActive(i == chatIndex);
                    }

                    break;
                case 1:
                    if (_chat2Timer <= 0)
                    {
                        UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenIn);
                    }
                    if (_emote2Timer > 0)
                    {
                        UIUtils.PlayTweenGroup(gameObject, (int)UITweenGroupFourGem.playerExpressionBubbleTweenOut2);
                        _emote2Timer = 0;
                    }
                    _chat2Timer = 5f;
                    for (int i = 0; i < player2ChatGroups.Count; i++)
                    {
                        player2ChatGroups[i].SetActive(i == chatIndex);
                    }
                    break;
            }
        }
    }
}
