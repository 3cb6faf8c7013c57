/*
 * Routes the phantom game's button clicks and tween-complete callbacks to popups, HUD labels and
 * the game manager. Shared buttons read and write the manager's gameState to decide what to do.
 * Closing the info screen either returns to the title or starts play. Staying in the quit dialog
 * restores the title buttons, resumes play or reopens a result popup. Tween callbacks hide popups
 * after their closing animation. ShowResults picks the win or fail popup from the manager's
 * success flag and starts counters ticking up to the level and game totals.
 */
using UnityEngine;
using FENSANOR.NGUI;

namespace MiniGames.PhantomVortexGame
{
    public class PhantomVortexUIManager : MonoBehaviour
    {
        [Header("Title Screen Screen")]
        public GameObject obj_TitleScreen;
        public GameObject pop_infoTitleScreen;
        public GameObject grp_playNowBtn;
        public GameObject grp_howToPlayBTN;
        public GameObject grp_exitBTN;

        [Header("In Game UI")]
        public GameObject obj_IngameUI;
        public UILabel lbl_level;
        public UILabel lbl_totalPhantomCount;
        public UILabel lbl_levelGems;
        public GameObject grp_hudExitBTN;
        public GameObject[] phantomIcons;
        public GameObject[] phantomChecks;

        [Header("Level Results - WIN")]
        public GameObject pop_levelResultsWin;
        public UILabel lbl_levelResultsPhantomsTotal_win;
        public UILabel lbl_levelResultsGemsEarned_win;
        public UILabel lbl_levelResultsTotalGems_win;

        [Header("Level Results - FAIL")]
        public GameObject pop_levelResultsFail;
        public UILabel lbl_levelResultsPhantomsTotal_fail;
        public UILabel lbl_levelResultsGemsEarned_fail;
        public UILabel lbl_levelResultsTotalGems_fail;

        [Header("Quit Confirmation / Return To Menu")]
        public GameObject pop_quitConfirmation;
        public UILabel lbl_XXXTotalGemsEarned;

        /// <summary>
        /// Set in Start from the manager's singleton; every handler relies on it being set.
        /// </summary>
        private PVGameManager _game;

        /// <summary>
        /// Counters on the result labels, fetched the first time each kind of result is shown.
        /// </summary>
        private UI_Tick _tickLevelGems_win, _tickLevelTotalGems_win, _tickLevelTotalPhantoms_win;
        private UI_Tick _tickLevelGems_fail, _tickLevelTotalGems_fail, _tickLevelTotalPhantoms_fail;

        private void Start()
        {
            _game = PVGameManager.instance;
        }

        public void BtnClicked_titleScreenInfo()
        {
            PhantomVortexAudio.PlayPopUpGrow();
            // Opened from the title with the state still title, so closing it brings the title
            // buttons back.
            UIUtils.PlayTweenGroup(pop_infoTitleScreen, 7300, true, true, -1, false, -1, -1);
            pop_infoTitleScreen.SetActive(true);
            ToggleTitleButtons(false);
        }

        public void BtnClicked_titleScreenPlay()
        {
            ToggleTitleButtons(false);
            UIUtils.PlayTweenGroup(pop_infoTitleScreen, 7300, true, true, -1, false, -1, -1);
            PhantomVortexAudio.PlayPopUpGrow();
            pop_infoTitleScreen.SetActive(true);
            // Play reuses the info popup as a how-to screen and fades the title; state howToPlay
            // makes the info close call PlayGame.
            UIUtils.PlayTweenGroup(obj_TitleScreen, 10002, true, true, -1, false, -1, -1);
            _game.gameState = PVGameManager.EgameState.howToPlay;
        }

        public void BtnClicked_titleScreenExit()
        {
            ToggleTitleButtons(false);
            QuitPrompt();
        }

        public void BtnClicked_inGameHudExit()
        {
            // Pausing here halts phantom spawning, and ToggleHudButtons then hides the exit button
            // because the state is no longer running.
            _game.gameState = PVGameManager.EgameState.gamePaused;
            ToggleHudButtons();
            QuitPrompt();
        }

        public void BtnClicked_QuitConfirmationStay()
        {
            UIUtils.PlayTweenGroup(pop_quitConfirmation, 7201, true, true, -1, false, -1, -1);
            // The state tells which screen the dialog was opened from.
            if (_game.gameState == PVGameManager.EgameState.title)
                ToggleTitleButtons(true);
            else if (_game.gameState == PVGameManager.EgameState.gamePaused)
            {
                _game.gameState = PVGameManager.EgameState.gameRunning;
                ToggleHudButtons();
            }
            else
            {
                // Otherwise the dialog came from a result popup, which levelCompleteQuit hid, so
                // the matching popup is shown again.
                if (_game.success)
                    pop_levelResultsWin.gameObject.SetActive(true);
                else
                    pop_levelResultsFail.gameObject.SetActive(true);
            }
        }

        public void BtnClicked_QuitConfirmationExit()
        {
            _game.Exit();
        }

        public void BtnClicked_levelCompleteNext()
        {
            // NextLevel sets the state to running first, so the toggle after it shows the HUD exit
            // button; Retry below relies on the same order.
            _game.NextLevel();
            ToggleHudButtons();
            UIUtils.PlayTweenGroup(pop_levelResultsWin, 7101, true, true, -1, false, -1, -1);
        }

        public void BtnClicked_levelCompleteQuit()
        {
            if (_game.success)
                pop_levelResultsWin.gameObject.SetActive(false);
            else
                pop_levelResultsFail.gameObject.SetActive(false);
            QuitPrompt();
        }

        public void BtnClicked_levelCompleteRetry()
        {
            _game.Retry();
            ToggleHudButtons();
            UIUtils.PlayTweenGroup(pop_levelResultsFail, 7101, true, true, -1, false, -1, -1);
        }

        public void BtnClicked_infoScreenClose()
        {
            UIUtils.PlayTweenGroup(pop_infoTitleScreen, 7301, true, true, -1, false, -1, -1);
            // Title state means the info was opened from the title; howToPlay means play was
            // pressed.
            if (_game.gameState == PVGameManager.EgameState.title)
                ToggleTitleButtons(true);
            else
                _game.PlayGame();
        }

        public void LevelResultsWinNext_tweenComplete()
        {
            pop_levelResultsWin.SetActive(false);
        }

        public void LevelResultsRetry_tweenComplete()
        {
            pop_levelResultsFail.SetActive(false);
        }

        void ToggleTitleButtons(bool inActive)
        {
            grp_playNowBtn.SetActive(inActive);
            grp_howToPlayBTN.SetActive(inActive);
            grp_exitBTN.SetActive(inActive);
        }

        public void ToggleHudButtons()
        {
            // Exit shows only while running, so callers must change gameState before calling this.
            grp_hudExitBTN.SetActive(_game.gameState == PVGameManager.EgameState.gameRunning);
        }

        void QuitPrompt()
        {
            // Refreshes the session gem total each time the dialog opens.
            lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
            UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200, true, true, -1, false, -1, -1);
            pop_quitConfirmation.SetActive(true);
        }

        public void InitHUD()
        {
            lbl_level.text = _game.level.ToString();
            lbl_totalPhantomCount.text = _game.gameTotalPhantoms.ToString();
            lbl_levelGems.text = _game.levelTotalGemsEarned.ToString();

            // Shows one icon per phantom this level, up to MAX_PHANTOMS, and clears every check;
            // phantomChecks needs at least as many entries as phantomIcons.
            for (int i = 0, length = phantomIcons.Length; i < length; ++i)
            {
                phantomIcons[i].SetActive(i < _game.level && i < PVGameManager.MAX_PHANTOMS); 
                phantomChecks[i].SetActive(false);
            }
        }

        public void InfoScreenClose_tweenComplete()
        {
            pop_infoTitleScreen.SetActive(false);
        }

        public void TitleScreenClose_tweenCompete()
        {
            obj_TitleScreen.SetActive(false);
        }

        public void QuitConfirmationStay_tweenCompete()
        {
            pop_quitConfirmation.SetActive(false);
        }        

        public void DisplayPhantomIcons(bool inActive)
        {
           // Touches only the first level icons, bounded by the array length.
           for(int i = 0; i < _game.level && i < phantomIcons.Length; ++i)
           {
            phantomIcons[i].SetActive(inActive);
           }
        }
        public void ShowResults()
        {
            // Both branches do the same steps with different popups, stings and labels.
            if (_game.success)
            {
                PhantomVortexAudio.PauseMusic();
                PhantomVortexAudio.PlayStingerSuccess();
                // The first counter stands in for all three when deciding whether the cache is
                // filled.
                if (!_tickLevelGems_win)
                {
                    _tickLevelGems_win = lbl_levelResultsGemsEarned_win.GetComponent<UI_Tick>();
                    _tickLevelTotalGems_win = lbl_levelResultsTotalGems_win.GetComponent<UI_Tick>();
                    _tickLevelTotalPhantoms_win = lbl_levelResultsPhantomsTotal_win.GetComponent<UI_Tick>();
                }

                pop_levelResultsWin.SetActive(true);
                UIUtils.PlayTweenGroup(pop_levelResultsWin, 7100, true, true, -1, false, -1, -1);

                tickIt(_tickLevelGems_win, _game.levelTotalGemsEarned.ToString(), lbl_levelResultsGemsEarned_win.text);
                tickIt(_tickLevelTotalGems_win, _game.gameTotalGemsEarned.ToString(), lbl_levelResultsTotalGems_win.text);
                tickIt(_tickLevelTotalPhantoms_win, _game.gameTotalPhantoms.ToString(), lbl_levelResultsPhantomsTotal_win.text);
            }
            else
            {
                PhantomVortexAudio.PauseMusic();
                PhantomVortexAudio.PlayStingerFail();
                if (!_tickLevelGems_fail)
                {
                    _tickLevelGems_fail = lbl_levelResultsGemsEarned_fail.GetComponent<UI_Tick>();
                    _tickLevelTotalGems_fail = lbl_levelResultsTotalGems_fail.GetComponent<UI_Tick>();
                    _tickLevelTotalPhantoms_fail = lbl_levelResultsPhantomsTotal_fail.GetComponent<UI_Tick>();
                }

                pop_levelResultsFail.SetActive(true);
                UIUtils.PlayTweenGroup(pop_levelResultsFail, 7100, true, true, -1, false, -1, -1);

                tickIt(_tickLevelGems_fail, _game.levelTotalGemsEarned.ToString(), lbl_levelResultsGemsEarned_fail.text);
                tickIt(_tickLevelTotalGems_fail, _game.gameTotalGemsEarned.ToString(), lbl_levelResultsTotalGems_fail.text);
                tickIt(_tickLevelTotalPhantoms_fail, _game.gameTotalPhantoms.ToString(), lbl_levelResultsPhantomsTotal_fail.text);
            }

        }

        void tickIt(UI_Tick inTick, string inText, string inLblText)
        {
            inLblText = "00";
            inTick.enabled = false;
            // The counter's maximum comes from the given number text, e.g. 9 for a level gem total
            // of 9, and it restarts toward that value.
            inTick.m_max = float.Parse(inText);
            inTick.Reset();
            inTick.enabled = true;
        }
    }
}
