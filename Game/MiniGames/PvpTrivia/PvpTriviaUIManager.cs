/*
 * Drives the on-screen side of a two-player trivia round: the question and answer panels, the
 * timer, scores, the end-of-game popup, and the chat and emote bubbles for both players. Most
 * visual changes happen by playing numbered tween groups on this object or on child objects, and
 * the group ids live in the constants below. Answering a question passes through QuestionAnswered,
 * which stores the chosen index, then HandleAnswerReactionAnimationComplete, which sends it with
 * the "question" message, then HandleAnswersComplete and QuestionAnswerSlideOutComplete, which
 * hands control back to the game manager. Update counts down four bubble timers that SetChat and
 * SetEmote start and cancel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PvpTrivia
{
    public class PvpTriviaUIManager : MonoBehaviour
    {
        /// <summary>
        /// Holds one player's name label so the inspector can assign it; player1Hud and player2Hud
        /// each hold one, and SetPlayer1Name and SetPlayer2Name write through it.
        /// </summary>
        [System.Serializable]
        public class PlayerHud
        {
            public UILabel playerName;
        }

        /// <summary>
        /// Tween group ids, matched against UITweener.tweenGroup when PlayTweenGroup runs or when
        /// tweeners are reset by group; changing a value here also means changing the group number
        /// on the tweeners in the scene.
        /// </summary>
        const int groupRibbon_tween_end_enterStart = 1;
        const int groupRibbon_tween_end_enterEnd = 2;
        const int groupEndGamePopup_tween_in = 3;
        const int groupPlayerLeftGame_tween = 6;
        const int groupWaitingForPlayer_tween_flashStart = 9;
        const int groupTimer_tween_end_exitStart = 20;
        const int groupTimer_tween_end_exitEnd = 21;
        const int groupQuestions_tween_takeYourSeatEnter = 50;
        const int groupQuestions_tween_activateQuestion = 51;
        const int groupQuestions_tween_answeredQ = 52;
        const int groupAnswers_tween_answerReaction = 55;
        const int groupAnswers_tween_enter = 60;
        const int groupQuestionText_tween_enter = 65;
        const int groupTimer_tween_enter = 70;
        const int groupWaitingForPlayer_answerQ_tween_wait = 99;
        const int groupGemBonus_tween = 100;
        const int groupPlayer1ExpressionBubble_tween_emoteIn = 100;
        const int groupPlayer1ExpressionBubble_tween_emoteOut = 101;
        const int groupPlayer2ExpressionBubble_tween_emoteIn = 102;
        const int groupPlayer2ExpressionBubble_tween_emoteOut = 103;

        public UIRoot uiRoot;
        public Camera uiCamera;
        public UIButton closeButton;

        /// <summary>
        /// Game manager singleton, fetched in Start; every method that sends messages or reads game
        /// state goes through it, so those methods must not run before Start.
        /// </summary>
        PvpTriviaGameManager _game;

        [Header("Quit Confirmation")]
        public GameObject popup_QuitConfirmation;

        /// <summary>
        /// Tween group ids for the quit popup, editable in the inspector and played on
        /// popup_QuitConfirmation instead of on this object.
        /// </summary>
        public int popup_QuitConfirmationTweenIn = 3;
        public int popup_QuitConfirmationTweenOut = 4;

        [Header("chat feature objects")]
        public GameObject obj_player1_chatBubble;
        /// <summary>
        /// Stored as uint and cast to int at each PlayTweenGroup call.
        /// </summary>
        public uint player1_chatBubble_tweenIn = 110;
        public uint player1_chatBubble_tweenOut = 111;
        /// <summary>
        /// One object per chat choice; SetChat activates only the entry whose list position equals
        /// the chat index, so the order here must match SendChat1 to SendChat4 (indices 0 to 3).
        /// </summary>
        public List<GameObject> player1ChatGroups = new List<GameObject>();

        public GameObject obj_player2_chatBubble;
        public uint player2_chatBubble_tweenIn = 110;
        public uint player2_chatBubble_tweenOut = 111;
        public List<GameObject> player2ChatGroups = new List<GameObject>();

        public GameObject obj_player1_chatOptionsButtons;
        public uint chatOptionsButtons_tweenIn = 42;
        public uint chatOptionsButtons_tweenOut = 43;
        public UIButton btn_player1_chatOption1;
        public UIButton btn_player1_chatOption2;
        public UIButton btn_player1_chatOption3;
        public UIButton btn_player1_chatOption4;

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

        /// <summary>
        /// The answer button index the local player picked, written by QuestionAnswered and read by
        /// HandleAnswerReactionAnimationComplete, which therefore has to run after it.
        /// </summary>
        private int _answerIndex;

        /// <summary>
        /// Seconds left before each bubble plays its out tween; a value of zero or less means that
        /// bubble is not counting down.
        /// </summary>
        float _chat1Timer;
        float _chat2Timer;
        float _emote1Timer;
        float _emote2Timer;

        /// <summary>
        /// True while the local chat options are showing; SendChat ignores clicks unless it is set.
        /// </summary>
        bool _chatChoicesOpen;

        public GameObject groupPlayerLeftGame;
        public UILabel labelPlayerLeftGameFG;
        public UILabel labelPlayerLeftGameBG;

        public UILabel labelRoundResult;
        public UILabel labelGemsEarned;
        public UILabel labelGems;
        public UILabel labelBtnClose;

        public GameObject groupEndGamePopup;

        public GameObject groupHowToPlay;
        public UILabel labelHowToPlayTitle;
        public UILabel labelInstructions;

        public GameObject groupDraw;
        public UILabel labelDrawFG;
        public UILabel labelDrawBG;

        public UILabel labelWaitingForPlayerFG;
        public UILabel labelWaitingForPlayerBG;
        public GameObject groupWaitingForPlayer;

        public UILabel labelWaitingForPlayerFG_answerQ;
        public UILabel labelWaitingForPlayerBG_answerQ;
        public GameObject groupWaitingForPlayer_answerQ;

        public UILabel labelPlayer1Score;
        public UILabel labelPlayer2Score;

        public PlayerHud player1Hud;
        public PlayerHud player2Hud;

        public GameObject groupQuestions;

        public UILabel labelQuestionNumberFG;
        public UILabel labelQuestionNumberBG;
        public UILabel labelTheQuestion;

        public UIButton answerOneButton;
        public UILabel answerOneLabel;

        public UIButton answerTwoButton;
        public UILabel answerTwoLabel;

        public UIButton answerThreeButton;
        public UILabel answerThreeLabel;

        public GameObject groupTimer;

        public UILabel labelTimeFG;
        public UILabel labelTimeBG;

        public GameObject groupAnswerReaction01;
        public UISprite spriteCorrect01;
        public UISprite spriteIncorrect01;
        public UISprite spriteCorrect01_highlight;
        public UISprite spriteIncorrect01_highlight;

        public GameObject groupAnswerReaction02;
        public UISprite spriteCorrect02;
        public UISprite spriteIncorrect02;
        public UISprite spriteCorrect02_highlight;
        public UISprite spriteIncorrect02_highlight;

        public GameObject groupAnswerReaction03;
        public UISprite spriteCorrect03;
        public UISprite spriteIncorrect03;
        public UISprite spriteCorrect03_highlight;
        public UISprite spriteIncorrect03_highlight;

        public GameObject groupGemBonus;
        public UILabel labelGemBonus;

        public GameObject groupPlayAgain;
        public UILabel labelPlayAgainHeader;
        public UILabel labelPlayAgainBodyText;
        public UIButton buttonPlayAgainYes;
        public UILabel labelPlayAgainYes;
        public UIButton buttonPlayAgainNo;
        public UILabel labelPlayAgainNo;

        /// <summary>
        /// Takes the game manager from the shared singleton and puts the overlays into their hidden
        /// starting state.
        /// </summary>
        void Start()
        {
            _game = MiniGameBase<PvpTriviaGameManager, TriviaData>.instance;
            ResetUI();
        }

        /// <summary>
        /// Each timer is decremented only while it is positive, and the out tween plays on the
        /// single frame it crosses zero, so it cannot repeat. For example, a 5 second bubble at
        /// 0.02 seconds per frame closes after 250 frames.
        /// </summary>
        void Update()
        {
            if (_emote1Timer > 0)
            {
                _emote1Timer -= Time.deltaTime;

                if (_emote1Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(this.gameObject, groupPlayer1ExpressionBubble_tween_emoteOut, true);
                }
            }

            if (_emote2Timer > 0)
            {
                _emote2Timer -= Time.deltaTime;

                if (_emote2Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(this.gameObject, groupPlayer2ExpressionBubble_tween_emoteOut, true);
                }
            }

            if (_chat1Timer > 0)
            {
                _chat1Timer -= Time.deltaTime;

                if (_chat1Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut, true);
                }
            }

            if (_chat2Timer > 0)
            {
                _chat2Timer -= Time.deltaTime;

                if (_chat2Timer <= 0)
                {
                    UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut, true);
                }
            }
        }

        ////////////////////////////// PUBLIC METHODS //////////////////////////////

        public void PrepareUIForRematch()
        {
            // Only the score labels are reset; the panels and popups are left as they are.
            labelPlayer1Score.text = "0";
            labelPlayer2Score.text = "0";
        }

        /// <summary>
        /// Hides the close button and the end-game, player-left and both waiting overlays; Start
        /// calls this before any round begins.
        /// </summary>
        public void ResetUI()
        {
            HideCloseButton();
            SharedUtils.SetActiveUI(groupEndGamePopup, false);
            SharedUtils.SetActiveUI(groupPlayerLeftGame, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer_answerQ, false);
        }

        /// <summary>
        /// The close button is hidden first so it cannot be pressed again while the confirmation
        /// popup is open.
        /// </summary>
        public void BtnClicked_Closed()
        {
            // stop clicking
            HideCloseButton();
            ShowQuitConfirmation();
        }

        public void ShowQuitConfirmation()
        {
            popup_QuitConfirmation.SetActive(true);
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true);
        }
        public void HideQuitConfirmation()
        {
            UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut, true);
        }

        /// <summary>
        /// Leaving is handed to the game manager; the popup is not hidden here.
        /// </summary>
        public void BtnClicked_QuitConfirmationYes()
        {
            _game.ExitGame();
        }

        /// <summary>
        /// Unpauses only if the game reports it is paused, then closes the popup and brings back
        /// the close button that BtnClicked_Closed hid.
        /// </summary>
        public void BtnClicked_QuitConfirmationNo()
        {
            if (_game.IsPaused())
            {
                _game.UnPause();
            }

            HideQuitConfirmation();
            ShowCloseButton();
        }

        public void BtnClicked_CloseInstructions()
        {
            // The activeSelf check means the "ready" message goes out at most once each time the
            // instructions panel is shown; clicks while it is already hidden do nothing.
            if (groupHowToPlay.activeSelf)
            {
                SharedUtils.SetActiveUI(groupHowToPlay, false);

                labelWaitingForPlayerFG.text = LocalizationChartData.GetString("17573");
                // The same localized text goes into the foreground and background label of both
                // waiting overlays, so later overlays need no text of their own.
                labelWaitingForPlayerBG.text = labelWaitingForPlayerFG.text;
                labelWaitingForPlayerFG_answerQ.text = labelWaitingForPlayerFG.text;
                labelWaitingForPlayerBG_answerQ.text = labelWaitingForPlayerFG.text;

                SharedUtils.SetActiveUI(groupWaitingForPlayer, true);

                UIUtils.PlayTweenGroup(this.gameObject, groupWaitingForPlayer_tween_flashStart, true);

                // The "ready" message is sent only after the waiting overlay is up, so the player
                // sees the waiting state while the other side answers.
                MinigameXtHandler.SendMessage(_game.miniGameID, "ready");

                ShowCloseButton();
            }
        }

        public void HideCloseButton()
        {
            closeButton.gameObject.SetActive(false);
        }

        public void ShowCloseButton()
        {
            closeButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Replaces the waiting overlay with the question panel and plays its entry tween and
        /// sound.
        /// </summary>
        public void ReceivedStartup()
        {
            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
            SharedUtils.SetActiveUI(groupQuestions, true);

            UIUtils.PlayTweenGroup(this.gameObject, groupQuestions_tween_takeYourSeatEnter, true);

            PvpTriviaAudio.PlaySignLrgeEnterSFX();
        }

        /// <summary>
        /// Shows one question. The three ids are localization keys, and the question number label
        /// is built from the counts: qNum 3 and qTotal 10 give "3 / 10".
        /// </summary>
        public void ActivateQuestion(int qTotal, int qNum, string qId, string a1Id, string a2Id, string a3Id)
        {
            //force the ui to revert to beginning before playing - we don't want to rely on the correct tween being at the beginning already since it may be transitional
            var tweeners = this.gameObject.GetComponentsInChildren<UITweener>();
            foreach (var tweeny in tweeners)
            {
                // Only the timer, answers and question text groups are rewound; every other
                // tweener keeps its current state.
                if (tweeny.tweenGroup != groupTimer_tween_enter && tweeny.tweenGroup != groupAnswers_tween_enter && tweeny.tweenGroup != groupQuestionText_tween_enter)
                {
                    continue;
                }
                tweeny.ResetToBeginning();
            }

            // The timer group is activated before its tween is played so the tween runs on a
            // visible object.
            SharedUtils.SetActiveUI(groupTimer, true);

            UIUtils.PlayTweenGroup(this.gameObject, groupTimer_tween_enter, true);
            UIUtils.PlayTweenGroup(this.gameObject, groupAnswers_tween_enter, true);
            UIUtils.PlayTweenGroup(this.gameObject, groupQuestionText_tween_enter, true);

            PvpTriviaAudio.PlayClockEnterSFX();
            PvpTriviaAudio.PlayQuestnEnterSFX();

            labelQuestionNumberFG.text = qNum.ToString() + " / " + qTotal.ToString();
            labelQuestionNumberBG.text = labelQuestionNumberFG.text;

            labelTheQuestion.text = LocalizationChartData.GetString(qId);
            answerOneLabel.text = LocalizationChartData.GetString(a1Id);
            answerTwoLabel.text = LocalizationChartData.GetString(a2Id);
            answerThreeLabel.text = LocalizationChartData.GetString(a3Id);

            SharedUtils.SetActiveUI(groupQuestions, true);

            UIUtils.PlayTweenGroup(this.gameObject, groupQuestions_tween_activateQuestion, true);
        }

        /// <summary>
        /// Hides the popup before handing control to the game manager.
        /// </summary>
        public void btnClicked_closeEndGamePopup()
        {
            SharedUtils.SetActiveUI(groupEndGamePopup, false);

            _game.handleCloseEndGamePopup();
        }

        /// <summary>
        /// Builds and shows the end-of-game popup. inResultType picks the result text (0, 1 or 2),
        /// inGemsWon sets the gem counter's target, and allAnsweredCorrect controls the bonus
        /// group.
        /// </summary>
        public void ActivateEndGamePopup(int inResultType, int inGemsWon, bool allAnsweredCorrect)
        {
            MiniGameAudioBase.StopMusic();

            HideCloseButton();

            // force UI to reset to beginning values
            UIUtils.PlayTweenGroup(this.gameObject, groupRibbon_tween_end_enterStart, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupRibbon_tween_end_enterEnd, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupTimer_tween_end_exitStart, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupTimer_tween_end_exitEnd, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupWaitingForPlayer_tween_flashStart, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupQuestions_tween_takeYourSeatEnter, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupTimer_tween_enter, false, false);

            // The waiting and player-left overlays are hidden so none of them sits on top of the
            // popup.
            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer_answerQ, false);
            SharedUtils.SetActiveUI(groupPlayerLeftGame, false);

            PvpTriviaAudio.PlaySignLrgeExitSFX();

            PvpTriviaEndGamePopUp endGamePopup = groupEndGamePopup.GetComponent("PvpTriviaEndGamePopUp") as PvpTriviaEndGamePopUp;

            endGamePopup.labelClose.text = LocalizationChartData.GetString("2568");

            // Any value other than 0, 1 or 2 leaves the result label with whatever text it already
            // had.
            switch (inResultType)
            {
                case 0:
                    endGamePopup.labelRoundResult.text = LocalizationChartData.GetString("17828");
                    break;
                case 1:
                    endGamePopup.labelRoundResult.text = LocalizationChartData.GetString("17646");
                    break;
                case 2:
                    endGamePopup.labelRoundResult.text = LocalizationChartData.GetString("19800");
                    break;
                default:
                    break;
            }

            endGamePopup.labelGemsEarned.text = LocalizationChartData.GetString("17647");

            // The gem label's UI_Tick gets the gems won as its maximum and is reset, so the number
            // starts over on each popup.
            UI_Tick ticker = endGamePopup.labelNumGems.GetComponent<UI_Tick>();
            ticker.m_max = inGemsWon;
            ticker.Reset();

            SharedUtils.SetActiveUI(groupEndGamePopup, true);

            UIUtils.PlayTweenGroup(this.gameObject, groupEndGamePopup_tween_in, true);

            // The bonus group is hidden explicitly in the else branch so that a bonus shown in an
            // earlier game does not stay visible.
            if (allAnsweredCorrect)
            {
                SharedUtils.SetActiveUI(groupGemBonus, true);
                UIUtils.PlayTweenGroup(groupGemBonus, groupGemBonus_tween, true);
            }
            else
            {
                SharedUtils.SetActiveUI(groupGemBonus, false);
            }
        }

        /// <summary>
        /// Shows the opponent-left message with the caller's text in both labels, after clearing
        /// the waiting overlays, the close button and any open instructions.
        /// </summary>
        public void PlayerLeft(string inText)
        {
            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer_answerQ, false);
            HideCloseButton();

            if (groupHowToPlay.activeSelf)
            {
                SharedUtils.SetActiveUI(groupHowToPlay, false);
            }

            labelPlayerLeftGameFG.text = inText;
            labelPlayerLeftGameBG.text = inText;

            SharedUtils.SetActiveUI(groupPlayerLeftGame, true);

            UIUtils.PlayTweenGroup(this.gameObject, groupPlayerLeftGame_tween, true);
            UIUtils.PlayTweenGroup(this.gameObject, groupPlayerLeftGame_tween, false);

            UIUtils.PlayTweenGroup(this.gameObject, groupQuestions_tween_takeYourSeatEnter, false, false);
            UIUtils.PlayTweenGroup(this.gameObject, groupTimer_tween_enter, false, false);

            SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
            SharedUtils.SetActiveUI(groupWaitingForPlayer_answerQ, false);
        }

        /// <summary>
        /// Sends "ready" to the server for this mini game id.
        /// </summary>
        public void QuestionFrameAnimationComplete()
        {
            MinigameXtHandler.SendMessage(_game.miniGameID, "ready");
        }

        /// <summary>
        /// Clears all three answer reactions and rewinds the activate-question and
        /// answered-question tween groups so the next ActivateQuestion starts from their first
        /// frame, then tells the game manager to move on.
        /// </summary>
        public void QuestionAnswerSlideOutComplete()
        {
            SharedUtils.SetActiveUI(groupAnswerReaction01, false);
            SharedUtils.SetActiveUI(groupAnswerReaction02, false);
            SharedUtils.SetActiveUI(groupAnswerReaction03, false);

            PvpTriviaAudio.PlayQuestnExitSFX();

            // reset some tweens we aren't done with in the above ctrl and reset them
            UITweener[] tweeners = this.gameObject.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < tweeners.Length; ++i)
            {
                UITweener tweeny = tweeners[i];

                if (tweeny.tweenGroup != groupQuestions_tween_activateQuestion)
                {
                    continue;
                }

                tweeny.ResetToBeginning();
            }

            for (int i = 0; i < tweeners.Length; ++i)
            {
                UITweener tweeny = tweeners[i];

                if (tweeny.tweenGroup != groupQuestions_tween_answeredQ)
                {
                    continue;
                }

                tweeny.ResetToBeginning();
            }


            _game.ReadyForNextQuestion();
        }

        /// <summary>
        /// index is the button the player chose and answerIndex is the correct one; only the chosen
        /// button's reaction group is shown. For example, index 1 and answerIndex 2 show group 02
        /// with the incorrect sprites, while index 2 and answerIndex 2 would show group 03 with the
        /// correct ones.
        /// </summary>
        public void QuestionAnswered(int index, int answerIndex)
        {
            UIUtils.PlayTweenGroup(this.gameObject, groupTimer_tween_enter, false, true);
            PvpTriviaAudio.PlayClocklExitSFX();

            // All three groups are hidden first so a reaction left over from the previous question
            // never shows next to the new one.
            SharedUtils.SetActiveUI(groupAnswerReaction01, false);
            SharedUtils.SetActiveUI(groupAnswerReaction02, false);
            SharedUtils.SetActiveUI(groupAnswerReaction03, false);

            switch (index)
            {
                case 0:
                    spriteCorrect01.enabled = index == answerIndex;
                    spriteCorrect01_highlight.enabled = index == answerIndex;
                    spriteIncorrect01.enabled = !(index == answerIndex);
                    spriteIncorrect01_highlight.enabled = !(index == answerIndex);

                    SharedUtils.SetActiveUI(groupAnswerReaction01, true);
                    break;
                case 1:
                    spriteCorrect02.enabled = index == answerIndex;
                    spriteCorrect02_highlight.enabled = index == answerIndex;
                    spriteIncorrect02.enabled = !(index == answerIndex);
                    spriteIncorrect02_highlight.enabled = !(index == answerIndex);

                    SharedUtils.SetActiveUI(groupAnswerReaction02, true);
                    break;
                case 2:
                    spriteCorrect03.enabled = index == answerIndex;
                    spriteCorrect03_highlight.enabled = index == answerIndex;
                    spriteIncorrect03.enabled = !(index == answerIndex);
                    spriteIncorrect03_highlight.enabled = !(index == answerIndex);

                    SharedUtils.SetActiveUI(groupAnswerReaction03, true);
                    break;
                // An index outside 0 to 2 shows no reaction group, but it is still stored in
                // _answerIndex below.
                default:
                    break;
            }

            // Stores the chosen index, not the answerIndex parameter, because that is what gets
            // sent to the server later.
            _answerIndex = index;

            UIUtils.PlayTweenGroup(this.gameObject, groupAnswers_tween_answerReaction, true);
        }

        /// <summary>
        /// myScore goes to the player 1 label and theirScore to the player 2 label, the same sides
        /// that player index 0 and 1 use for chat and emotes.
        /// </summary>
        public void HandleAnswersComplete(int myScore, int theirScore)
        {
            labelPlayer1Score.text = myScore.ToString();
            labelPlayer2Score.text = theirScore.ToString();

            SharedUtils.SetActiveUI(groupWaitingForPlayer_answerQ, false);

            UIUtils.PlayTweenGroup(this.gameObject, groupQuestions_tween_answeredQ, true);
        }

        /// <summary>
        /// Shows the waiting overlay, sends the stored choice with the "question" message and, when
        /// the choice differs from the game manager's _answerId, plays the fail sound.
        /// </summary>
        public void HandleAnswerReactionAnimationComplete()
        {
            SharedUtils.SetActiveUI(groupWaitingForPlayer_answerQ, true);

            UIUtils.PlayTweenGroup(this.gameObject, groupWaitingForPlayer_answerQ_tween_wait, true);

            PvpTriviaAudio.PlayJamWaitSFX();

            MinigameXtHandler.SendMessage(_game.miniGameID, "question", _answerIndex.ToString());

            if (_answerIndex != _game._answerId)
            {
                PvpTriviaAudio.PlayFailCheerSFX();
            }
        }

        /// <summary>
        /// Unity's implicit bool check skips a label that is unassigned or destroyed, so a HUD
        /// without a name label is left alone instead of throwing.
        /// </summary>
        public void SetLabel(UILabel inLabel, string inText)
        {
            if (inLabel)
            {
                inLabel.text = inText;
            }
        }

        public void SetPlayer1Name(string inName)
        {
            SetLabel(player1Hud.playerName, inName);
        }

        public void SetPlayer2Name(string inName)
        {
            SetLabel(player2Hud.playerName, inName);
        }

        /// <summary>
        /// Both timer hooks forward straight to the game manager, which owns the timer logic.
        /// </summary>
        public void TimerFlashPlaySound()
        {
            _game.TimerFlash();
        }

        public void HandleTimerTweenComplete()
        {
            _game.TimesUp();
        }

        public void btnClicked_cryEmo()
        {
            SendEmote((int)PvpTriviaGameManager.EmoteType.EMOTE_CRY);
        }

        public void btnClicked_grinEmo()
        {
            SendEmote((int)PvpTriviaGameManager.EmoteType.EMOTE_GRIN);
        }

        public void btnClicked_winkEmo()
        {
            SendEmote((int)PvpTriviaGameManager.EmoteType.EMOTE_WINK);
        }

        /// <summary>
        /// The laugh button sends EMOTE_GASP, which SetEmote shows with the open-mouth smile
        /// sprite.
        /// </summary>
        public void btnClicked_laughEmo()
        {
            SendEmote((int)PvpTriviaGameManager.EmoteType.EMOTE_GASP);
        }

        /// <summary>
        /// Shows the emote on the local bubble (player index 0) before sending it, so the local
        /// player sees it without waiting for the network.
        /// </summary>
        private void SendEmote(int emoteIndex)
        {
            SetEmote(0, emoteIndex);
            MinigameXtHandler.SendMessage(_game.miniGameID, "emote", emoteIndex.ToString());
        }

        /// <summary>
        /// playerIndex 0 drives the player 1 bubble and 1 drives the player 2 bubble; any other
        /// value does nothing.
        /// </summary>
        public void SetEmote(int playerIndex, int emoteIndex)
        {
            switch (playerIndex)
            {
                case 0:
                    // The in tween plays only when no emote is counting down; a new emote during
                    // the countdown swaps the sprite and restarts the 5 seconds without playing
                    // the entry again.
                    if (_emote1Timer <= 0)
                    {
                        grp_player1ExpressionBubble.SetActive(true);
                        UIUtils.PlayTweenGroup(grp_player1ExpressionBubble, groupPlayer1ExpressionBubble_tween_emoteIn, true);
                    }

                    // An emote and a chat bubble are not shown together for one player: an active
                    // chat is closed here and its timer zeroed, so Update does not close it a
                    // second time.
                    if (_chat1Timer > 0)
                    {
                        _chat1Timer = 0;
                        UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut, true);
                    }

                    _emote1Timer = 5;

                    // Exactly one sprite is active when emoteIndex matches one of the four emote
                    // types; any other value hides all four inside the open bubble.
                    spr_player1_cry.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_CRY);
                    spr_player1_grin.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_GRIN);
                    spr_player1_wink.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_WINK);
                    spr_player1_openMouthSmile.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_GASP);
                    break;
                case 1:
                    if (_emote2Timer <= 0)
                    {
                        grp_player2ExpressionBubble.SetActive(true);
                        UIUtils.PlayTweenGroup(grp_player2ExpressionBubble, groupPlayer2ExpressionBubble_tween_emoteIn, true);
                    }

                    if (_chat2Timer > 0)
                    {
                        _chat2Timer = 0;
                        UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut, true);
                    }

                    _emote2Timer = 5;

                    spr_player2_cry.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_CRY);
                    spr_player2_grin.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_GRIN);
                    spr_player2_wink.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_WINK);
                    spr_player2_openMouthSmile.SetActive(emoteIndex == (int)PvpTriviaGameManager.EmoteType.EMOTE_GASP);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens only when the flag is clear and the options object is inactive, and closes
        /// whenever the object is active. If the flag is set while the object is inactive, nothing
        /// happens. Closing only plays the out tween and leaves the object active.
        /// </summary>
        public void ToggleChatChoices()
        {
            if (!_chatChoicesOpen && obj_player1_chatOptionsButtons.activeInHierarchy == false)
            {
                _chatChoicesOpen = true;
                obj_player1_chatOptionsButtons.SetActive(true);

                UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenIn, true);
            }
            else if (obj_player1_chatOptionsButtons.activeInHierarchy == true)
            {
                _chatChoicesOpen = false;

                UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenOut, true);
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
        /// Only acts while the options are open: it closes them, shows the choice in the local
        /// bubble, then sends the index with the "chat" message.
        /// </summary>
        private void SendChat(int chatIndex)
        {
            if (!_chatChoicesOpen)
            {
                return;
            }

            ToggleChatChoices();
            SetChat(0, chatIndex);
            MinigameXtHandler.SendMessage(_game.miniGameID, "chat", chatIndex.ToString());
        }

        /// <summary>
        /// Mirrors SetEmote: the in tween plays only if no chat is counting down, and any running
        /// emote for that player is closed and its timer zeroed.
        /// </summary>
        public void SetChat(int playerIndex, int chatIndex)
        {
            switch (playerIndex)
            {
                case 0:
                    if (_chat1Timer <= 0)
                    {
                        UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenIn, true);
                    }

                    if (_emote1Timer > 0)
                    {
                        UIUtils.PlayTweenGroup(this.gameObject, groupPlayer1ExpressionBubble_tween_emoteOut, true);
                        _emote1Timer = 0;
                    }

                    _chat1Timer = 5;

                    // Turns on only the group whose position equals chatIndex. For example,
                    // chatIndex 2 with four groups leaves 0, 1 and 3 off and 2 on, while an index
                    // outside the list turns every group off.
                    for (int i = 0; i < player1ChatGroups.Count; i++)
                    {
                        player1ChatGroups[i].SetActive(i == chatIndex);
                    }

                    break;
                case 1:
                    if (_chat2Timer <= 0)
                    {
                        UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenIn, true);
                    }

                    if (_emote2Timer > 0)
                    {
                        UIUtils.PlayTweenGroup(this.gameObject, groupPlayer2ExpressionBubble_tween_emoteOut, true);
                        _emote2Timer = 0;
                    }

                    _chat2Timer = 5;

                    // Same selection as for player 1, using the player 2 groups.
                    for (int i = 0; i < player2ChatGroups.Count; i++)
                    {
                        player2ChatGroups[i].SetActive(i == chatIndex);
                    }

                    break;
                default:
                    break;
            }
        }
    }
}
