/*
 * Drives the Cookoff menus, popups, HUD and tutorial hints, and forwards player choices to
 * CookoffGameManager. Navigation goes from level select to stage select, then an optional How To
 * Play popup, the Your Goal popup and play. During play, a continue/menu/replay popup and a quit
 * popup pause the game, and the level-complete popup offers next, replay or menu. Each screen is
 * shown by activating it and playing an in tween group through UIUtils.PlayTweenGroup, and hidden
 * by playing an out group. The *_tweenComplete methods deactivate popups or clear the
 * Opening/Closing flags that gate button clicks. UpdateScore animates the score bar, label and
 * three HUD stars, and ResetScore returns them to zero.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections.Generic;

namespace MiniGames.Cookoff
{
    public class CookoffUIManager : ManagedBehaviour
    {
        //The HUD Header
        [Header("Score")]
        public GameObject _hud;
        public UITexture HUD_Star1;
        public UITexture HUD_Star2;
        public UITexture HUD_Star3;
        /// <summary>
        /// Tween group ids passed to UIUtils.PlayTweenGroup to choose which tween group plays on
        /// the target object; the fields below follow the same in/out pairing.
        /// </summary>
        public int HUD_tweenIn = 6800;
        public int HUD_tweenOut = 6801;
        /// <summary>
        /// These three ids equal paw_1/2/3_tweenIn but are played on the HUD star objects, not the
        /// level-complete paws.
        /// </summary>
        private int HUD_Star1_tweenIn = 8000;
        private int HUD_Star2_tweenIn = 8001;
        private int HUD_Star3_tweenIn = 8002;
        /// <summary>
        /// Running score tweens are kept so a new UpdateScore or ResetScore can kill them before
        /// they keep writing to the bar or label.
        /// </summary>
        private Tweener _scoreTween;
        private Tweener _lastUpdatedScoreTween;
        [SerializeField]
        private UIProgressBar _scoreBar;
        [SerializeField]
        private UILabel _scoreLabel;
        /// <summary>
        /// Each flag is set the first time its star threshold is reached, so the star tween and
        /// sound fire once per run; ResetScore clears them.
        /// </summary>
        private bool _hasOneStar;
        private bool _hasTwoStar;
        private bool _hasThreeStar;
        /// <summary>
        /// Score value currently shown on the label. UpdateScore tweens it toward the new score and
        /// uses its difference from the new score to size the tween duration.
        /// </summary>
        private int _lastUpdatedScore;
        [SerializeField]
        private GameObject _closeButton;
        [Header("Popup - Your Goal")]
        [SerializeField]
        public GameObject _pop_yourGoal;
        public UILabel lbl_yourGoal_level;
        public UILabel lbl_yourGoal_gemCount;
        private int _yourGoal_tweenIn= 7100;
        private int _yourGoal_tweenOut = 7101;

        [Header("Popup - Quit Game Confirmation")]
        [SerializeField]
        private GameObject _pop_quitGameConfirmation;
        private int _quitGameConfirmation_tweenIn = 7200;
        private int _quitGameConfrimation_tweenOut = 7201;

        [Header("Popup - Level Complete")]
        [SerializeField]
        public GameObject _pop_levelComplete;
        private int _levelComplete_tweenIn = 7300;
        private int _levelComplete_tweenOut = 7301;
        public UILabel lbl_levelComplete_gemsThisRound;
        public UILabel lbl_levelComplete_bonusGems;
        public UILabel lbl_levelComplete_header;
        public UITexture obj_levelComplete_paw_1;
        public UITexture obj_levelComplete_paw_2;
        public UITexture obj_levelComplete_paw_3;
        public UIButton nextLevelBtn;
        private int paw_1_tweenIn = 8000;
        private int paw_2_tweenIn = 8001;
        private int paw_3_tweenIn = 8002;

        [Header("Popup - How To Play")]
        [SerializeField]
        public GameObject _pop_howToPlay;
        public GameObject _pop_howToPlay_iOS;
        public GameObject _pop_howToPlay_PCMAC;
        private int _howToPlay_tweenIn = 7400;
        private int _howToPlay_tweenOut = 7401;

        [Header("Popup - More Info")]
        [SerializeField]
        public GameObject _pop_moreInfo;
       

        [Header("Popup - Main Gameplay ContinueMenuReplay Confirmation")]
        [SerializeField]
        public GameObject _pop_CMRconf;
        private int _CMRconf_tweenIn = 7600;
        private int _CMRconf_tweenOut = 7601;

        [Header("Screen - Level Select")]
        [SerializeField]
        public GameObject _screen_levelSelect;
        public UIButton btn_levelSelect_MelvillesHut;
        public UIButton btn_levelSelect_SarepiaTheater;
        public GameObject obj_levelSelect_SarepiaTheater_locked;
        private int _levelSelect_tweenIn = 3;
        private int _levelSelect_tweenOut = 4;
        /// <summary>
        /// True from ShowLevelSelect until the level-select in tween completes; level buttons
        /// ignore clicks meanwhile.
        /// </summary>
        private bool _screen_levelSelect_Opening;

        [Header("Screen - Stage Select")]
        [SerializeField]
        public GameObject _screen_stageSelect;
        public CookoffUIStageSelectButton _stageSelectBtnPrefab;
        public UIGrid _stageSelectGrid;
        public int _stageSelect_tweenIn = 10003;
        public int _stageSelect_tweenOut = 10004;
        /// <summary>
        /// The stage-select flags block the back and stage buttons while that screen is animating
        /// in or out, so a click cannot trigger a second navigation mid-transition.
        /// </summary>
        private bool _stageSelect_Closing;
        private bool _stageSelect_Opening;
        /// <summary>
        /// Buttons cloned from _stageSelectBtnPrefab; ShowStageSelect destroys and rebuilds them on
        /// every call.
        /// </summary>
        private List<CookoffUIStageSelectButton> _stageButtons = new List<CookoffUIStageSelectButton>();

        [Header("Template - Stage Select Button")]
        [SerializeField]
        public GameObject obj_stageSelectButtonTemplate;
        public UILabel lbl_stageSelectButton_Level_locked;
        public UILabel lbl_stageSelectButton_Level_active;
        public GameObject obj_stageSelectButton_locked;
        public GameObject obj_stageSelectButton_star_1;
        public GameObject obj_stageSelectButton_star_2;
        public GameObject obj_stageSelectButton_star_3;

        [Header("Template - Interactive Tutorial Elements")]
        [SerializeField]
        public GameObject obj_Tut_arrow;
        public GameObject obj_Tut_paw;
        public Transform tut_paw_tweenTarget;
        public AnimationCurve tut_paw_tweenEase;
        public GameObject obj_Tut_instructionalText;
        public UILabel lbl_tut_instructionText;
        public Transform Tut_instructionTextContainer;
        private int tut_instruction_tweenIn = 7003;

        [Header("Debug")]
        [SerializeField]
        private bool _unlockAllLevels;

		/// <summary>
		/// Cached in MStart; methods that call _game depend on MStart having run first.
		/// </summary>
		private CookoffGameManager _game;

        // Use this for initialization
        public override void MStart()
        {
            base.MStart();
            _game = CookoffGameManager.instance;
            // The debug unlock only takes effect in the editor; builds force it off before any
            // screen reads it.
            if (!Application.isEditor)
            {
                _unlockAllLevels = false;
            }
            // Starts the HUD with an empty bar, a "0" label and hidden stars.
            ResetScore();
        }
        #region HUD tween call functions
        public void HUD_tweenOut_tweenComplete()
        {
        }
        #endregion

        //---------------------------------------
        #region Popup Tween Call Functions

        public void _yourGoal_tweenOut_tweenComplete()
        {
            // put whatever logic you want after the tween finishes here
            // for example
            _pop_yourGoal.SetActive(false);
        }

        public void _quitGameConfrimation_tweenOut_tweenComplete()
        {
            // put whatever logic you want after the tween finishes here
            // for example
            _pop_quitGameConfirmation.SetActive(false);
        }

        public void _levelComplete_tweenOut_tweenComplete()
        {
            // put whatever logic you want after the tween finishes here
            // for example
            _pop_levelComplete.SetActive(false);
        }

        public void _howToPlay_tweenOut_tweenComplete()
        {
            // put whatever logic you want after the tween finishes here
            // for example
            _pop_howToPlay.SetActive(false);
        }
        #endregion

        public void _CMRconf_tweenOut_tweenComplete()
        {
            // put whatever logic you want after the tween finishes here
            // for example
            _pop_CMRconf.SetActive(false);
            // If the level-complete popup opened while this popup was closing, the close button
            // stays hidden, keeping the state ShowLevelComplete set up.
            if (!_pop_levelComplete.activeInHierarchy)
            {
                ShowCloseButton();
            }
        }

        //---------------------------------------
        #region Screen - Level Select
        public void _levelSelect_tweenIn_tweenComplete()
        {
            // put whatever logic you want after the tween finishes here
            // for example
            _screen_levelSelect_Opening = false;
        }
        #endregion

        //---------------------------------------
        #region Screen - Stage Select
        public void _stageSelect_TweenIn_tweenComplete()
        {
            // Clearing these flags here re-enables the stage-select buttons once the matching
            // tween finishes.
            _stageSelect_Opening = false;
        }
        public void _stageSelect_tweenOut_tweenComplete()
        {
            _stageSelect_Closing = false;
        }
        #endregion

        public void tut_instruction_tweenOut_tweenComplete()
        {

        }
        #region Click event listeners
        //---------------------------------------

        //---------------------------------------

        //---------------------------------------
        #region Popup - Main Gameplay ContinueMenuReplay Confirmation

        public void btnClicked_CMRconf_continue()
        {
            // HideCMRConfirmation also unpauses, so the game is resumed and input unblocked either
            // way.
            _game.UnPause();
            HideCMRConfirmation();
        }

        /// <summary>
        /// Abandons the stage: audio is reset, the stage is removed and the score cleared before
        /// returning to stage select for the same level with the HUD tweening out.
        /// </summary>
        public void btnClicked_CMRconf_menu()
        {
            CookoffAudio.ResetAudio();
            HideCMRConfirmation();
			CookoffGameManager.instance.RemoveCurrentStage();
            ResetScore();
            ShowStageSelect();
            _closeButton.SetActive(true);
            CloseHUD();
        }

        /// <summary>
        /// The stage is removed here, and the Your Goal popup's play button later restarts it via
        /// RestartCurrentStage.
        /// </summary>
        public void btnClicked_CMRconf_replayLevel()
        {
            CookoffAudio.ResetAudio();
            HideCMRConfirmation();
            ClosePawTutorial();
			CookoffGameManager.instance.RemoveCurrentStage();
			ResetScore();
			OpenYourGoal();
			ShowHUD();
        }

		public void HideCMRConfirmation()
		{
            // Undoes both effects of OpenCMRConfirmation, resuming the game and accepting input
            // again.
            _game.UnPause();
            _game.BlockInput(false);
			
			if (_pop_quitGameConfirmation)
			{
				UIUtils.PlayTweenGroup(_pop_CMRconf,_CMRconf_tweenOut);
			}
		}
		public void OpenCMRConfirmation()
		{
			// The popup is skipped entirely when no object is assigned, so nothing is paused or
			// blocked in that case.
			if(_pop_CMRconf)
			{
                HideCloseButton();
				_pop_CMRconf.SetActive(true);
				UIUtils.PlayTweenGroup(_pop_CMRconf,_CMRconf_tweenIn);
                _game.BlockInput(true);
				// Pausing only when not already paused avoids calling Pause twice, for example
				// when the quit popup already paused the game.
				if (!_game.IsPaused())
				{
                    _game.Pause();
				}
			}
		}
        #endregion

        //---------------------------------------
        #region Screen - Level Select

        public void ShowLevelSelect()
        {
            // The music change at the end still runs when no level-select screen is assigned.
            if (_screen_levelSelect)
            {
                _screen_levelSelect_Opening = true;
                _screen_levelSelect.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(_screen_levelSelect,_levelSelect_tweenIn);

                // The locked overlay shows only when the theater is neither unlocked by the game
                // manager nor unlocked by the debug flag.
                obj_levelSelect_SarepiaTheater_locked.SetActive(!CookoffGameManager.instance.TheaterIsUnlocked() && !_unlockAllLevels);
            }
            CookoffAudio.StopCookoffLoops();
            CookoffAudio.PlayMusicSplash();
        }

        public void CloseLevelSelect()
        {
            if (_screen_levelSelect)
            {
                UIUtils.PlayTweenGroup(_screen_levelSelect,_levelSelect_tweenOut);
            }
        }

        public void btnClicked_levelSelect_melvillesHut()
        {
            // Ignored while stage select is still closing or level select is still opening, so a
            // fast click cannot start a second transition.
            if (!_stageSelect_Closing && !_screen_levelSelect_Opening)
            {
                CloseLevelSelect();
                CookoffGameManager.instance.SelectLevel(CookoffLevel.JuiceHut);
                ShowStageSelect();
            }
        }

        public void btnClicked_levelSelect_sarepiaTheater()
        {
            if (!_stageSelect_Closing && !_screen_levelSelect_Opening)
            {
                // Clicks on a locked theater do nothing; the screen stays open.
                if (CookoffGameManager.instance.TheaterIsUnlocked() || _unlockAllLevels)
                {
                    CloseLevelSelect();
                    CookoffGameManager.instance.SelectLevel(CookoffLevel.Theater);
                    ShowStageSelect();
                }
            }
        }
        #endregion

        //---------------------------------------
        #region Screen - Stage Select
        public void ShowStageSelect()
        {
            if (_screen_stageSelect)
            {
                _stageSelect_Opening = true;
                // Rank of the previous stage in the list; a stage's button is unlocked only when
                // that rank is above zero.
                int lastStage;

                for (int i = 0; i < _stageButtons.Count; i++)
                {
                    // Buttons from the previous visit are destroyed so the grid only holds buttons
                    // for the currently selected level.
                    Destroy(_stageButtons[i].gameObject);
                }
                _stageButtons.Clear();

                // The template is activated so its clones start active, then deactivated after the
                // loop so it does not appear in the grid itself.
                _stageSelectBtnPrefab.gameObject.SetActive(true);
                List<CookoffStageData> stages = CookoffGameManager.instance.GetCurrentStageConfigs();

                // Seeded with 1 so the first stage always counts as following a ranked stage and
                // is unlocked.
                int thisStageRank = 1;

                for (int i = 0; i < stages.Count; i++)
                {
                    lastStage = thisStageRank;
                    CookoffUIStageSelectButton newButton = Instantiate(_stageSelectBtnPrefab, _stageSelectBtnPrefab.transform.parent);
                    // Ranks are cached by UserVarDefID on the game manager, so user data is read
                    // only the first time a stage is shown. Example: ranks 2, 0, 1 give stage 0
                    // unlocked (lastStage 1), stage 1 unlocked (lastStage 2) and stage 2 locked
                    // (lastStage 0).
                    if (!CookoffGameManager.instance._rankCache.TryGetValue(stages[i].UserVarDefID, out thisStageRank))
                    {
                        thisStageRank = MiniGameUserData.Cookoff.GetRank(stages[i]);
                        CookoffGameManager.instance._rankCache[stages[i].UserVarDefID] = thisStageRank;
                    }
                    // The debug flag unlocks every button regardless of the previous stage's rank.
                    newButton.Setup(lastStage > 0 || _unlockAllLevels, i, thisStageRank, stages[i].HasReward);
                    _stageButtons.Add(newButton);
                }

                _stageSelectBtnPrefab.gameObject.SetActive(false);

                // The grid lays out the freshly instantiated buttons on its next reposition.
                _stageSelectGrid.repositionNow = true;
                _screen_stageSelect.SetActive(true);
                UIUtils.PlayTweenGroup(_screen_stageSelect,_stageSelect_tweenIn);
            }
        }

        public void CloseStageSelect()
        {
            if (_screen_stageSelect)
            {
                _stageSelect_Closing = true;
                UIUtils.PlayTweenGroup(_screen_stageSelect,_stageSelect_tweenOut);
            }
        }

        public void btnClicked_stageSelect_back()
        {
            if (!_stageSelect_Opening && !_stageSelect_Closing)
            {
                CloseStageSelect();
                ShowLevelSelect();
            }
        }

        public void btnClicked_stageSelect_selectStage(CookoffUIStageSelectButton inButton)
        {
            if (!_stageSelect_Opening && !_stageSelect_Closing)
            {
                // The stage is selected before the popups open because OpenYourGoal reads
                // MaxTipAmountForStage and CurrentStageNum from the manager.
                CookoffGameManager.instance.SelectStage(inButton.stageNum);
                CloseStageSelect();
                //if on juice hut stage 1
                if (_game.ChosenLevel == CookoffLevel.JuiceHut && inButton.stageNum == 0)
                {
                    // Only the first Juice Hut stage shows How To Play first; closing it then
                    // opens Your Goal, so both paths reach the same popup.
                    ShowHowToPlay();
                }
                else
                {
                    OpenYourGoal();
                }
                ShowHUD();
            }
        }
        #endregion
        public void btnClicked_selectALevel_xButton()
        {

        }

        public void btnClicked_moreInfo_close()
        {
        }
        //---------------------------------------

        //---------------------------------------
        #region Popup - How To Play
        public void ShowHowToPlay()
        {
            if (_pop_howToPlay)
            {
                HideCloseButton();
                _pop_howToPlay.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(_pop_howToPlay,_howToPlay_tweenIn);
            }
        }

        public void btnClicked_howToPlay_close()
        {
            if (_pop_howToPlay)
            {
                UIUtils.PlayTweenGroup(_pop_howToPlay,_howToPlay_tweenOut);
            }
            // Your Goal opens even when no How To Play popup is assigned.
            OpenYourGoal();
        }
        #endregion
        #endregion
        //---------------------------------------
        #region Popup - Level Complete

        public void ShowLevelComplete(int inGemsEarned, int inRank)
        {
            CookoffAudio.StopCookoffMusic();
            CookoffAudio.MuteIceMachineLp();
            CookoffAudio.StopPopcornLp();
            // If the pause popup is up, hiding it unpauses and unblocks input. Its tween-complete
            // handler then leaves the close button hidden because this popup is active by then.
            // Otherwise the close button is hidden directly.
            if (_pop_CMRconf.activeInHierarchy)
            {
                HideCMRConfirmation();
            }
            else
            {
                HideCloseButton();
            }
            if (_pop_levelComplete)
            {
                _pop_levelComplete.gameObject.SetActive(true);
                UIUtils.PlayTweenGroup(_pop_levelComplete,_levelComplete_tweenIn);
                // The localized header text is a format string, filled with the current stage
                // number.
                lbl_levelComplete_header.text = string.Format(ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(lbl_levelComplete_header.localizationDefID, true).localizedString, CookoffGameManager.instance.CurrentStageNum);
                UI_Tick gemsThisRoundTick = lbl_levelComplete_gemsThisRound.GetComponent<UI_Tick>();
                // The gem counter is given the gems earned as its maximum and reset before the
                // popup shows it.
                gemsThisRoundTick.m_max = inGemsEarned;
                gemsThisRoundTick.Reset();
                //reset stamps
                obj_levelComplete_paw_1.color = obj_levelComplete_paw_2.color = obj_levelComplete_paw_3.color = new Color(1, 1, 1, 0);

                // The paws are first made transparent white, then one paw is tweened in per rank
                // point: rank 2 shows paws 1 and 2, rank 0 shows none.
                if (inRank > 0)
                {
                    obj_levelComplete_paw_1.gameObject.SetActive(true);
                    CookoffAudio.PlayGoalMetResults1();
                    UIUtils.PlayTweenGroup(obj_levelComplete_paw_1.gameObject, paw_1_tweenIn);
                }
                if (inRank > 1)
                {
                    obj_levelComplete_paw_2.gameObject.SetActive(true);
                    // The sound for this paw uses its TweenColor delay, so sound and fade start
                    // together; 0.5 seconds is used when the paw has no TweenColor.
                    float delay = 0.5f;
                    TweenColor delayPawColor = obj_levelComplete_paw_2.GetComponent<TweenColor>();
                    if (delayPawColor != null)
                    {
                        delay = delayPawColor.delay;
                    }
                    CookoffAudio.PlayGoalMetResults2(delay);
                    UIUtils.PlayTweenGroup(obj_levelComplete_paw_2.gameObject, paw_2_tweenIn);
                }
                if (inRank > 2)
                {
                    obj_levelComplete_paw_3.gameObject.SetActive(true);
                    float delay = 0.5f;
                    TweenColor delayPawColor = obj_levelComplete_paw_3.GetComponent<TweenColor>();
                    if (delayPawColor != null)
                    {
                        delay = delayPawColor.delay;
                    }
                    CookoffAudio.PlayGoalMetResults3(delay);
                    UIUtils.PlayTweenGroup(obj_levelComplete_paw_3.gameObject, paw_3_tweenIn);
                }
                // Next stage is offered only when one exists and this run earned at least one paw.
                nextLevelBtn.isEnabled = (CookoffGameManager.instance.HasNextStage() && inRank > 0);
            }
        }

        public void CloseLevelComplete()
        {
            if (_pop_levelComplete)
            {
                UIUtils.PlayTweenGroup(_pop_levelComplete,_levelComplete_tweenOut);
            }
        }

        public void btnClicked_levelComplete_nextStage()
        {
            // Does nothing when there is no next stage, leaving the popup open.
            if (CookoffGameManager.instance.HasNextStage())
            {
                CloseLevelComplete();
                // The next stage is selected before OpenYourGoal so the popup shows the new
                // stage's number and tip target.
                CookoffGameManager.instance.SelectNextStage();
                ResetScore();
                OpenYourGoal();
            }
        }

        public void btnClicked_levelComplete_replayStage()
        {
            if (_pop_levelComplete)
            {
                UIUtils.PlayTweenGroup(_pop_levelComplete,_levelComplete_tweenOut);
            }
            // Replay keeps the current stage selected; the Your Goal play button restarts it.
            ResetScore();
            OpenYourGoal();
            ShowHUD();
            ShowCloseButton();
        }

        public void btnClicked_levelComplete_toMenu()
        {
            CloseLevelComplete();
            ResetScore();
            CloseHUD();
            ShowLevelSelect();
            ShowCloseButton();
        }
        #endregion
        //---------------------------------------

        //---------------------------------------
        #region Popup - Your Goal

        private void OpenYourGoal()
        {
            // Fills the gem target and the localized stage title from the game manager on each
            // open. Hiding the close button keeps quit unavailable until play starts.
            _pop_yourGoal.SetActive(true);
            lbl_yourGoal_gemCount.text = CookoffGameManager.instance.MaxTipAmountForStage().ToString();
            lbl_yourGoal_level.text = string.Format(ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(lbl_yourGoal_level.localizationDefID, true).localizedString, CookoffGameManager.instance.CurrentStageNum);
            UIUtils.PlayTweenGroup(_pop_yourGoal, _yourGoal_tweenIn);
            HideCloseButton();
        }

        public void btnClicked_yourGoalPop_play()
        {
            if (_pop_yourGoal)
            {
                UIUtils.PlayTweenGroup(_pop_yourGoal,_yourGoal_tweenOut);
            }
			// Play begins from the Your Goal popup, whichever path led here (stage select, How To
			// Play, next stage or replay).
			CookoffGameManager.instance.RestartCurrentStage();
            ShowCloseButton();
        }
        #endregion
        //---------------------------------------

        #region Tutorialization
        //---------------------------------------
        public void OpenPawTutorial(Vector2 inStartPos, Vector2 inEndPos, string inTutorialText, Vector2 inTextPos)
        {
            // Killing tweens on the target first stops a previous looping paw move, so repeated
            // calls don't stack movements.
            tut_paw_tweenTarget.DOKill();
            if (inStartPos != inEndPos)
            {
                obj_Tut_paw.SetActive(true);
                obj_Tut_arrow.SetActive(false);
                tut_paw_tweenTarget.transform.localPosition = inStartPos;
                // Loops forever (-1) with restart: the paw jumps back to the start and moves to
                // the end over 2.5 seconds, using the inspector ease curve.
                tut_paw_tweenTarget.DOLocalMove(inEndPos, 2.5f).SetLoops(-1, LoopType.Restart).SetEase(tut_paw_tweenEase);
            }
            else
            {
                // Equal start and end positions mean no drag to show, so a static arrow marks the
                // spot instead of the paw.
                obj_Tut_arrow.transform.localPosition = inStartPos;
                obj_Tut_paw.SetActive(false);
                obj_Tut_arrow.SetActive(true);
            }

            lbl_tut_instructionText.text = inTutorialText;
            Tut_instructionTextContainer.localPosition = inTextPos;


            // An empty string hides the instruction panel; any other text is shown with its in
            // tween at inTextPos.
            if (inTutorialText != string.Empty)
            {
                obj_Tut_instructionalText.SetActive(true);
                UIUtils.PlayTweenGroup(obj_Tut_instructionalText, tut_instruction_tweenIn);
            }
            else
            {
                obj_Tut_instructionalText.SetActive(false);
            }
        }

        public void ClosePawTutorial()
        {
            obj_Tut_paw.SetActive(false);
            obj_Tut_arrow.SetActive(false);
            obj_Tut_instructionalText.SetActive(false);
        }
        #endregion
        //---------------------------------------

        public void UpdateScore(int curScore,int maxScore)
        {
            // Duration grows with the score jump: 0.2 seconds per 10 points. Going from 0 to 50
            // gives (50 / 10) * 0.2 = 1 second.
            float duration = ((curScore - _lastUpdatedScore) / 10f) * 0.2f;
            CookoffAudio.PlayGemCounterLp(duration);
            if (_scoreTween != null)
            {
                _scoreTween.Kill();
            }
            // The bar tweens from its current value to the fraction curScore / maxScore. For
            // example, 75 of 100 moves it to 0.75.
            _scoreTween = DOTween.To(
                () => { return _scoreBar.value; },
                (float x) => { _scoreBar.value = x; },
                (float)curScore / (float)maxScore,
                duration
            ).SetEase(Ease.InOutQuad);

            // Star thresholds are half, three quarters and all of maxScore; with maxScore 200 they
            // are 100, 150 and 200.
            float oneStarScore = maxScore * 0.5f;
            float twoStarScore = maxScore * 0.75f;
            float threeStarScore = maxScore;

            if (_lastUpdatedScoreTween != null)
            {
                _lastUpdatedScoreTween.Kill();
            }
            // The shown score counts up over the same duration as the bar. Each update rewrites
            // the label and checks the thresholds against the animated value, so stars appear as
            // the count passes them rather than at the end.
            _lastUpdatedScoreTween = DOTween.To(
            () => { return _lastUpdatedScore; },
            (int x) => { _lastUpdatedScore = x; },
                curScore,
            duration
            ).SetEase(Ease.InOutQuad).OnUpdate(() =>{
                _scoreLabel.text = _lastUpdatedScore.ToString();
                if (!_hasOneStar && _lastUpdatedScore >= oneStarScore)
                {
                    UIUtils.PlayTweenGroup(HUD_Star1.gameObject, HUD_Star1_tweenIn);
                    _hasOneStar = true;
                    CookoffAudio.PlayGoalMetHUD1();
                }
                if (!_hasTwoStar && _lastUpdatedScore >= twoStarScore)
                {
                    UIUtils.PlayTweenGroup(HUD_Star2.gameObject, HUD_Star2_tweenIn);
                    _hasTwoStar = true;
                    CookoffAudio.PlayGoalMetHUD2();
                }
                if (!_hasThreeStar && _lastUpdatedScore >= threeStarScore)
                {
                    UIUtils.PlayTweenGroup(HUD_Star3.gameObject, HUD_Star3_tweenIn);
                    _hasThreeStar = true;
                    CookoffAudio.PlayGoalMetHUD3();
                }
            });
        }

        public void ResetScore()
        {
            // Running score tweens are killed first; otherwise they would overwrite the zeroed bar
            // and label on their next update.
            if (_scoreTween != null)
            {
                _scoreTween.Kill();
            }
            if (_lastUpdatedScoreTween != null)
            {
                _lastUpdatedScoreTween.Kill();
            }
            _scoreLabel.text = "0";
            HUD_Star1.color = new Color(1, 1, 1, 0);
            _hasOneStar = false;
            HUD_Star2.color = new Color(1, 1, 1, 0);
            _hasTwoStar = false;
            HUD_Star3.color = new Color(1, 1, 1, 0);
            _hasThreeStar = false;
            _scoreBar.value = 0;
            _lastUpdatedScore = 0;
        }
        public void ShowHUD()
        {
            if (_hud)
            {
                _hud.SetActive(true);
                UIUtils.PlayTweenGroup(_hud,HUD_tweenIn);
            }
        }

        public void CloseHUD()
        {
            if (_hud)
            {
                UIUtils.PlayTweenGroup(_hud,HUD_tweenOut);
            }
        }

        public void BtnClicked_TryClose()
        {
            // The close button is hidden while the quit popup is open;
            // BtnClicked_QuitGameConfirmation_No shows it again.
            HideCloseButton();
            ShowQuitConfirmation();
        }

        public void HideCloseButton()
        {
            _closeButton.SetActive(false);
        }

        public void ShowCloseButton()
        {
            _closeButton.SetActive(true);
        }

        public void BtnClicked_QuitGameConfirmation_Yes()
        {
            if (_game)
            {
                _game.ExitGame();
            }
        }

        public void BtnClicked_QuitGameConfirmation_No()
        {
            HideQuitConfirmation();
            ShowCloseButton();
        }

        public void ShowQuitConfirmation()
        {
            if (_pop_quitGameConfirmation)
            {
                _pop_quitGameConfirmation.SetActive(true);
                UIUtils.PlayTweenGroup(_pop_quitGameConfirmation,_quitGameConfirmation_tweenIn);
                // The game is paused only if it is not already paused, matching
                // OpenCMRConfirmation.
                if (!_game.IsPaused())
                {
                    _game.Pause();
                }
            }
        }

        public void HideQuitConfirmation()
        {
            // Unpauses before the popup tweens out, so play resumes during the out animation.
            _game.UnPause();
            if (_pop_quitGameConfirmation)
            {
                UIUtils.PlayTweenGroup(_pop_quitGameConfirmation,_quitGameConfrimation_tweenOut);
            }
        }
    }
}
