/*
 * Drives the GemBreaker menus, HUD and popups. Start caches GemBreakerGame.instance and hides
 * everything, and button handlers then forward choices to that game instance: setting up, retrying
 * or clearing a level, pausing and exiting. Popups are shown by activating their object and
 * playing an "in" tween group, while their Hide methods only play the matching "out" group. The
 * title and level-select screens show the close button, the HUD swaps it for the return-to-menu
 * button, and BtnClicked_TryClose uses the active screen to choose between the quit and
 * return-to-menu confirmations.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
	public class GemBreakerUI : MonoBehaviour 
	{
		[Header("Auto Rotate Scrim")]
		public GameObject			autoRotateScrim;
		[Header("Gameplay UI")]
		public GameObject			closeButtonContainer;
		public UIButton				closeButton;
		public UIButton 			returnToMenuButton;
		public GameObject 			waveInfoContainer;
		public UILabel				waveInfoLabel;
		public GameObject			phantomCountContainer;
		public UILabel				phantomCountLabel;
		public GameObject			scoreContainer;
		public UILabel				scoreLabel;
		public UILabel				levelLabel;

		public GameObject			obj_nextUpUI;			// The container for nextUp and the rock symbol
		public UILabel				lbl_nextUp;				// The next up label

		public GameObject			obj_inGameUI;			// The whole container 

		[Header("Title Screen")]
		public GameObject			titleScreen;
		public UIButton				playGameButton;
		
		[Header("Level Select Screen")]
		public GameObject			levelSelectScreen;
		public GemBreakerLevelButton	levelSelectButtonPrefab;
		public UIScrollView			levelSelectScrollView;

		[Header("Round Start Popup")]
		public GameObject			roundStartPopup;
		public UILabel				roundStartLevelLabel;
		public UILabel				roundStartObjectiveLabel;

		[Header("Round End Popup")]
		public GameObject			roundEndPopup;
		public UILabel				roundEndScoreLabel;
		public UILabel				roundEndGemsLabel;
		public UILabel				roundEndTotalGemsLabel;
		public GameObject			roundEndNextButtonContainer;
		public UIButton				roundEndNextButton;
		public UIButton				roundEndMenuButton;

		[Header("Game End Popup")]
		public GameObject			gameEndPopup;
		public UILabel				gameEndTotalGems;
		public UIButton				gameEndReplayButton;
		public UIButton				gameEndQuitButton;
		public UIButton				gameEndReturnToMenuButton;

		[Header("How To Play Popup")]
		public GameObject			howToPlayPopup;
		public UIButton				btn_closeHowToPlayPopup;	
		public GameObject			howToPlayPopup_iOS;
		public GameObject			howToPlayPopup_PCMAC;

		[Header("Quit Confirmation Popup")]	
		public GameObject 			quitConfirmationPopup;		
		public UIButton				btn_quitYes;
		public UIButton				btn_quitNo;
		public UILabel				quitConfirmationTotalGemsLabel;

		[Header("Return To Menu Confirmation Popup")]	
		public GameObject 			returnToMenuConfirmationPopup;	
		public GameObject 			quitFromMenuConfirmationPopup;	
		public UIButton				btn_menuYes;
		public UIButton				btn_menuNo;

		[Header("Point Burst")]
		public GemBreakerPointBurst	pointBurst;

		[Space(16)]
		// Gem Refraction Effect
		public GameObject			obj_gemRefractionEffects;

		// xButton on narrow screens
		public GameObject			obj_xButton_iPhoneNarrow;
		public UIButton 			btn_xButton_iPhoneNarrow;


		/// <summary>
		/// Each level-select button occupies its size plus padding horizontally.
		/// </summary>
		public float	levelSelectButtonSize = 100.0f;
		public float	levelSelectPadding = 10.0f;
		/// <summary>
		/// Round end and game end share 5000/5001 by default, and the quit and return-to-menu
		/// confirmations share 7200/7201.
		/// </summary>
		public int     	roundStartTweenGroupIn		= 6000;
		public int		roundStartTweenGroupOut		= 6001;
		public int     	roundEndTweenGroupIn		= 5000;
		public int		roundEndTweenGroupOut		= 5001;
		public int     	gameEndTweenGroupIn			= 5000;
		public int		gameEndTweenGroupOut		= 5001;
		public int     	howToPlayTweenGroupIn		= 4000;
		public int		howToPlayTweenGroupOut		= 4001;
		public int     	quitConfirmationTweenGroupIn = 7200;
		public int		quitConfirmationTweenGroupOut = 7201;
		public int     	returnToMenuConfirmationTweenGroupIn = 7200;
		public int		returnToMenuConfirmationTweenGroupOut = 7201;

		/// <summary>
		/// Filled by SetupLevelSelectScreen; UpdateLevelButtons walks this list, so the setup call
		/// has to come first.
		/// </summary>
		private int		_levelSelectButtonsPerRow;
		private System.Collections.Generic.List<GemBreakerLevelButton>	_buttons;
		GemBreakerGame 	_game = null;

		/// <summary>
		/// The game instance is read once here; the handlers below use this cached reference.
		/// </summary>
		private void Start()
		{
			_game = GemBreakerGame.instance;
			HideAllScreens();
		}
		
		/// <summary>
		/// On the title or level-select screen this asks about quitting the game; during play it
		/// asks about returning to the menu, which also pauses the game.
		/// </summary>
		public void BtnClicked_TryClose()
		{
			if( levelSelectScreen.activeSelf || titleScreen.activeSelf)
			{
				ShowMenuQuitConfirmationPopup();
			}
			else
			{
				ShowReturnToMenuConfirmationPopup();
			}
		}

		/// <summary>
		/// Undoes the pause made when the popup opened, then clears the board and goes back to
		/// level select.
		/// </summary>
		public void BtnClicked_ReturnToMenuYes()
		{
			if(_game)
			{
				_game.UnPause();
				_game.ClearBoard();
			}
			HideReturnToMenuConfirmationPopup();
			ShowLevelSelectScreen();
		}

		public void BtnClicked_ReturnToMenuNo()
		{
			if (_game)
			{
				_game.UnPause();
			}
			HideReturnToMenuConfirmationPopup();
		}

		public void BtnClicked_quitConfirmationYes()
		{
			if(_game)
			{
				_game.ExitGame();
			}
		}

		public void BtnClicked_quitConfirmationNo()
		{
			HideMenuQuitConfirmationPopup();
		}

		public void BtnClicked_LockedLevel(int inLevel)
		{
			GemBreakerAudio.PlayLevelLocked();
		}

		/// <summary>
		/// Level 0 first shows the how-to-play popup, whose close handler then starts level 0;
		/// other levels start directly.
		/// </summary>
		public void BtnClicked_PlayLevel(int inLevel)
		{
			GemBreakerAudio.PlayLevelSelect();
			HideLevelSelectScreen();
			if(inLevel == 0)
			{
				ShowHowToPlayPopup();
			}
			else
			{
				_game.SetupLevel(inLevel);
			}
		}

		public void BtnClicked_PlayGame()
		{
			GemBreakerAudio.PlayPlayButtonClicked();
			HideTitleScreen();
			ShowLevelSelectScreen();
		}

		public void BtnClicked_NextLevel()
		{
			HideRoundResultsPopup();
			_game.SetupNextLevel();
		}

		public void BtnClicked_RetryLevel()
		{
			HideLevelFailurePopup();
			_game.RetryLevel();
		}

		/// <summary>
		/// Clears the board and hides every screen, including the HUD, before showing level select.
		/// </summary>
		public void BtnClicked_Menu()
		{
			_game.ClearBoard();
			HideAllScreens();
			ShowLevelSelectScreen();
		}

		public void BtnClicked_Quit()
		{
			if(_game)
			{
				_game.ExitGame();
			}
		}

		public void BtnClicked_HowToPlayClose()
		{
			HideHowToPlayPopup();
			if(_game)
			{
				_game.SetupLevel(0);
			}
		}

		public void ShowAutoRotateScrim()
		{
			if(autoRotateScrim)
			{
				autoRotateScrim.SetActive(true);
			}
		}

		public void HideAutoRotateScrim()
		{
			if(autoRotateScrim)
			{
				autoRotateScrim.SetActive(false);
			}
		}


		public void ShowCloseButton()
		{
			if(closeButtonContainer)
			{
				closeButtonContainer.SetActive(true);
			}
		}

		public void HideCloseButton()
		{
			if(closeButtonContainer)
			{
				closeButtonContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Deactivates screens and popups directly with no out tweens and hides the HUD elements;
		/// the close and return-to-menu buttons are left as they are.
		/// </summary>
		public void HideAllScreens()
		{
			HideHUD();
			titleScreen.SetActive(false);
			levelSelectScreen.SetActive(false);
			roundEndPopup.SetActive(false);
			roundStartPopup.SetActive(false);
			gameEndPopup.SetActive(false);
			howToPlayPopup.SetActive(false);
			quitConfirmationPopup.SetActive(false);
			returnToMenuConfirmationPopup.SetActive(false);
		}

		/// <summary>
		/// Also plays splash music, hides gameplay scene objects through the game and shows the
		/// close button in place of return-to-menu.
		/// </summary>
		public void ShowTitleScreen()
		{
			if(titleScreen)
			{
				titleScreen.SetActive(true);
			}
			GemBreakerAudio.PlayGBSplashMusic();
			_game.HideGameplaySceneObjects();
			ShowExitButton();
		}

		public void HideTitleScreen()
		{
			if(titleScreen)
			{
				titleScreen.SetActive(false);
			}
		}

		public void ShowLevelSelectScreen()
		{
			if(levelSelectScreen)
			{
				levelSelectScreen.SetActive(true);
			}
			GemBreakerAudio.PlayGBSplashMusic();
			_game.HideGameplaySceneObjects();
			ShowExitButton();

		}

		public void HideLevelSelectScreen()
		{
			if(levelSelectScreen)
			{
				levelSelectScreen.SetActive(false);
			}	
		}


		/// <summary>
		/// Showing the HUD swaps the close button for the return-to-menu button; HideHUD does not
		/// swap them back.
		/// </summary>
		public void ShowHUD()
		{
			if(waveInfoContainer)
			{
				waveInfoContainer.SetActive(true);
			}
			if(phantomCountContainer)
			{
				phantomCountContainer.SetActive(true);
			}
			if(scoreContainer)
			{
				scoreContainer.SetActive(true);
			}
			ShowReturnToMenuButton();
		}



		public void HideHUD()
		{
			if(waveInfoContainer)
			{
				waveInfoContainer.SetActive(false);
			}
			if(phantomCountContainer)
			{
				phantomCountContainer.SetActive(false);
			}
			if(scoreContainer)
			{
				scoreContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Lays out one button per level in rows from the top-left of the scroll view. E.g. a
		/// 600-wide view with size 100 and padding 10 fits floor(600/110) = 5 per row, at x = -240,
		/// -130, -20, 90, 200, and each new row moves down by size plus half the padding, 105.
		/// Returns early without a scroll view or prefab, leaving _buttons unchanged.
		/// </summary>
		public void SetupLevelSelectScreen(int inLevelCount, int inLevelsUnlocked)
		{
			if(levelSelectScrollView==null || levelSelectButtonPrefab==null)
			{
				return;
			}
			float viewWidth = levelSelectScrollView.panel.GetViewSize().x;
			float viewHeight = levelSelectScrollView.panel.GetViewSize().y;
			_levelSelectButtonsPerRow = Mathf.FloorToInt(viewWidth/(levelSelectButtonSize+levelSelectPadding));
			float xStart = -(viewWidth *0.5f) + levelSelectPadding + (levelSelectButtonSize*0.5f);
			float yStart =  (viewHeight*0.5f)-(levelSelectPadding*0.5f)-(levelSelectButtonSize*0.5f);
			Vector2 pos = new Vector2(xStart,yStart);

			_buttons	= new System.Collections.Generic.List<GemBreakerLevelButton>();

			for (int i = 0; i < inLevelCount; ++i) 
			{
				if(i>0 && i%_levelSelectButtonsPerRow==0)
				{
					pos.x = xStart;
					pos.y -=(levelSelectButtonSize+(levelSelectPadding*0.5f));
				}
				GemBreakerLevelButton button	= GameObject.Instantiate(levelSelectButtonPrefab) as GemBreakerLevelButton;
				if( button )
				{
					button.transform.parent	= levelSelectScrollView.transform;
					button.transform.localScale = Vector3.one;
					button.transform.localPosition = pos;
					pos.x+= levelSelectPadding+levelSelectButtonSize;
					// inLevelsUnlocked is the highest playable index: with 2, levels 0, 1 and 2
					// play and the rest get the locked handler.
					bool unlocked = i <= inLevelsUnlocked;
					if(unlocked)
					{
						button.Setup(i,unlocked,BtnClicked_PlayLevel);
					}
					else
					{
						button.Setup(i,unlocked,BtnClicked_LockedLevel);
					}
					_buttons.Add(button);
				}
			}
		}

		/// <summary>
		/// Re-runs Setup on the existing buttons with the same unlock rule, without rebuilding the
		/// grid.
		/// </summary>
		public void UpdateLevelButtons(int inUnlockedLevels)
		{
			for(int i = 0; i < _buttons.Count; ++i)
			{
				GemBreakerLevelButton button = _buttons[i];
				bool unlocked = i <= inUnlockedLevels;
				if(unlocked)
				{
					button.Setup(i,unlocked,BtnClicked_PlayLevel);
				}
				else
				{
					button.Setup(i,unlocked,BtnClicked_LockedLevel);
				}
			}
		}

		public void SetScoreText(int inScore)
		{
			if(scoreLabel)
			{
				scoreLabel.text = inScore.ToString();
			}
		}

		public void SetPhantomCountText(int inCount)
		{
			if(phantomCountLabel)
			{
				phantomCountLabel.text = inCount.ToString();
			}
		}

		/// <summary>
		/// Uses the same localization definition as the round start popup's level label.
		/// </summary>
		public void SetGameplayLevelText(int inLevel)
		{
			SetLabelTextFormatted(levelLabel,"27082",inLevel);
		}
		/// <summary>
		/// Fills the localization definition's placeholders with args; a missing label is skipped.
		/// </summary>
		private void SetLabelTextFormatted(UILabel inLabel,string inDefID, params object[] args)
		{
			if(inLabel)
			{
				inLabel.text = LocalizationChartData.Format(inDefID, args);
			}
		}

		private void SetLabelText(UILabel inLabel,string inDefID)
		{
			if(inLabel)
			{
				inLabel.text = LocalizationChartData.GetString(inDefID);
			}
		}

		public void ShowRoundStartPopup(int inLevel, int inPhantoms)
		{
			if(roundStartPopup)
			{
				GemBreakerAudio.PlayLevelPopup();
				roundStartPopup.SetActive(true);
				UIUtils.PlayTweenGroup(roundStartPopup, roundStartTweenGroupIn, true, true);
				SetLabelTextFormatted(roundStartLevelLabel,"27082",inLevel);
				SetLabelTextFormatted(roundStartObjectiveLabel,"33394",inPhantoms);
			}
		}

		public void HideRoundStartPopup()
		{
			UIUtils.PlayTweenGroup(roundStartPopup, roundStartTweenGroupOut, true, true);
		}

		/// <summary>
		/// maxLevel hides the next-button container, so the last level offers no next level.
		/// </summary>
		public void ShowRoundResultsPopup(int inScore, int inGemsWon, int inTotalGemsEarned, bool maxLevel)
		{
			if(roundEndPopup)
			{
				roundEndPopup.SetActive(true);
				UIUtils.PlayTweenGroup(roundEndPopup, roundEndTweenGroupIn, true, true);

				roundEndScoreLabel.text = inScore.ToString();
				roundEndGemsLabel.text = inGemsWon.ToString();
				roundEndTotalGemsLabel.text = inTotalGemsEarned.ToString();
				roundEndNextButtonContainer.SetActive(!maxLevel);
			}
		}

		public void HideRoundResultsPopup()
		{
			if(roundEndPopup)
			{
				UIUtils.PlayTweenGroup(roundEndPopup, roundEndTweenGroupOut, true, true);
			}
		}

		public void ShowLevelFailurePopup(int inTotalGemsEarned)
		{
			if(gameEndPopup)
			{
				gameEndPopup.SetActive(true);
				if(gameEndTotalGems)
				{
					gameEndTotalGems.text = inTotalGemsEarned.ToString();
				}
				UIUtils.PlayTweenGroup(gameEndPopup, gameEndTweenGroupIn, true, true);
			}
		}

		public void HideLevelFailurePopup()
		{
			if(gameEndPopup)
			{
				UIUtils.PlayTweenGroup(gameEndPopup, gameEndTweenGroupOut, true, true);
			}
		}

		public void ShowHowToPlayPopup()
		{
			HideCloseButton();
			if(howToPlayPopup)
			{
				howToPlayPopup.SetActive(true);
				UIUtils.PlayTweenGroup(howToPlayPopup, howToPlayTweenGroupIn, true, true);
			}
		}

		public void HideHowToPlayPopup()
		{
			ShowCloseButton();
			if(howToPlayPopup)
			{
				UIUtils.PlayTweenGroup(howToPlayPopup, howToPlayTweenGroupOut, true, true);
			}
		}

		/// <summary>
		/// Pauses only if not already paused; both the Yes and No handlers unpause.
		/// </summary>
		public void ShowReturnToMenuConfirmationPopup()
		{
			if(returnToMenuConfirmationPopup)
			{
				returnToMenuConfirmationPopup.SetActive(true);
				UIUtils.PlayTweenGroup(returnToMenuConfirmationPopup, returnToMenuConfirmationTweenGroupIn, true, true);
				if(!_game.IsPaused())
				{
					_game.Pause();
				}
			}
		}

		public void HideReturnToMenuConfirmationPopup()
		{
			if(returnToMenuConfirmationPopup)
			{
				UIUtils.PlayTweenGroup(returnToMenuConfirmationPopup, returnToMenuConfirmationTweenGroupOut, true, true);
			}
		}

		/// <summary>
		/// Reuses the return-to-menu tween ids for the quit-from-menu popup.
		/// </summary>
		public void ShowMenuQuitConfirmationPopup()
		{
			if(quitFromMenuConfirmationPopup)
			{
				quitFromMenuConfirmationPopup.SetActive(true);
				UIUtils.PlayTweenGroup(quitFromMenuConfirmationPopup, returnToMenuConfirmationTweenGroupIn, true, true);
			}
		}

		public void HideMenuQuitConfirmationPopup()
		{
			if(quitFromMenuConfirmationPopup)
			{
				UIUtils.PlayTweenGroup(quitFromMenuConfirmationPopup, returnToMenuConfirmationTweenGroupOut, true, true);
			}
		}


		/// <summary>
		/// Each burst is a new clone of the pointBurst prefab, placed from a world position.
		/// </summary>
		public void ShowPointBurst(Vector3 inPos, int inPoints)
		{
			if(pointBurst)
			{
				GemBreakerPointBurst burstClone = InstantiatePointBurst(pointBurst,inPos);
				if(burstClone)
				{
					burstClone.ShowPointBurst(inPoints);
				}
			}
		}

		public void ShowMultiplierBurst(Vector3 inPos, int inMultiplier, float inMultiplierIncrement)
		{
			if(pointBurst)
			{
				GemBreakerPointBurst burstClone = InstantiatePointBurst(pointBurst,inPos);
				if(burstClone)
				{
					burstClone.ShowMultiplierBurst(inMultiplier,inMultiplierIncrement);
				}
			}
		}

		public void ShowTextBurst(Vector3 inPos, string inText, int inSize)
		{
			if(pointBurst)
			{
				GemBreakerPointBurst burstClone = InstantiatePointBurst(pointBurst,inPos);
				if(burstClone)
				{
					burstClone.ShowTextBurst(inText,inSize);
				}
			}
		}

		/// <summary>
		/// When the clone has a UILabel_Flashup, it is reparented under that component's uiRoot
		/// with unit scale, given the game's camera and shown at the world position. A clone
		/// without that component is returned just as Instantiate made it.
		/// </summary>
		private GemBreakerPointBurst InstantiatePointBurst(GemBreakerPointBurst inBurstPrefab, Vector3 inWorldPos)
		{
			if(inBurstPrefab==null)
			{
				return null;
			}
			GemBreakerPointBurst burstClone = GameObject.Instantiate(inBurstPrefab) as GemBreakerPointBurst;
			if(burstClone)
			{
				GameObject burstGo			= burstClone.gameObject;
				UILabel_Flashup burstFlashup	= burstGo.GetComponent<UILabel_Flashup>();
				if(burstFlashup)
				{
					burstGo.transform.parent	= burstFlashup.uiRoot.transform;
					burstGo.transform.localScale= Vector3.one;
					burstFlashup.gameCamera 	= _game.gameCamera;
					burstFlashup.ShowFlashup(null,inWorldPos);
				}
			}
			return burstClone;
		}

		/// <summary>
		/// Menu screens show the close button and hide return-to-menu; ShowReturnToMenuButton does
		/// the reverse for gameplay.
		/// </summary>
		private void ShowExitButton()
		{
			if(closeButton)
			{
				closeButton.gameObject.SetActive(true);
			}
			if(returnToMenuButton)
			{
				returnToMenuButton.gameObject.SetActive(false);
			}
		}

		private void ShowReturnToMenuButton()
		{
			if(closeButton)
			{
				closeButton.gameObject.SetActive(false);
			}
			if(returnToMenuButton)
			{
				returnToMenuButton.gameObject.SetActive(true);
			}
		}

	}
}

//end namespace
