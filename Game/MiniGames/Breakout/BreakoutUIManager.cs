/*
 * Runs the Breakout menus and popups: the title screen, the grid of level buttons, the in-game
 * score and lives display, the win and fail results, and the quit and return-to-menu prompts.
 * Button handlers read and set the shared game manager's gameState and level index and call its
 * CleanupLevel and SetUpLevel, so whichever popup or state is active decides what the next handler
 * does. SetupLevelSelectScreen must run before UpdateLevelButtons, because it builds the button
 * list that later refreshes walk. Some popups close in two steps: one handler plays a closing
 * tween, and a matching _tweenComplete method hides the object and moves on.
 */
using UnityEngine;
using System.Collections.Generic;



namespace MiniGames.Breakout
{
	public class BreakoutUIManager : MonoBehaviour
	{
		
		// ------------- TITLE SCREEN UI -------------
		[Header("Title Screen Screen"), Space(5)]
		public GameObject obj_TitleScreen;
        public GameObject pop_infoTitleScreen;

        public GameObject grp_playNowBtn;
        public GameObject grp_howToPlayBTN;
        public GameObject grp_exitBTN;


        // ------------- LEVEL SELECT UI -------------
 
        public GameObject obj_levelSelectScreen;
        public GameObject pop_infoMenuScreen;
		public GameObject pop_infoMenuScreen_iOS;
		public GameObject pop_infoMenuScreen_PCMAC;

		public BreakoutUILevelSelectButton 	levelSelectButtonPrefab;
		[Header("Level Select Screen")]
		public float 						levelSelectButtonWidth 	= 150;
		public float 						levelSelectButtonHeight 	= 200;
		public float 						levelSelectPadding 		= 10;
		public UIScrollView					levelSelectScrollView;
		
		/// <summary>
		/// Worked out in SetupLevelSelectScreen from the scroll view's width.
		/// </summary>
		private int 				_levelSelectButtonsPerRow;
		/// <summary>
		/// Stays true until showLevelSelect runs once, so the entry tween and sound only play on
		/// the first visit.
		/// </summary>
		private bool 				_levelSelectFirstTime 	= true;
		/// <summary>
		/// One button per level, in level order, so a list index is also that button's level index;
		/// it stays null until SetupLevelSelectScreen gets both the scroll view and the prefab.
		/// </summary>
		private List<BreakoutUILevelSelectButton> 	_buttons;
		private BreakoutGameManager _game;
		private UIScrollView _scrollView;
		
		
		
		
		
        // ------------- INGAME UI -------------
        [Header("In Game UI"), Space(5)]
        public GameObject obj_IngameUI;
        public GameObject obj_IngameUI_Score;
        public UILabel lbl_score;
        public GameObject obj_IngameUI_Lives;
        public UILabel lbl_lives;


        //321Go
        [Space(5)]
        [Header("321Go"), Space(5)]
        public GameObject pop_321Go;
        public GameObject pop_321Go_3;
        public GameObject pop_321Go_2;
        public GameObject pop_321Go_1;
        public GameObject pop_321Go_Go;


        // ------------- WIN POPUP -------------
        [Space(5)]
		[Header("Level Results - WIN"), Space(5)]
        public GameObject pop_levelResultsWin;
        public UILabel lbl_levelResultsPoints_win;
        public UILabel lbl_levelResultsGems_win;
        public GameObject obj_levelResults_btn_next;
       

        // ------------- FAILED POPUP -------------
        [Space(5)]
		[Header("Level Results - FAIL"), Space(5)]
        public GameObject pop_levelResultsFail;
        public UILabel lbl_levelResultsPoints_fail;
        public UILabel lbl_levelResultsGems_fail;

        // ------------- Exit / Return -------------
        [Space(5)]
		[Header("Quit Confirmation / Return To Menu"), Space(5)]
        public GameObject pop_quitConfirmation;
        public UILabel lbl_XXXTotalGemsEarned;
        public GameObject pop_returnToMenu;

        // ------------- misc -------------
        [Space(5)]
		[Header("Misc"), Space(5)]
        public GameObject autoRotateScrim; 

        
                
        public UISprite blackScreen;
        public Texture2D[] levelImages;

        
        
        //tick variables
        private UI_Tick _tickLevelTotalGems_win;
        private UI_Tick _tickLevelTotalPoints_win;
        private UI_Tick _tickLevelTotalGems_fail;
        private UI_Tick _tickLevelTotalPoints_fail;

        /// <summary>
        /// Records which results popup was open when quitting from levelOver, so
        /// BtnClicked_QuitConfirmationStay can reopen that same popup.
        /// </summary>
        private bool _success;


        // -------------
        // -- METHODS --
        // -------------
        private void Start()
		{
            // Every handler below goes through this cached game manager, so none of them may run
            // before Start.
            _game = MiniGameBase<BreakoutGameManager, BreakoutGameData>.instance;

            // Only the level select root is switched off here; the other popups keep the active
            // state they were given in the scene.
            HideAllScreens();
		}
        
		// hide all root game objects
		private void HideAllScreens ()
		{
			obj_levelSelectScreen.SetActive(false);
         

		}




        /// <summary>
        /// SCORE PULSE
        /// </summary>
        public void pulseScore()
        {
            // Plays tween group 10000 on the score widget; pulseLives below uses group 10001 on
            // the lives widget in the same way.
            UIUtils.PlayTweenGroup(obj_IngameUI_Score, 10000);
        }

        /// <summary>
        /// LIVES PULSE
        /// </summary>
        public void pulseLives()
        {
            UIUtils.PlayTweenGroup(obj_IngameUI_Lives, 10001);
        }


      
        // *************** LEVEL WIN / FAIL BUTTONS *************** 
        public void BtnClicked_gotoMenuScreen()
        {
            // Plays the closing tween on whichever results popup is open, and the win popup is
            // checked first.
            if (pop_levelResultsWin.activeSelf)
            {
                UIUtils.PlayTweenGroup(pop_levelResultsWin, 7101);
            }
            else if (pop_levelResultsFail.activeSelf)
            {
                UIUtils.PlayTweenGroup(pop_levelResultsFail, 7101);
            }
            else
            {// default case for debugging
                // With neither popup open there is nothing to animate, so it goes straight to the
                // completion step.
                BtnClicked_gotoMenuScreen_tweenComplete();
            }
        }

        public void BtnClicked_gotoNextLevel()
        {
            pop_levelResultsWin.SetActive(false);
            _game.CleanupLevel();
            // The index is raised between cleanup and setup, so setup runs with the next level.
            _game.levelManager.currentLevelIndex++;
            _game.SetUpLevel();
        }

        public void BtnClicked_gotoMenuScreen_tweenComplete()
        {

            pop_levelResultsWin.SetActive(false);
            pop_levelResultsFail.SetActive(false);

            _game.CleanupLevel();
            // LevelsUnlocked is read after CleanupLevel, so the buttons show any level unlocked by
            // the run that just ended.
            UpdateLevelButtons(_game.LevelsUnlocked);
            showLevelSelect();
        }
        // *************** LEVEL SELECT SCREEN INFO POPUPS *************** 
        public void BtnClicked_levelSelectInfoButton()
        {

        }

        public void BtnClicked_levelSelectInfoClose()
        {

        }


        public void BtnClicked_levelSelectInfoClose_tweenComplete()
        {
            pop_infoMenuScreen.SetActive(false);
        }
        
        // *************** TITLE SCREEN INFO POPUPS *************** 
        public void BtnClicked_titleScreenInfoButton()
        {
            // The tween starts before the popup is switched on, and the title buttons are then
            // hidden until the close tween's completion handler shows them again.
            UIUtils.PlayTweenGroup(pop_infoTitleScreen, 7300);
            pop_infoTitleScreen.SetActive(true);
            ToggleTitleButtons(false);
            BreakoutAudio.HowToPlayPopUp();
        }

        /// <summary>
        /// Passing true shows the three title buttons and false hides them.
        /// </summary>
        void ToggleTitleButtons(bool inActive)
        {
            //Togle The Title Buttons
            grp_playNowBtn.SetActive(inActive);
            grp_howToPlayBTN.SetActive(inActive);
            grp_exitBTN.SetActive(inActive);
        }

        public void BtnClicked_titleScreenInfoClose()
        {
            UIUtils.PlayTweenGroup(pop_infoTitleScreen, 7301);
        }

        public void BtnClicked_titleScreenInfoClose_tweenComplete()
        {
            pop_infoTitleScreen.SetActive(false);
            //Toggle The Title Buttons
            ToggleTitleButtons(true);
        }

        // *************** LEVEL WIN / FAIL PROGRESS *************** 
        public void BtnClicked_replayLevel()
        {
            pop_levelResultsFail.SetActive(false);
            _game.CleanupLevel();
            _game.SetUpLevel();
        }

        //ON CLICK PLAY NOW
        public void BtnClicked_playGame()
        {
            // Only sounds play here; the title screen is hidden and level select shown later, in
            // TitleScreenExit_tweenCompete.
            BreakoutAudio.PlayButtonClicked();
            //need the text to exit so we can play the audio
            BreakoutAudio.TextExit();
        }

         //This Function is called when text for exit 
         public void TitleScreenExit_tweenCompete()
         {
            obj_TitleScreen.SetActive(false);
            showLevelSelect();
         }



        // *************** EXIT LEVEL *************** 
        public void BtnClicked_CloseGame()
        {
            // The exit sound plays in every state, including states that have no case below and
            // get no prompt.
            BreakoutAudio.ExitButtonClicked();
            // set up exit prompts
            switch (_game.gameState)
            {
                case BreakoutGameManager.EgameState.title:
                case BreakoutGameManager.EgameState.levelSelect:
                    obj_levelSelectScreen.SetActive(false);
                    pop_quitConfirmation.SetActive(true);
                    UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200);
                    // The total gems label is refilled each time the prompt opens, so it always
                    // shows the current count.
                    lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
                    //Check state for toggle
                    if(_game.gameState == BreakoutGameManager.EgameState.title)
                    {
                        // The title buttons are hidden only on the title screen, because in level
                        // select they are not on show.
                        ToggleTitleButtons(false);
                    }

                    BreakoutAudio.PlayExit();
                    break;
                


                // If neither results popup is open, _success keeps its earlier value and Stay
                // later reopens whichever popup that value names.
                case BreakoutGameManager.EgameState.levelOver:
                    if (pop_levelResultsFail.gameObject.activeSelf)
                    {
                        _success = false;
                        pop_levelResultsFail.gameObject.SetActive(false);
                    }
                    else if (pop_levelResultsWin.gameObject.activeSelf)
                    {
                        _success = true;
                        pop_levelResultsWin.gameObject.SetActive(false);
                    }
                    pop_quitConfirmation.SetActive(true);
                    UIUtils.PlayTweenGroup(pop_quitConfirmation, 7200);
                    lbl_XXXTotalGemsEarned.text = _game.gameTotalGemsEarned.ToString();
                    BreakoutAudio.PlayExit();
                    break;

                case BreakoutGameManager.EgameState.gameChallengeInfo:
                case BreakoutGameManager.EgameState.gameRunning:
                    // Pausing also switches off the input handler and the HUD;
                    // BtnClicked_ReturnToMenuStay turns both back on.
                    _game.gameState = BreakoutGameManager.EgameState.gamePaused;
                    _game.inputHandler.gameObject.SetActive(false);
                    obj_IngameUI.SetActive(false);
                    pop_returnToMenu.SetActive(true);
                    BreakoutAudio.PlayReturnToMenu();
                    break;
            }
            
        }

        public void BtnClicked_QuitConfirmationStay()
        {
            // dismiss popup and resume gameplay
            pop_quitConfirmation.SetActive(false);
            // Undoes what BtnClicked_CloseGame hid for the same state, so gameState must not
            // change while the prompt is open.
            if (_game.gameState == BreakoutGameManager.EgameState.levelSelect)
            {
                obj_levelSelectScreen.SetActive(true);
            }
            else if (_game.gameState == BreakoutGameManager.EgameState.title)
            {
                ToggleTitleButtons(true);
            }
            else if (_game.gameState == BreakoutGameManager.EgameState.levelOver)
            {
                if (_success)
                {
                    pop_levelResultsWin.gameObject.SetActive(true);
                }
                else
                {
                    pop_levelResultsFail.gameObject.SetActive(true);
                }
            }
        }

        // called from quit confirmation popup
        public void BtnClicked_QuitConfirmationExit()
        {
            _game.Exit();
        }

        /// <summary>
        /// Leaving a paused level goes back to level select and not to the title screen, after the
        /// level is cleaned up and the button locks are refreshed.
        /// </summary>
        public void BtnClicked_ReturnToMenuExit()
        {
            pop_returnToMenu.SetActive(false);
            obj_IngameUI.SetActive(false);
            _game.CleanupLevel();
            UpdateLevelButtons(_game.LevelsUnlocked);
            showLevelSelect();
        }

        public void BtnClicked_ReturnToMenuStay()
        {
            pop_returnToMenu.SetActive(false);
            obj_IngameUI.SetActive(true);
            // Always resumes as gameRunning, even when the pause began during gameChallengeInfo.
            _game.gameState = BreakoutGameManager.EgameState.gameRunning;
            _game.inputHandler.gameObject.SetActive(true);

        }

        public void ShowLevelWin(int inScore, int inGems)
        {
            // The tick components are fetched on the first call and then reused; only the gems one
            // is checked because both are fetched together.
            if (!_tickLevelTotalGems_win)
            {
                _tickLevelTotalGems_win = lbl_levelResultsGems_win.GetComponent<UI_Tick>();
                _tickLevelTotalPoints_win = lbl_levelResultsPoints_win.GetComponent<UI_Tick>();
            }

            BreakoutAudio.StopLoopingAudio();
            MiniGameAudioBase.PlayResultsSucceed();
            pop_levelResultsWin.SetActive(true);
            UIUtils.PlayTweenGroup(pop_levelResultsWin, 7100);

            // Both counters start from zero and count up to the passed totals, for example gems 3
            // and score 1500.
            tickIt(_tickLevelTotalGems_win, inGems.ToString(), lbl_levelResultsGems_win.text);
            tickIt(_tickLevelTotalPoints_win, inScore.ToString(), lbl_levelResultsPoints_win.text);
        }
        public void ShowLevelFail(int inScore, int inGems)
        {
            if (!_tickLevelTotalGems_fail)
            {
                _tickLevelTotalGems_fail	= lbl_levelResultsGems_fail.GetComponent<UI_Tick>();
                _tickLevelTotalPoints_fail	= lbl_levelResultsPoints_fail.GetComponent<UI_Tick>();
            }

            MiniGameAudioBase.StopMusic();
            MiniGameAudioBase.PlayResultsFail();
            pop_levelResultsFail.SetActive(true);
            UIUtils.PlayTweenGroup(pop_levelResultsFail, 7100);

            tickIt(_tickLevelTotalGems_fail, inGems.ToString(), lbl_levelResultsGems_fail.text);
            tickIt(_tickLevelTotalPoints_fail, inScore.ToString(), lbl_levelResultsPoints_fail.text);
        }



        /// <summary>
        /// Turns the counter off, sets its target (for example "1500" gives 1500f), resets it and
        /// turns it back on, so the count starts again from the new target.
        /// </summary>
        private void tickIt(UI_Tick inTick, string inText, string inLblText)
        {
            inLblText = "00";
            inTick.enabled = false;
            inTick.m_max = float.Parse(inText);
            inTick.Reset();
            inTick.enabled = true;
        }


        /// <summary>
        /// The scrim reference is optional, so a missing one is simply skipped.
        /// </summary>
        public void ShowAutoRotateScrim()
        {
            if (autoRotateScrim)
                autoRotateScrim.SetActive(true);
        }

        public void HideAutoRotateScrim()
        {
            if (autoRotateScrim)
                autoRotateScrim.SetActive(false);
        }




        //
        // Level Select Screen
        //
        // reads level data and creates the UI to represent them.  this should be abstracted "dumb" data
        public void SetupLevelSelectScreen(int inLevelCount, int inLevelsUnlocked)
        {
            // Without both references no buttons are built, and _buttons stays null.
            if (levelSelectScrollView == null || levelSelectButtonPrefab == null)
			{
                return;
			}

			float extentWidth 		= levelSelectScrollView.panel.GetViewSize().x;
			// With a 1000-wide view, 150-wide buttons and 10 padding, this is floor(1000/160) = 6
			// per row; the view must be at least one button plus padding wide, or the modulo below
			// divides by zero.
			_levelSelectButtonsPerRow = Mathf.FloorToInt(extentWidth/(levelSelectButtonWidth+levelSelectPadding));

			// With the same numbers, the first centre x is -500 + 10 + 75 = -415, and each button
			// after it adds 160.
			float xStart = -(extentWidth/2) + levelSelectPadding + levelSelectButtonWidth/2;
            Vector2 currPos = new Vector2(xStart, 590);


            _buttons = new List<BreakoutUILevelSelectButton>();
            for (int x = 0; x < inLevelCount; x++)
            {
                // Every _levelSelectButtonsPerRow buttons, x returns to the left edge and y drops
                // by the height plus half the padding, for example 200 + 5 = 205.
                if (x > 0 && x%_levelSelectButtonsPerRow == 0)
                {
                    currPos.x  = xStart;
                    currPos.y -= levelSelectButtonHeight + levelSelectPadding*0.5f;
                }

                BreakoutUILevelSelectButton newButton = Instantiate(levelSelectButtonPrefab);
                if (newButton)
                {
                    // The button becomes a child of the scroll view, so the position set next is
                    // local to that view.
                    newButton.transform.parent 		= levelSelectScrollView.transform;
					newButton.transform.localScale 	= Vector3.one;
					newButton.transform.localPosition = currPos;
					
					currPos.x += levelSelectPadding + levelSelectButtonWidth;

                    // Unlocking includes the given index, so with inLevelsUnlocked 2 the levels 0,
                    // 1 and 2 are playable.
                    bool levelUnlocked = x <= inLevelsUnlocked;
                    newButton.Setup(x, levelUnlocked, BtnClicked_PlayLevel);
					_buttons.Add(newButton);
				}
            }

            // hide the base prefab
            levelSelectButtonPrefab.gameObject.SetActive(false);

        }
            
        public void cleanup()
        {
            // Each level image is unloaded and its slot cleared before the shared asset clear at
            // the end.
            int count = levelImages.Length;
            for (int ii = 0; ii < count; ii++)
            {
                Resources.UnloadAsset(levelImages[ii]);
                levelImages[ii] = null;
                Destroy(levelImages[ii]);
            }

            CoreSharedUtils.ClearAssets(true, true);
        }



        //
        // Level Select Screen
        //
        public void UpdateLevelButtons(int inLevelIndex)
        {
			// Updates the existing buttons in place; it needs the list built by
			// SetupLevelSelectScreen.
			for (int ii=0; ii<_buttons.Count; ii++)
			{
				BreakoutUILevelSelectButton button = _buttons[ii];
				bool unlocked = ii <= inLevelIndex;
				if( unlocked )
				{
					// unlock is only called on unlocked buttons, but Setup runs on every button
					// with the new lock state.
					button.unlock();
				}
                button.Setup(ii, unlocked, BtnClicked_PlayLevel);
			}
        }

        /// <summary>
        /// Prize levels are stored 1-based, so with prizeLevels {5, 10} level index 9 matches 10
        /// and returns 1; a level with no prize returns -1.
        /// </summary>
        private int GetLevelRewardBit(int inLevel)
        {
            for (int ii = 0; ii < MiniGameBase<BreakoutGameManager, BreakoutGameData>.data.prizeLevels.Length; ii++)
            {
                if (inLevel + 1 == MiniGameBase<BreakoutGameManager, BreakoutGameData>.data.prizeLevels[ii])
                {
                    return ii;
                }
            }

            return -1;
        }


        //Play level from select screen
        public void BtnClicked_PlayLevel(int inLevel)
        {
            // BtnClicked_PlayLevel is the callback given to every button, and it receives that
            // button's level index.
            HideLevelSelectScreen();
            _game.levelManager.currentLevelIndex = inLevel;
            BreakoutAudio.LevelSelected();
            _game.SetUpLevel();
        }


		public void HideLevelSelectScreen()
		{
            if (obj_levelSelectScreen)
            {
                obj_levelSelectScreen.SetActive(false);
            }
		}


		//show the level select screen
        private void showLevelSelect()
        {
            // The state is set first, so later exit clicks take the level select branch of
            // BtnClicked_CloseGame.
            _game.gameState = BreakoutGameManager.EgameState.levelSelect;
            obj_levelSelectScreen.SetActive(true);
            MiniGameAudioBase.PlaySplashMusic();
			if( _levelSelectFirstTime )
			{
				_levelSelectFirstTime = false;

                UIUtils.PlayTweenGroup(obj_levelSelectScreen, 10003);
				BreakoutAudio.SelectLevelEnter();
			}
			
        }


        public void LevelSelectTweenComplete()
        {
            // The level select root must have a BoxCollider, or this line throws.
            BoxCollider cd = obj_levelSelectScreen.GetComponent<BoxCollider>();
            cd.enabled = false;
        }
    }
}
