/*
 * Drives the Phantom Blast screens: it shows and hides the HUD, timer, start screen, level select,
 * objective display and popups, and turns button and toggle events into calls on the game manager
 * singleton cached in Start. Each popup opens by activating its object and playing an in tween
 * group through UIUtils. It closes by stopping that group and playing its out group. Private open
 * flags record which popups are up, so the retry, menu and continue handlers hide only those.
 * Opening a results, options or how-to-play popup hides the close button, and closing it shows the
 * button again.
 */
using System;
using UnityEngine;
using AnimationOrTween;
using MiniGames.UI;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastUIManager : MonoBehaviour
	{
		/// <summary>
		/// True between ShowHowToPlay and HideHowToPlay, but only when obj_HowToPlay is assigned,
		/// since the flag is set inside that check.
		/// </summary>
		public bool HowToPlayIsVisible { get { return _howToPlayPopupOpen; } }

		/// <summary>
		/// Label gradient colours that SetControlToggleGradientColor applies to a control toggle's
		/// text when the toggle switches on or off.
		/// </summary>
		public Color toggleOnGradientTop;
		public Color toggleOnGradientBottom;

		public Color toggleOffGradientTop;
		public Color toggleOffGradientBottom;

		/// <summary>
		/// Game manager singleton, cached in Start; the button handlers and ShowLevelSelectScreen
		/// dereference it, so they depend on Start having run.
		/// </summary>
		private PhantomBlastGameManager _game;

		[Header("HUD")]
		public GameObject		hudContainer;
		public UIButton			closeButton;
		public UIButton			levelStartButton;
		public GameObject		timerContainer;
		public UILabel			timerMinutes;
		public UILabel			timerSeconds;
		public UILabel			timerSeperator;
		public GameObject		inGameLevelSelector;
		public GameObject       obj_fingerPositionIndicator;
		public GameObject       obj_fingerPositionIndicatorPoint;

		[Header("HUD - Objectives")]
		public GameObject		objectivesContainer;
		public GameObject		objectivesTime;
		public UILabel			objectivesTimeMinutes;
		public UILabel			objectivesTimeSeconds;
		public GameObject[]		objectivesStars;
		public GameObject       bestTimeContainer;
		public UILabel			bestTimeMinutes;
		public UILabel			bestTimeSeconds;

		[Header("Level Select Screen")]
		public GameObject		levelSelectContainer;
		public PagedLevelSelectScreen pagedLevelSelectScreen;
		public UIToggle			touchToggle;
		public UIToggle			tiltToggle;
		public UILabel			touchToggleText;
		public UILabel			tiltToggleText;

		[Header("Start Screen")]
		public GameObject		startScreenContainer;

		[Header("Popup - How To Play")]
		public GameObject obj_HowToPlay;
		public GameObject obj_TILT;
		public GameObject obj_TOUCH;
		public GameObject obj_PCMAC;
		public GameObject container_controlToggle;

		[Header("Popup - Level Success")]
		public PhantomBlastResultsScreen successPopup;

		[Header("Popup - Level Failure")]
		public GameObject          failurePopupContainer;

		[Header("Popup - Options")]
		public GameObject optionsPopupContainer;

		[Header("Popup - Quit Confirmation")]
		public GameObject popupQuitConfirmation;

		[Space(24)]
		public GameObject Popup_options;
		public UIButton   btn_optionsPopup_closePopup;
		public UIButton   btn_optionsPopup_continue;
		public UIButton   btn_optionsPopup_retry;
		public UIButton   btn_optionsPopup_menu;

		public GameObject Popup_quitConfirmation;
		public UIButton   btn_quitConfirmation_yes;
		public UIButton   btn_quitConfirmation_no;

		public GameObject Popup_resultsScreen_Success;
		public UIButton   btn_resultsScreen_retry;
		public UIButton   btn_resultsScreen_menu;
		public UIButton   btn_resultsScreen_continue;
		public UILabel    lbl_resultsScreen_time_minutes;
		public UILabel    lbl_resultsScreen_time_seconds;
		public UILabel    lbl_resultsScreen_gemsEarned;
		public UISprite   spr_resultsScreen_star1;
		public UISprite   spr_resultsScreen_star2;
		public UISprite   spr_resultsScreen_star3;
		public GameObject obj_newRecordDecal;

		public GameObject Popup_resultsScreenFail_Failure;
		public UIButton   btn_resultsScreenFail_retry;
		public UIButton   btn_resultsScreenFail_menu;
		public UIButton   btn_resultsScreenFail_quit;

		/// <summary>
		/// Tween group IDs passed to UIUtils for each popup's in and out animations; the empty
		/// tween500 to tween507 handlers at the end carry the same numbers as these defaults.
		/// </summary>
		public int howToPlayPopupTweenGroupIn    = 508;
		public int howToPlayPopupTweenGroupOut   = 509;
		public int successPopupTweenGroupIn      = 504;
		public int successPopupTweenGroupOut     = 505;
		public int failurePopupTweenGroupIn      = 506;
		public int failurePopupTweenGroupOut     = 507;
		public int optionsPopupTweenGroupIn      = 500;
		public int optionsPopupTweenGroupOut     = 501;
		public int quitConfirmationPopupTweenGroupIn  = 502;
		public int quitConfirmationPopupTweenGroupOut = 503;

		/// <summary>
		/// Set by the Show methods and cleared by the Hide methods, only when the popup object is
		/// assigned; the retry, menu and continue handlers read them to decide what to close.
		/// </summary>
		private bool _optionsPopupOpen     = false;
		private bool _successResultsOpen   = false;
		private bool _failureResultsOpen   = false;
		private bool _howToPlayPopupOpen   = false;

		private void Start() {
			_game = MiniGameBase<PhantomBlastGameManager, PhantomBlastData>.instance;

			if (inGameLevelSelector) {
				inGameLevelSelector.SetActive(false);
			}
		}

		/// <summary>
		/// Formats the running time through the int overload, which writes only the minutes label.
		/// </summary>
		public void SetTime(int inMilliseconds) {
			SetTimeLabels(inMilliseconds, timerMinutes, timerSeconds);
		}
		
		public void ShowStartScreen() {
			if (startScreenContainer) {
				startScreenContainer.SetActive(true);
				PhantomBlastAudio.PlayHedgeHogFlip();
			}
		}

		public void HideStartScreen() {
			if (startScreenContainer) {
				startScreenContainer.SetActive(false);
			}
		}

		public void ShowHUD() {
			if (hudContainer) {
				hudContainer.SetActive(true);
			}
		}

		public void HideHUD() {
			if (hudContainer) {
				hudContainer.SetActive(false);
			}
		}

		public void ShowTimer() {
			if (timerContainer) {
				timerContainer.SetActive(true);
			}
		}

		public void HideTimer() {
			if (timerContainer) {
				timerContainer.SetActive(false);
			}
		}

		public void ShowLevelStartButton() {
			if (levelStartButton) {
				levelStartButton.gameObject.SetActive(true);
				PhantomBlastAudio.PlayStartLevelDisplayIn();
			}
		}

		public void HideLevelStartButton() {
			if (levelStartButton) {
				levelStartButton.gameObject.SetActive(false);
				PhantomBlastAudio.PlayStartLevelDisplayOut();
			}
		}

		/// <summary>
		/// Resets the objective display first, then acts only when a best time above zero exists.
		/// It shows the best time and earns stars by comparing it in seconds with the star
		/// thresholds, which are also in seconds. The target label shows the next threshold still
		/// to beat, and it is hidden once all three stars are earned. Example: best 45000 ms,
		/// two-star 50, three-star 40 gives 45 s, two stars and a target of 40 s. Needs at least
		/// three objectivesStars entries.
		/// </summary>
		public void ShowObjective(int inBestTimeMilliseconds, float inTwoStarTime, float inThreeStartTime) {
			if (objectivesTime) {
				objectivesTime.SetActive(false);
			}

			if (bestTimeContainer) {
				bestTimeContainer.SetActive(false);
			}

			for (int i = 0; i < objectivesStars.Length; ++i) {
				objectivesStars[i].SetActive(false);
			}

			// Converts to seconds to match the thresholds; zero or a negative value counts as no
			// recorded best and leaves everything hidden.
			float bestSeconds = (float) TimeSpan.FromMilliseconds(inBestTimeMilliseconds).TotalSeconds;
			if (bestSeconds > 0) {
				if (bestTimeContainer) {
					bestTimeContainer.SetActive(true);
				}

				SetTimeLabels(inBestTimeMilliseconds, bestTimeMinutes, bestTimeSeconds);

				if (objectivesTime) {
					objectivesTime.SetActive(true);
				}

				objectivesStars[0].SetActive(true);

				// A float argument selects the seconds overload, which converts to milliseconds
				// before formatting.
				SetTimeLabels(inTwoStarTime, objectivesTimeMinutes, objectivesTimeSeconds);

				if (bestSeconds <= inTwoStarTime) {
					objectivesStars[1].SetActive(true);
					SetTimeLabels(inThreeStartTime, objectivesTimeMinutes, objectivesTimeSeconds);
				}

				if (bestSeconds <= inThreeStartTime) {
					objectivesStars[2].SetActive(true);

					if (objectivesTime) {
						objectivesTime.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Restarts the music, shows the level list paged for inLevelCount levels, and asks the
		/// game to hide the current level.
		/// </summary>
		public void ShowLevelSelectScreen(int inLevelCount) {
			PhantomBlastAudio.RestartPBMusic();
			
			if (container_controlToggle) {
				// Without rotation support, the control choice is hidden and touch control is
				// forced; this happens only when the toggle container is assigned.
				container_controlToggle.SetActive(CorePlatformUtils.RotationSupported);
				if (CorePlatformUtils.RotationSupported == false) {
					_game.inputManager.controlType = PhantomBlastInput.ControlType.Touch;
				}
			}
			
			if (levelSelectContainer) {
				levelSelectContainer.SetActive(true);
			}

			if (pagedLevelSelectScreen) {
				pagedLevelSelectScreen.Setup(inLevelCount);
			}

			_game.HideCurrentLevel();
		}

		public void HideLevelSelectScreen() {
			if (levelSelectContainer) {
				levelSelectContainer.SetActive(false);
			}
		}

		public void ShowCloseButton() {
			if (closeButton) {
				closeButton.gameObject.SetActive(true);
			}
		}

		public void HideCloseButton() {
			if (closeButton) {
				closeButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Hides the close button and passes the run result to the results screen before tweening
		/// it in.
		/// </summary>
		public void ShowSuccessResults(int inTimeMilliseconds, int inLastBestTime, int inGemsCollected, int inLevel, bool inShowNextLevelButton) {
			HideCloseButton();

			if (successPopup) {
				successPopup.ShowScreen(inTimeMilliseconds, inLastBestTime, inGemsCollected, inLevel, inShowNextLevelButton);
				UIUtils.PlayTweenGroup(successPopup.gameObject, successPopupTweenGroupIn, true, true);
				_successResultsOpen = true;
			}
		}

		public void HideSuccessResults() {
			ShowCloseButton();

			if (successPopup) {
				// Stops the in group, in case it is still playing, before starting the out group.
				UIUtils.StopTweenGroup(successPopup.gameObject, successPopupTweenGroupIn, false);
				UIUtils.PlayTweenGroup(successPopup.gameObject, successPopupTweenGroupOut, true, true);
				_successResultsOpen = false;
			}
		}

		public void ShowFailureResults() {
			HideCloseButton();

			if (failurePopupContainer) {
				failurePopupContainer.SetActive(true);
				UIUtils.PlayTweenGroup(failurePopupContainer, failurePopupTweenGroupIn, true, true);
				_failureResultsOpen = true;
			}
		}

		public void HideFailureResults() {
			ShowCloseButton();
			if (failurePopupContainer) {
				UIUtils.StopTweenGroup(failurePopupContainer, failurePopupTweenGroupIn, false);
				UIUtils.PlayTweenGroup(failurePopupContainer, failurePopupTweenGroupOut, true, true);
				_failureResultsOpen = false;
			}
		}

		public void ShowOptionsPopup() {
			HideCloseButton();

			if (optionsPopupContainer) {
				optionsPopupContainer.SetActive(true);
				UIUtils.PlayTweenGroup(optionsPopupContainer, optionsPopupTweenGroupIn, true, true);
				_optionsPopupOpen = true;
			}
		}

		public void HideOptionsPopup() {
			ShowCloseButton();

			if (optionsPopupContainer) {
				UIUtils.StopTweenGroup(optionsPopupContainer, optionsPopupTweenGroupIn, false);
				UIUtils.PlayTweenGroup(optionsPopupContainer, optionsPopupTweenGroupOut, true, true);
				_optionsPopupOpen = false;
			}
		}

		/// <summary>
		/// Unlike the other popups, the quit confirmation keeps no open flag and leaves the close
		/// button alone.
		/// </summary>
		public void ShowQuitConfirmation() {
			if (popupQuitConfirmation) {
				popupQuitConfirmation.SetActive(true);
				UIUtils.PlayTweenGroup(popupQuitConfirmation, quitConfirmationPopupTweenGroupIn, true, true);
			}
		}

		public void HideQuitConfirmation() {
			if (popupQuitConfirmation) {
				UIUtils.PlayTweenGroup(popupQuitConfirmation, quitConfirmationPopupTweenGroupOut, true, true);
			}
		}

		private void DisplayTiltControlUnsupportedPopup() {
			string errorMessage = LocalizationChartData.GetString("35405");
			string errorTitle = LocalizationChartData.GetString("35406");

			SharedUtils.QueuePopup(errorTitle, errorMessage);
		}

		/// <summary>
		/// Shows the tilt or touch instructions that match inControlType; any other type hides
		/// both.
		/// </summary>
		public void ShowHowToPlay(PhantomBlastInput.ControlType inControlType) {
			HideCloseButton();
			
			if (obj_HowToPlay) {
				obj_TILT.SetActive(inControlType == PhantomBlastInput.ControlType.Tilt);
				obj_TOUCH.SetActive(inControlType == PhantomBlastInput.ControlType.Touch);
				obj_HowToPlay.SetActive(true);
				UIUtils.PlayTweenGroup(obj_HowToPlay, howToPlayPopupTweenGroupIn, true, true);
				_howToPlayPopupOpen = true;
			}
		}

		public void HideHowToPlay() {
			ShowCloseButton();

			if (obj_HowToPlay) {
				UIUtils.StopTweenGroup(obj_HowToPlay, howToPlayPopupTweenGroupIn, false);
				UIUtils.PlayTweenGroup(obj_HowToPlay, howToPlayPopupTweenGroupOut, true, true);
				_howToPlayPopupOpen = false;
			}
		}

		private void SetTimeLabels(float inSeconds, UILabel labelMinutes, UILabel labelSeconds) {
			TimeSpan time = TimeSpan.FromSeconds(inSeconds);
			labelMinutes.text = FormatTime((int)time.TotalMilliseconds);
		}

		/// <summary>
		/// Formats milliseconds as minutes.seconds.hundredths. Minutes are dropped under one
		/// minute, and the result is capped at 9.99.99 from ten minutes up. Example: 75340 ms gives
		/// 1.15.34, and 5070 ms gives 5.07.
		/// </summary>
		public static string FormatTime(int inTime) {
			string formattedTime = string.Empty;
			TimeSpan time = TimeSpan.FromMilliseconds(inTime);

			if (time.TotalMinutes >= 10) {
				formattedTime = "9.99.99";
			} else {
				if (time.TotalMinutes >= 1) {
					formattedTime += string.Format("{0}.{1:D2}.", time.Minutes, time.Seconds);
				} else {
					formattedTime += string.Format("{0}.", time.Seconds);
				}

				// Integer division truncates milliseconds to hundredths, so 999 ms shows 99.
				formattedTime += string.Format("{0:D2}", time.Milliseconds / 10);
			}

			return formattedTime;
		}

		private void SetTimeLabels(int inMilliseconds, UILabel labelMinutes, UILabel labelSeconds) {
			labelMinutes.text = FormatTime(inMilliseconds);
		}

		#region Button Handling

		/// <summary>
		/// On the start or level select screen, the options button asks to quit; in a level it
		/// opens the options popup and pauses the game. Both containers are read directly, so both
		/// must be assigned.
		/// </summary>
		public void BtnClicked_Options() {
			if (startScreenContainer.activeSelf || levelSelectContainer.activeSelf) {
				ShowQuitConfirmation();
			} else {
				ShowOptionsPopup();

				if (!_game.IsPaused()) {
					_game.Pause();
				}
			}
		}

		public void BtnClicked_StartLevel() {
			_game.StartLevel();
		}

		public void BtnClicked_StartGame() {
			HideStartScreen();
			ShowLevelSelectScreen(_game.totalLevels);
		}
		
		public void BtnClicked_NextLevel() {
			HideSuccessResults();
			_game.GoToNextLevel();
		}

		/// <summary>
		/// Unpauses, hides whichever popups the open flags mark, then reloads the level.
		/// </summary>
		public void BtnClicked_RetryLevel() {
			_game.UnPause();

			if (_optionsPopupOpen) {
				HideOptionsPopup();
			}

			if (_successResultsOpen) {
				HideSuccessResults();
			}

			if (_failureResultsOpen) {
				HideFailureResults();
			}

			_game.ReloadLevel();
		}

		/// <summary>
		/// Like retry, but ends by hiding the HUD and returning to level select, which also hides
		/// the current level.
		/// </summary>
		public void BtnClicked_Menu() {
			_game.UnPause();

			if (_successResultsOpen) {
				HideSuccessResults();
			}

			if (_failureResultsOpen) {
				HideFailureResults();
			}

			if (_optionsPopupOpen) {
				HideOptionsPopup();
			}

			HideHUD();
			ShowLevelSelectScreen(_game.totalLevels);
		}

		public void BtnClicked_Quit() {
			_game.UnPause();
			_game.ExitGame();
		}

		/// <summary>
		/// Resumes play and closes the options or how-to-play popup, whichever is open.
		/// </summary>
		public void BtnClicked_Continue() {
			_game.UnPause();

			if (_optionsPopupOpen) {
				HideOptionsPopup();
			}

			if (_howToPlayPopupOpen) {
				HideHowToPlay();
			}
		}

		public void BtnClicked_QuitConfirmationYes() {
			_game.ExitGame();
		}

		public void BtnClicked_QuitConfirmationNo() {
			HideQuitConfirmation();
		}
		
		#endregion

		/// <summary>
		/// Handles both control toggles and tells them apart by UIToggle.current. Each change
		/// recolours that toggle's label, but only a toggle turning on sets the control type, so
		/// the other toggle's off event changes nothing.
		/// </summary>
		public void Toggle_TouchControls() {
			if (UIToggle.current == touchToggle) {
				SetControlToggleGradientColor(touchToggleText, UIToggle.current.value);
				if (UIToggle.current.value) {
					_game.inputManager.controlType = PhantomBlastInput.ControlType.Touch;
				}
			} else if (UIToggle.current == tiltToggle) {
				SetControlToggleGradientColor(tiltToggleText, UIToggle.current.value);
				if (UIToggle.current.value) {
					_game.inputManager.controlType = PhantomBlastInput.ControlType.Tilt;
				}
			}
		}

		private void SetControlToggleGradientColor(UILabel inToggleLabel, bool inOn) {
			Color top    = inOn ? toggleOnGradientTop : toggleOffGradientTop;
			Color bottom = inOn ? toggleOnGradientBottom : toggleOffGradientBottom;
			if (inToggleLabel) {
				inToggleLabel.gradientTop = top;
				inToggleLabel.gradientBottom = bottom;
			}
		}

		public void LevelSelectPageChange() {
			PhantomBlastAudio.PlayLevelSelectSlide();
		}
		
		public void tween500_popUp_options_in_complete()
		{
		}

		public void tween501_popUp_options_out_complete()
		{
		}

		public void tween502_popUp_quitConfirmation_in_complete()
		{
		}

		public void tween503_popUp_quitConfirmation_out_complete()
		{
		}

		public void tween504_popUp_resultsScreen_in_complete()
		{
		}

		public void tween505_popUp_resultsScreen_out_complete()
		{
		}

		public void tween506_popUp_resultsFail_in_complete()
		{
		}

		public void tween507_popUp_resultsFail_out_complete()
		{
		}
	}
}
