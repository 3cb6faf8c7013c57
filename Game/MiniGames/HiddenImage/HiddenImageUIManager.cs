/*
 * Runs the hidden image mini-game's UI: it handles clicks on the title, level select, in-game and
 * result popups, shows or hides the matching objects and passes game changes to
 * HiddenImageGameManager. Several buttons only start a popup's out tween, while a separate
 * _tweenComplete method does the hiding and the state change. On level select, the level manager's
 * currentLevelIndex is the selected page and _oldLevelIndex is the page being left, whose play
 * button is turned off. Start must run before any handler, since it caches the managers and
 * subscribes to the carousel's events.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.HiddenImage
{
    public class HiddenImageUIManager : MonoBehaviour
    {
        public UICenterOnChild		levelSelectCenterOnChild;
		public UISprite					blackScreen;
		
		public UITexture				tex_theIcon;		// The item you need to find
		
		public GameObject					obj_IngameUI;													// parent item so we turn this off and on
		public GameObject					obj_IngameUI_Objective;
		public UILabel						lbl_objective;
		public GameObject					obj_objectiveImage;
		public GameObject					obj_IngameUI_Timer;				// item group for timer
		public UILabel						lbl_timer;																		// timer label
		public GameObject					obj_IngameUI_Gems;
		public UILabel						lbl_gems;
		public GameObject					obj_IngameUI_GemPulseContainer;
		public GameObject					obj_IngameUI_HintButton;				// Hint button for deactivation
		public UILabel						lbl_hintsLeftNumber;															// number of hints

		public GameObject					obj_InGameUI_StarProgressNEW_Star01_100;
		public GameObject[]					obj_InGameUI_StarProgressNew_Stars02;
		public GameObject					obj_InGameUI_StarProgressNew_Star02_100;
		public GameObject[]					obj_InGameUI_StarProgressNew_Stars03;
		public GameObject					obj_InGameUI_StarProgressNew_Star03_100;
		
		public GameObject					obj_TitleScreen;
		public GameObject					obj_SelectLevelScreen;
		public UIButton						btn_scrollLeft;
		public UIButton						btn_scrollRight;

		public GameObject					pop_roundComplete;
		public UILabel						lbl_roundxxxResults;
		public UILabel						lbl_xxxItemsFound;
		public UILabel						lbl_xxxItemsFoundGems;
		public UILabel						lbl_xHintsLeft;
		public UILabel						lbl_xHintsLeftGems;
		public UILabel						lbl_totalGemsEarned;

		public GameObject					pop_finalRoundComplete;
		public UILabel						lbl_finalRoundResults;
		public UILabel						lbl_xxxItemsFoundFinalRound;
		public UILabel						lbl_xxxItemsFoundGemsFinalRound;
		public UILabel						lbl_xHintsLeftFinalRound;
		public UILabel						lbl_xHintsLeftGemsFinalRound;
		public UILabel						lbl_totalGemsEarnedFinalRound;
		public UILabel						lbl_starGemsEarnedFinalRound;
		public GameObject					obj_star1FinalRound;
		public GameObject					obj_star2FinalRound;
		public GameObject					obj_star3FinalRound;
		public GameObject					obj_starBonusFinalRound;

		
		public GameObject					pop_infoTitleScreen;
		public GameObject					pop_infoMenuScreen;

		
		public GameObject					pop_beginningRoundInfo;
		public UILabel						lbl_roundXXXbegin;
		public UILabel						lbl_roundBeginDescription;
		
		public GameObject					pop_findXNext;
		public UILabel						lbl_findXNext;
		public GameObject                   obj_findNextImage;

		public GameObject					pop_quitConfirmation;
		public UILabel						lbl_XXXTotalGemsEarned;

		public GameObject					pop_returnToMenu;

		public GameObject					pop_321Go;
		
		public GameObject               obj_WrongClick;
        public UILabel                  lbl_WrongClick;

        private HiddenImageGameManager _game;
        private HiddenImageLevelManager _level;
        private UIScrollView _scrollView;
        private HiddenImageUILevelSelectManager _hiddenImageUILevelSelectManager;
        /// <summary>
        /// Page being left during a scroll; it stays -1 until the first arrow click or drag sets
        /// it.
        /// </summary>
        private int _oldLevelIndex = -1;
        /// <summary>
        /// Set only by dragStarted, so newChildCentered ignores the centring that follows CenterOn
        /// calls from the arrow buttons.
        /// </summary>
        private bool _levelSelectScrolling = false;


        /// <summary>
        /// The scroll view and level select manager are fetched without null checks, so both must
        /// sit on the levelSelectCenterOnChild object.
        /// </summary>
        private void Start()
        {
	        _game = HiddenImageGameManager.instance;
	        _level = _game.levelManager;

	        levelSelectCenterOnChild.onFinished += newChildCentered;
	        _scrollView = levelSelectCenterOnChild.GetComponent<UIScrollView>();
	        _scrollView.onDragStarted += dragStarted;

	        _hiddenImageUILevelSelectManager = levelSelectCenterOnChild.GetComponent<HiddenImageUILevelSelectManager>();
        }


        // round info screen

        public void BtnClicked_playNextLevel()
        {
	        // tween out round over and brief item found	        
	        UIUtils.PlayTweenGroup(pop_roundComplete, 7001);
        }
        public void btnClicked_playNextLevel_tweenComplete()
        {
	        pop_roundComplete.SetActive(false);
	        _game.PlayNextRound();	        
        }

        /// <summary>
        /// Checks round-complete first, then final-round-complete, and plays the out tween on
        /// whichever popup is showing; with neither open it goes straight to the completion step.
        /// </summary>
        public void BtnClicked_gotoMenuScreen()
        {
	        if (pop_roundComplete.activeSelf)
	        {
		        UIUtils.PlayTweenGroup(pop_roundComplete, 7101);
	        }
	        else
	        {
		        if (pop_finalRoundComplete.activeSelf) 
		        {
			        UIUtils.PlayTweenGroup(pop_finalRoundComplete, 7101);
		        }
		        else
		        {
			        BtnClicked_gotoMenuScreen_tweenComplete();
		        }
	        }
        }

        /// <summary>
        /// Hides both results popups whatever was open, then clears the level and returns to level
        /// select.
        /// </summary>
        public void BtnClicked_gotoMenuScreen_tweenComplete()
        {
	        pop_roundComplete.SetActive(false);
	        pop_finalRoundComplete.SetActive(false);
	        UIUtils.PlayTweenGroup(pop_finalRoundComplete, 9000);

	        _game.CleanupLevel();
	        showLevelSelect();
        }

        public void BtnClicked_levelSelectInfoButton()
        {
	        UIUtils.PlayTweenGroup(pop_infoMenuScreen, 7400);
	        pop_infoMenuScreen.SetActive(true);
        }

        public void BtnClicked_levelSelectInfoClose()
        {
            HiddenImageAudio.PlayExit();
            UIUtils.PlayTweenGroup(pop_infoMenuScreen, 7401);
        }

        public void BtnClicked_levelSelectInfoClose_tweenComplete()
        {
	        pop_infoMenuScreen.SetActive(false);
        }

        public void BtnClicked_titleScreenInfoButton()
        {
	        UIUtils.PlayTweenGroup(pop_infoTitleScreen,7300);
	        pop_infoTitleScreen.SetActive(true);
        }

        public void BtnClicked_titleScreenInfoClose()
        {
            HiddenImageAudio.PlayExit();
            UIUtils.PlayTweenGroup(pop_infoTitleScreen,7301);
        }

        public void BtnClicked_titleScreenInfoClose_tweenComplete()
        {
	        pop_infoTitleScreen.SetActive(false);
	        _game.titleInfoClosed();
        }


        public void BtnClicked_playLevel()
        {
	        HiddenImageAudio.PlayPlayButton();
	        obj_SelectLevelScreen.SetActive(false);
	        _game.SetUpLevel();
        }

		public void BtnClicked_playGame()
		{			
			obj_TitleScreen.SetActive(false);
			_game.titleScreenDone();
            HiddenImageAudio.PlayPlayButton();
            showLevelSelect();
		}

		/// <summary>
		/// From roundOver, levelOver, title or levelSelect it opens the quit confirmation showing
		/// total gems earned. During gameChallengeInfo or gameRunning it pauses instead: it hides
		/// gameplay and the in-game UI, shows the return-to-menu popup and calls toggleTimer(true).
		/// Other states only play the exit sound.
		/// </summary>
		public void BtnClicked_CloseGame()
		{
			HiddenImageAudio.PlayExit();
			switch (_game.gameState)
			{
				case HiddenImageGameManager.EgameState.roundOver:
                    if(_game.gameState == HiddenImageGameManager.EgameState.roundOver)
                    {
                        // Round-complete is hidden while the confirmation is up;
                        // BtnClicked_QuitConfirmationStay brings it back in the same state.
                        pop_roundComplete.gameObject.SetActive(false);
                    }

                    pop_quitConfirmation.SetActive(true);
					UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200);
					lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
					break;
				case HiddenImageGameManager.EgameState.levelOver:
					pop_quitConfirmation.SetActive(true);
					UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200);
					lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
					break;
				case HiddenImageGameManager.EgameState.title:
					pop_quitConfirmation.SetActive(true);
					UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200);
					lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
					break;
				case HiddenImageGameManager.EgameState.levelSelect:
					pop_quitConfirmation.SetActive(true);
					UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200);
					lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
					break;
				case HiddenImageGameManager.EgameState.gameChallengeInfo:
				case HiddenImageGameManager.EgameState.gameRunning:
                    _game.gameState = HiddenImageGameManager.EgameState.gamePaused;
                    _game.HideGameplay(true);
					obj_IngameUI.SetActive(false);					
					pop_returnToMenu.SetActive(true);
                    _game.toggleTimer(true);
					break;
			}
		}

		public void BtnClicked_QuitConfirmationStay()
		{
            
            pop_quitConfirmation.SetActive(false);
            if (_game.gameState == HiddenImageGameManager.EgameState.roundOver)
            {
                pop_roundComplete.gameObject.SetActive(true);
            }
		}

		public void BtnClicked_QuitConfirmationExit()
		{
			_game.Exit();
		}

		/// <summary>
		/// Leaves the paused level: gameplay is unhidden before CleanupLevel runs, then level
		/// select is shown.
		/// </summary>
		public void BtnClicked_ReturnToMenuExit()
		{
			pop_returnToMenu.SetActive(false);
			obj_IngameUI.SetActive (false);
            _game.HideGameplay(false);
			_game.CleanupLevel();
			showLevelSelect();
		}

		/// <summary>
		/// Undoes the pause from BtnClicked_CloseGame; the timer is toggled back only when gameMode
		/// is 3.
		/// </summary>
		public void BtnClicked_ReturnToMenuStay()
		{
			pop_returnToMenu.SetActive(false);
			obj_IngameUI.SetActive(true);
			_game.HideGameplay(false);
			_game.gameState = HiddenImageGameManager.EgameState.gameRunning;
			if(_game.gameMode == 3)
            {
				_game.toggleTimer(false);
            }
		}

		public void IconAnimateDone()
		{
			tex_theIcon.gameObject.SetActive(false);
		}

		public void PlayCountdownTick()
		{
			HiddenImageAudio.Play321Tick();
		}

		public void PlayCountdownGo()
		{
			HiddenImageAudio.PlayGoTick();
		}

		public void HintBtnDone()
		{
        }


		// menu screen
		
		private void showLevelSelect()
		{
			_game.gameState = HiddenImageGameManager.EgameState.levelSelect;
			obj_SelectLevelScreen.SetActive(true);
			
			if (_hiddenImageUILevelSelectManager.levelPages == null)
				_hiddenImageUILevelSelectManager.SetupScreen();
            else
                _hiddenImageUILevelSelectManager.ShowScreen();
            
            if(_level.currentLevelIndex == 0)
            {
	            btn_scrollLeft.gameObject.SetActive(false);
            }
            else
            {
	            btn_scrollLeft.gameObject.SetActive(true);
            }

            if(_level.currentLevelIndex >= _level.levelTemplates.Length - 1)
            {
	            btn_scrollRight.gameObject.SetActive(false);
            }
            else
            {
	            btn_scrollRight.gameObject.SetActive(true);
            }
		}

		
		/// <summary>
		/// Post-increment: with index 2, _oldLevelIndex becomes 2 and the current index becomes 3.
		/// The index stays in range only because the right arrow is hidden at the last level.
		/// </summary>
		public void BtnClicked_scrollRight()
		{
			_oldLevelIndex = _level.currentLevelIndex++;
			scrollLevels();
		}
		public void BtnClicked_scrollLeft()
		{
			_oldLevelIndex = _level.currentLevelIndex--;
			scrollLevels();
		}

        /// <summary>
        /// Acts only when the last result earned no stars. Each call then decrements starsEarned,
        /// and the call that brings it to 0 scrolls right if a later level exists. Example:
        /// starsEarned 2 scrolls on the second call.
        /// </summary>
        public void newStarDonePoppingIn()
        {
	        if (_game.lastStarsEarned == 0)
	        {
		        if (--_game.starsEarned == 0 && _level.currentLevelIndex < _level.levelTemplates.Length - 1)
		        {
			        BtnClicked_scrollRight();
		        }
	        }
        }

        /// <summary>
        /// Hides the arrow at whichever end the index reached, pausing the scroll view briefly, and
        /// reshows the arrow for the end just left. Example with 5 levels: moving 0→1 shows the
        /// left arrow; moving 3→4 hides the right one.
        /// </summary>
        private void buttonChq()
		{
			if (_level.currentLevelIndex == 0)
			{
				btn_scrollLeft.gameObject.SetActive(false);
				StartCoroutine(resetScrollView());
			}
			else
				if (_level.currentLevelIndex == (_level.levelTemplates.Length - 1))
				{
					btn_scrollRight.gameObject.SetActive(false);
					StartCoroutine(resetScrollView());
				}
                
            if (_oldLevelIndex == 0 && _level.currentLevelIndex != 0)
				btn_scrollLeft.gameObject.SetActive(true);
			else
				if (_oldLevelIndex == (_level.levelTemplates.Length - 1) && _level.currentLevelIndex != (_level.levelTemplates.Length - 1))
					btn_scrollRight.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Both page steps read indices that the arrow handler set just before this call:
		/// newLevelPageIn uses the new current index and oldLevelPageOut uses _oldLevelIndex.
		/// </summary>
		private void scrollLevels()
		{
			buttonChq();
			newLevelPageIn();
			oldLevelPageOut();
		}

		private void newLevelPageIn()
		{
			HiddenImageAudio.PlayLevelSelected();
			
			HiddenImageUILevelSelectPage justInPage = _hiddenImageUILevelSelectManager.levelPages[_level.currentLevelIndex];
			levelSelectCenterOnChild.CenterOn(justInPage.transform);

			// At index 3 the button turns on only if levelsStarsEarned[2] is non-zero; the index 0
			// test short-circuits, so element -1 is never read.
			if (_level.currentLevelIndex == 0 || _level.levelsStarsEarned[_level.currentLevelIndex - 1] != 0)
				justInPage.toggleButton(true);
			
			// gameMode is taken from the selected level's progress value, so it follows the
			// carousel.
			_game.gameMode = _level.levelsProgress[_level.currentLevelIndex];
		}

		private void oldLevelPageOut()
		{
			HiddenImageUILevelSelectPage goneOut = _hiddenImageUILevelSelectManager.levelPages[_oldLevelIndex];
			goneOut.toggleButton(false);
		}

		/// <summary>
		/// Run from buttonChq when an end of the list is reached; the scroll view is off for 0.5
		/// seconds.
		/// </summary>
		private IEnumerator resetScrollView()
		{
			_scrollView.enabled = false;
			yield return new WaitForSeconds(0.5f);
			_scrollView.enabled = true;
		}
		
		/// <summary>
		/// The page being left loses its play button as soon as a drag begins, before the drag's
		/// target is known.
		/// </summary>
		private void dragStarted()
		{
			_oldLevelIndex = _level.currentLevelIndex;
			oldLevelPageOut();
			_levelSelectScrolling = true;
		}

		/// <summary>
		/// Applies the page a drag settled on, taking its levelIndex. No oldLevelPageOut call is
		/// made here, because dragStarted already did that.
		/// </summary>
		private void newChildCentered()
		{
			if (!_levelSelectScrolling)
				return;
			_levelSelectScrolling = false;
			HiddenImageUILevelSelectPage centeredPage = levelSelectCenterOnChild.centeredObject.GetComponent<HiddenImageUILevelSelectPage>();
			_level.currentLevelIndex = centeredPage.levelIndex;
			newLevelPageIn();
			buttonChq();
		}
	}
}
