/*
 * Drives the popups and HUD around each round and feeds the game manager its state changes. Here
 * gameState becomes gameRunning in three places: after the how-to-play popup closes, after a paid
 * replay, or when the player chooses to stay from the quit popup. ShowResults awards and tallies
 * tickets and opens the results group; when that group closes, the play-again popup appears, and a
 * replay costs 5 gems. It also spawns floating point bursts at world positions for the game
 * manager's scoring.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using MiniGames.GemBreaker;
using MiniGames.UI;
using UnityEngine;

namespace MiniGames.WhackAPhantom
{
    public class WhackAPhantom_UIManager : MonoBehaviour
    {
        #region public variables
        [Header("In Game UI")]
        public GameObject obj_mainGameScreen;
        public GameObject obj_xButton;
        public GameObject obj_timerUI;
        public UILabel lbl_timerUI;
        public GameObject grp_mainHUD_score;
        public UILabel lbl_mainHUD_score;
        public UILabel lbl_mainHUD_hiScore;

        [Header("How To Play POPUP")]
        public GameObject pop_howToPlay;
        public GameObject pop_howToPlay_iOS;
        public GameObject pop_howToPlay_PCMAC;

        [Header("Level Results POPUP")]
        public MGUICarnivalResultsGroup _group_results;
        public UILabel lbl_resultsPop_header;
        public UILabel lbl_resultsPop_score;
        public UILabel lbl_resultsPop_gemsEarned;
        
        [Header("Gems to play POPUP")]
        public GameObject pop_playAgain;
        public GameObject pop_notEnoughGems;

        [Header("Quit Confirmation / Return To Menu POPUP")]
        public GameObject pop_quitConfirmation;
        public UILabel lbl_XXXTotalGemsEarnedNumber; 

		[Header("Point Burst")]
		public GemBreakerPointBurst pop_pointBurst;                     
        public UILabel lbl_pointBurst_gems;                             // label for showing gems gained when hitting a gem

        #endregion
        #region private variables
        UI_Tick _tickResultsScore;
        UI_Tick _tickResultsGemsEarned;
        WhackAPhantom_GameManager _gameManager;
        #endregion

        /// <summary>
        /// The X button stays hidden until a round is running.
        /// </summary>
        void Start()
        {
            _gameManager = WhackAPhantom_GameManager.instance;
            showHud(false);
        }

        #region POPUPS 
        public void btnClicked_closeInfoPopup()
        {
            //button clicked - close out the how to info popup
            UIUtils.PlayTweenGroup(pop_howToPlay, (int)WhackAPhantomTween.HowToPlayPopOpen, true, true	, -1f, false, -1f, -1f);
        }

        /// <summary>
        /// gamePaused stops the game manager's Update and freezes the moles' coroutines, and
        /// PauseAnims stops the animators of hittable moles. The shown total adds tickets won in
        /// earlier rounds to what the current score would pay.
        /// </summary>
        public void btnClicked_exitGame()
        {
            //play in progress - X button clicked
            _gameManager.gameState = WhackAPhantom_GameManager.EgameState.gamePaused;
            _gameManager.PauseAnims(true);
            showHud(false);
            pop_quitConfirmation.SetActive(true);
            lbl_XXXTotalGemsEarnedNumber.text = (_gameManager.ticketsWon + _gameManager.TicketsToAward()).ToString();
        }

        /// <summary>
        /// Only the current round's payout is awarded here; ticketsWon from earlier rounds is not
        /// paid again.
        /// </summary>
        public void btnClicked_quitConfirmation_quit()
        {
            //confirmation popup - quit clicked award gems and exit to the title screen
			_gameManager.AwardTickets(_gameManager.TicketsToAward());
            _gameManager.ExitGame();
        }

        /// <summary>
        /// Undoes each step of btnClicked_exitGame so the round resumes where it stopped.
        /// </summary>
        public void btnClicked_quitConfirmation_stay()
        {
            //confirmation popup - stay clicked close the popup and resume
            showHud(true);
            _gameManager.gameState = WhackAPhantom_GameManager.EgameState.gameRunning;
            _gameManager.PauseAnims(false);
            pop_quitConfirmation.SetActive(false);
        }

        public void btnClicked_closeHowToPlay()
        {
            //button clicked - close out the how to play popup
            UIUtils.PlayTweenGroup(pop_howToPlay, (int)WhackAPhantomTween.HowToPlayPopClose, true, true	, -1f, false, -1f, -1f);
        }

        public void btnClicked_playAgain_yes()
        {
            //play again yes clicked - close popup and start the game
            UIUtils.PlayTweenGroup(pop_playAgain, (int)WhackAPhantomTween.AskToPlayClose, true, true	, -1f, false, -1f, -1f);
        }

        public void btnClicked_playAgain_no()
        {
            //play again no clicked - no to replaying the game, go back to the title screen
            _gameManager.ExitGame();
        }

        public void btnClicked_notEnoughGems_close()
        {
            //more gems pop - close clicked display title screen again.
            _gameManager.Exit();
        }

        public void quitConfirmationPopupClose_tweenComplete()
        {
        }

        /// <summary>
        /// No ResetGame is called here: the only caller of ShowHowToPlay in this class is the
        /// first-play branch below, and that round uses the reset StartGame already did.
        /// </summary>
        public void howToPlayPopupClose_tweenComplete()
        {
            //close how to play popup - begin game
                pop_howToPlay.SetActive(false);
                showHud(true);
                _gameManager.gameState = WhackAPhantom_GameManager.EgameState.gameRunning;
        }

        /// <summary>
        /// After paying 5 gems, the first play shows the instructions, while later plays reset the
        /// round before running it. With fewer than 5 gems, no payment is made and the
        /// not-enough-gems popup appears.
        /// </summary>
        public void playAgainPopupClose_tweenComplete()
        {
            //close ask to play popup - check for gem total
                pop_playAgain.SetActive(false);
                pop_playAgain.SetActive(false);
                if (UserInfo.Me.Gems >= 5)
                {
                    MinigameXtHandler.MakePayment(5, _gameManager.miniGameID,  CurrencyType.Gems);
                    if(_gameManager.firstTime)
                    {
                        //if game played for the first time - show how to play info
                        _gameManager.firstTime = false;
                        ShowHowToPlay();
                    }
                    else
                    {
                        //restart game
                        showHud(true);
                        _gameManager.ResetGame();
                        _gameManager.gameState = WhackAPhantom_GameManager.EgameState.gameRunning;
                    }
                }
                else
                {
                    //if user has less than 5 gems - show pop up that tells them they need more gems
                    pop_notEnoughGems.SetActive(true);
                }
        }
        #endregion

        #region UI Set screen mechanics

        /// <summary>
        /// Tickets are awarded and added to ticketsWon before the 0.2 s pause. The results header
        /// uses a localized string, and the listener added at the end is removed again in
        /// OnResultsClosed.
        /// </summary>
        public IEnumerator ShowResults(int inScore, int inTicketsWon)
        {
            _gameManager.AwardTickets(inTicketsWon);
            //turn off timer tick if on
            UIUtils.StopTweenGroup(obj_timerUI, (int)WhackAPhantomTween.TimerTick, true);
            showHud(false);

            _gameManager.ticketsWon += inTicketsWon;

            yield return new WaitForSeconds(0.2f);
            WhackAPhantom_Audio.PlayStingerSuccess();
            WhackAPhantom_Audio.PlayPoints();
            GCR.instance.StartCoroutine(WhackAPhantom_Audio.PlayTicketsLoopForDuration(1f, 1f));
			lbl_resultsPop_header.text = LocalizationChartData.GetString ("19072");
            _group_results.Open(inScore, inTicketsWon);
            _group_results.OnCloseCompleteEvent.AddListener(OnResultsClosed);
        }

        /// <summary>
        /// Unsubscribing first keeps one listener at a time, since ShowResults adds a new one each
        /// round.
        /// </summary>
        private void OnResultsClosed(MGUIGroup inResultsGroup)
        {
            _group_results.OnCloseCompleteEvent.RemoveListener(OnResultsClosed);
            pop_playAgain.SetActive(true);
            UIUtils.PlayTweenGroup(pop_playAgain, (int)WhackAPhantomTween.AskToPlayOpen, true, true	, -1f, false, -1f, -1f);
        }

        public void ShowHowToPlay()
        {
            //show or refresh the how to play popup
            pop_howToPlay.SetActive(true);
            UIUtils.PlayTweenGroup(pop_howToPlay, (int)WhackAPhantomTween.HowToPlayPopOpen, true, true	, -1f, false, -1f, -1f);
            showHud(false);
        }

        public void ShowAskToPlay()
        {
            //present option to play game
            pop_playAgain.SetActive(true);
        }

        /// <summary>
        /// Only the X button is toggled by this.
        /// </summary>
        void showHud(bool inShow)
        {
            obj_xButton.SetActive(inShow);
        }

        /// <summary>
        /// The burst text is the points, " X ", then the multiplier, for example 20 X 2; the
        /// multiplier is also passed to the burst.
        /// </summary>
        public void ShowPointBurst(Vector3 inPos, int inPoints, int inMultiplyer)
        {
            GemBreakerPointBurst pointBurst = InstantiatePointBurst(pop_pointBurst, inPos);
            if (pointBurst)
            {
                pointBurst.ShowTextBurst(inPoints.ToString() + " X " + inMultiplyer.ToString(), inMultiplyer);
            }
        }

        public void ShowPointBurst(Vector3 inPos, int inPoints)
        {
            GemBreakerPointBurst pointBurst = InstantiatePointBurst(pop_pointBurst, inPos);
            if (pointBurst)
            {
                pointBurst.ShowPointBurst(inPoints);
            }
        }

        /// <summary>
        /// Returns null without spawning when no prefab is set, and both callers check for that.
        /// Setting transform.parent keeps world scale, so local scale is reset to one afterwards.
        /// The flashup gets the game camera before ShowFlashup is given the world position.
        /// </summary>
        private GemBreakerPointBurst InstantiatePointBurst(GemBreakerPointBurst inBurstPrefab, Vector3 inWorldPos)
        {
            if (inBurstPrefab == null)
            {
                return null;
            }

            GemBreakerPointBurst pointBurst = GameObject.Instantiate(inBurstPrefab);
            if (pointBurst)
            {
                GameObject go = pointBurst.gameObject;
                UILabel_Flashup uiFlashup = go.GetComponent<UILabel_Flashup>();

                if (uiFlashup)
                {
                    go.transform.parent = uiFlashup.uiRoot.transform;
                    go.transform.localScale = Vector3.one;

                    // Initialize UILabel_Flashup
                    uiFlashup.gameCamera = _gameManager.gameCamera;
                    uiFlashup.ShowFlashup(null, inWorldPos);
                }
            }

            return pointBurst;
        }
        #endregion
    }
}
