/*
 * Runs the mini-game's NGUI screens: title screen, HUD, popups, tutorials and cinematic bars.
 * Button callbacks close the relevant popup and forward the choice to PhrenzyGame, cached in
 * Start, while the game calls the Show, Hide and Update methods to reflect its state. Most popups
 * open with SetActive plus an intro tween group and close by playing only an outro group, leaving
 * deactivation to tween callbacks such as TweenComplete_HowToPlayOut or to calls like
 * DisableQuitConfirmation. IsStoryBookOpen and IsHowToPlayOpen change only through the matching
 * Opened and Closed callbacks.
 */
#region USING_DIRECTIVES
using System.Collections;
using DG.Tweening;
using UnityEngine;
using FENSANOR.NGUI;
#endregion // USING_DIRECTIVES

namespace MiniGames.PhantomPhrenzy
{
	/************************************************************************************************************************/
	public class PhrenzyUI : MonoBehaviour 
	{
		/************************************************************************************************************************/

		[Header( "Title Screen Screen" )]
		public GameObject       titleScreen;
		public UIButton         buttonEasy;

		public UIButton         buttonMedium;
		/// <summary>
		/// Unlocked and locked variants form an exclusive pair that ShowTitleScreen toggles.
		/// </summary>
		public GameObject       buttonMediumUnlocked;
		public GameObject       buttonMediumLocked;
		/// <summary>
		/// Tween group played on the unlocked button's parent when this difficulty is unlocked; the
		/// hard and expert groups work the same way.
		/// </summary>
		public int              buttonMediumTweenGroup = 10;

		public UIButton         buttonHard;
		public GameObject       buttonHardUnlocked;
		public GameObject       buttonHardLocked;
		public int              buttonHardTweenGroup = 20;

		public UIButton         buttonExpert;
		public GameObject       buttonExpertUnlocked;
		public GameObject       buttonExpertLocked;
		public int              buttonExpertTweenGroup = 30;

		/// <summary>
		/// Per-difficulty presents; ShowTitleScreen shows the opened or unopened variant from the
		/// game's reward flags.
		/// </summary>
		public GameObject       obj_easy_presents;
		public GameObject       obj_easy_unopened;
		public GameObject       obj_easy_opened;
		public GameObject       obj_medium_presents;
		public GameObject       obj_medium_unopened;
		public GameObject       obj_medium_opened;
		public GameObject       obj_hard_presents;
		public GameObject       obj_hard_unopened;
		public GameObject       obj_hard_opened;
		public GameObject       obj_expert_presents;
		public GameObject       obj_expert_unopened;
		public GameObject       obj_expert_opened;
		public UIButton         btn_titleScreen_x;






		[Header( "Gesture and Heart Icons" )]
		public GameObject       obj_ico_01;
		public GameObject       obj_ico_02;
		public GameObject       obj_ico_03;
		public GameObject       obj_ico_04;
		public GameObject       obj_ico_05;
		public GameObject       obj_ico_06;
		public GameObject       obj_ico_07;
		public GameObject       obj_ico_08;
		public GameObject       obj_ico_HEART;		
		




		[Header( "Main GamePlay HUD" )]
		public GameObject       obj_HUD;
		public GameObject       obj_HUD_xButton;
		public UIButton         btn_HUD_xButton;

		public GameObject       levelTextContainer;
		public UILabel          levelText;
		public UILabel          levelTextBack;
		
		public GameObject       scoreTextContainer;
		public UILabel          scoreText;
		public UILabel          scoreTextBack;

		public GameObject       bonusTextContainer;
		public UILabel          bonusText;
		public UILabel          bonusTextBack;

		[System.Serializable]	
		public class HealthBarHeart
		{
			public GameObject container;
			/// <summary>
			/// SetHealth and SetFullHealth toggle only this child.
			/// </summary>
			public GameObject heartFill;
		}

		/// <summary>
		/// Heart i is filled while i is below the current health.
		/// </summary>
		public HealthBarHeart[] hearts;
		public HitScrim         hitScrim;

		[Header( "Tutorials" )]
		public GameObject       verticalGestureTutorial;
		public GameObject       verticalGestureTutorial_iOS;
		public GameObject       verticalGestureTutorial_PCMAC;
		public GameObject       horizontalGestureTutorial;
		public GameObject       horizonalGestureTutorial_iOS;
		public GameObject       horizontalGestureTutorial_PCMAC;

		[Header( "popups" )]
		public GameObject       pop_levelCompleteWin;
		public UILabel          lbl_popWin_totalPhantoms;
		public UILabel          lbl_popWin_gemsEarned;
		public UILabel          lbl_popWin_totalGems;
		public UIButton         btn_popWin_quit;
		public UIButton         btn_popWin_nextLevel;
		
		public GameObject       pop_levelCompleteFail;
		public UILabel          lbl_popLose_totalPhantoms;
		public UILabel          lbl_popLose_gemsEarned;
		public UILabel          lbl_popLose_totalGems;
		public UIButton         btn_popLose_quit;
		public UIButton         btn_popLose_replay;
		
		public GameObject       pop_quitConfirmation;
		public UILabel          lbl_numGemsQuitConfirmation;
		public UIButton         btn_quitConfirmation_yes;
		public UIButton         btn_quitConfirmation_no;

		public GameObject       pop_titleScreenQuitConfirmation;

		public GameObject       pop_howToPlay;
		public UIButton         btn_closeHowToPlay;
		public GameObject       pop_howToPlay_iOS;
		public GameObject       pop_howToPlay_PCMAC;


		[Header( "Popup - Story Mode" )]
		public StoryPopup       storyPopup;
		public UIButton         btn_storyMode_close;

		public GameObject       obj_storyMode_0;
		public GameObject       obj_storyMode_1;
		public GameObject       obj_storyMode_2;
		public GameObject       obj_storyMode_3;
		public GameObject       obj_storyMode_4;
		public GameObject       obj_storyMode_5;
		public UILabel          lbl_storyMode_gems;
		public UILabel          lbl_storyMode_score;

		[Header( "Faders" )]
		public GameObject       fadeScreenContainer;
		public GameObject       fadeScreen;
		public GameObject       cinematicBarTop;
		public GameObject       cinematicBarBottom;

		/************************************************************************************************************************/

		public bool IsStoryBookOpen { get; set; }
		public bool IsHowToPlayOpen { get; set; }

		/************************************************************************************************************************/

		PhrenzyGame             _game;

		/************************************************************************************************************************/

		void Start()
		{
			// The callbacks use _game without a null check, so none may run before this Start.
			_game = PhrenzyGame.instance;
		}

		/************************************************************************************************************************/

		void DifficultySelected( Difficulty inDifficulty )
		{
			// turn off the title screen chrome
			HideTitleScreen();

			// start the game
			if ( _game ) {
				// Only this path checks _game for null before calling it.
				_game.OnDifficultySelected( inDifficulty );
			}
		}

		/************************************************************************************************************************/
		// UI CALLBACKS
		/************************************************************************************************************************/

		public void BtnClicked_closeStoryMode()
		{
			HideStoryPopup();
		}

		/************************************************************************************************************************/

		public void BtnClicked_closeHowToPlay()
		{
			HideHowToPlay();
		}
		
		/************************************************************************************************************************/

		public void BtnClicked_quitConfirmationYes()
		{
			HideQuitConfirmation();
			// Unpauses before restarting, since BtnClicked_mainHUDScreenExit paused the game when
			// this popup opened.
			_game.UnPause();
			HideHUD();
			_game.RestartGame( true );
		}

		/************************************************************************************************************************/

		public void BtnClicked_quitConfirmationNo()
		{
			HideQuitConfirmation();
			// Closing the popup also resumes the game that opening it paused.
			_game.UnPause();
		}

		/************************************************************************************************************************/

		public void BtnClicked_popWin_quit()
		{
			_game.ExitGame();
		}

		/************************************************************************************************************************/

		public void BtnClicked_popWin_continue()
		{
			HideStoryPopup();
			// Restarts with true, the same call the quit confirmation and the lose popup's quit
			// button use.
			_game.RestartGame( true );
		}

		/************************************************************************************************************************/

		public void BtnClicked_popLose_quit()
		{
			HideStoryPopup();
			_game.RestartGame( true );
		}

		/************************************************************************************************************************/

		public void BtnClicked_popLose_replay()
		{
			HideStoryPopup();
			// Replay is used here instead of RestartGame, unlike the lose popup's quit button.
			_game.Replay();
		}

		/************************************************************************************************************************/

		public void BtnClicked_titleScreenExit()
		{
			ShowTitleScreenQuitConfirmation();
		}

		/************************************************************************************************************************/

		public void BtnClicked_titleScreenQuitConfirmationYes()
		{
			_game.ExitGame();
		}

		/************************************************************************************************************************/

		public void BtnClicked_titleScreenQuitConfirmationNo()
		{
			HideTitleScreenQuitConfirmation();
		}
		
		/************************************************************************************************************************/

		public void BtnClicked_titleScreeHowToPlay()
		{
			ShowHowToPlay();
		}

		/************************************************************************************************************************/

		public void BtnClicked_selectLevelScreenExit()
		{
		}


		/************************************************************************************************************************/

		public void BtnClicked_mainHUDScreenExit()
		{
			ShowQuitConfirmation();

			// Pauses only when not already paused, so an existing pause is left alone.
			if ( ! _game.IsPaused() ) {
				_game.Pause();
			}
		}

		/************************************************************************************************************************/
		public void BtnClicked_DifficultyEasy()
		{
			DifficultySelected( Difficulty.Easy );
		}

		public void BtnClicked_DifficultyMedium()
		{
			DifficultySelected( Difficulty.Medium );
		}
		
		public void BtnClicked_DifficultyHard()
		{
			DifficultySelected( Difficulty.Hard );
		}
		
		public void BtnClicked_DifficultyExpert()
		{
			DifficultySelected( Difficulty.Expert );
		}

		/************************************************************************************************************************/

		public void BtnClicked_levelSelectScreen_environment01()
		{
		}

		/************************************************************************************************************************/

		public void BtnClicked_levelSelectScreen_environment02()
		{
		}

		/************************************************************************************************************************/

		public void BtnClicked_levelSelectScreen_environment03()
		{
		}

		/************************************************************************************************************************/
		// TWEEN CALLBACKS
		/************************************************************************************************************************/

		public void TweenComplete_HowToPlayOut()
		{
			pop_howToPlay.SetActive( false );
		}

		/************************************************************************************************************************/

		IEnumerator WaitForPetShopOpen()
		{
			AJPWWindow petShop = null;
			// Polls once a frame until the pet shop window exists, then subscribes OnPetShopClosed
			// and the loop ends.
			while ( petShop == null ) {
				petShop = AJPWWindowManager.GetWindow("UI_Window_PetShop");

				if ( petShop ) {
					petShop.OnCloseEvent.AddListener( OnPetShopClosed );
				} else yield return null;
			}
		}
		
		void OnPetShopClosed( AJPWWindow window )
		{
			// Unsubscribes first so the handler runs once per subscription, then rebuilds the pet
			// through the player's CreatePet.
			window.OnCloseEvent.RemoveListener( OnPetShopClosed );
			_game.player.CreatePet();
		}
		
		/************************************************************************************************************************/

		public void ShowCloseButton()
		{
			obj_HUD_xButton.SetActive( true );
		}

		public void HideCloseButton()
		{
			obj_HUD_xButton.SetActive( false );
		}

		/************************************************************************************************************************/

		public void ShowTitleScreen( bool inMedium, bool inHard, bool inExpert )
		{
			PhrenzyAudio.PlayIntroMusic( 0.0f );

			// Without titleScreen the whole setup is skipped, though the intro music has already
			// started.
			if ( titleScreen ) {
				titleScreen.SetActive( true );

				buttonMediumUnlocked.SetActive( inMedium );
				buttonMediumLocked.SetActive( ! inMedium );

				if ( inMedium ) {
					UIUtils.PlayTweenGroup( buttonMediumUnlocked.transform.parent.gameObject, buttonMediumTweenGroup, true, true );
				}

				buttonHardUnlocked.SetActive( inHard );
				buttonHardLocked.SetActive( ! inHard );

				if ( inHard ) {
					UIUtils.PlayTweenGroup( buttonHardUnlocked.transform.parent.gameObject, buttonHardTweenGroup, true, true );
				}

				buttonExpertUnlocked.SetActive( inExpert );
				buttonExpertLocked.SetActive( ! inExpert );

				if ( inExpert ) {
					UIUtils.PlayTweenGroup( buttonExpertUnlocked.transform.parent.gameObject, buttonExpertTweenGroup, true, true );
				}

				// pet toggles
				obj_easy_presents.SetActive  (true);
				// Easy presents always show; for every difficulty the opened/unopened pair follows
				// the reward flag whether or not it is unlocked, and the presents parent hides
				// locked ones.
				obj_easy_opened.SetActive    (_game.RewardEasy);
				obj_easy_unopened.SetActive  (!_game.RewardEasy);

				obj_medium_presents.SetActive(inMedium);
				obj_medium_opened.SetActive  (_game.RewardMedium);
				obj_medium_unopened.SetActive(!_game.RewardMedium);

				obj_hard_presents.SetActive  (inHard);
				obj_hard_opened.SetActive    (_game.RewardHard);
				obj_hard_unopened.SetActive  (!_game.RewardHard);

				obj_expert_presents.SetActive(inExpert);
				obj_expert_opened.SetActive  (_game.RewardExpert);
				obj_expert_unopened.SetActive(!_game.RewardExpert);
			
			}
		}

		/************************************************************************************************************************/

		public void HideTitleScreen()
		{
			if ( titleScreen ) {
				titleScreen.SetActive( false );
			}
		}

		/************************************************************************************************************************/

		public void ShowHUD()
		{
			if ( obj_HUD ) {
				obj_HUD.SetActive( true );
			}
		}

		
		/************************************************************************************************************************/

		public void HideHUD()
		{
			if ( obj_HUD ) {
				obj_HUD.SetActive( false );
			}
		}
		
		/************************************************************************************************************************/

		public void UpdateScore( int inScore )
		{
			if ( scoreTextContainer ) {
				// The score tween group replays on every update.
				UIUtils.PlayTweenGroup(	scoreTextContainer,	10006 );
			}

			string scoreString = inScore.ToString();
			// Front and back labels always get the same text.
			if ( scoreText ) {
				scoreText.text = scoreString;
			}
			
			if ( scoreTextBack ) {
				scoreTextBack.text = scoreString;
			}
		}

		/************************************************************************************************************************/

		public void UpdateLevelText( int inLevel )
		{
			if ( levelTextContainer ) {
				UIUtils.PlayTweenGroup(	levelTextContainer,	10000 );
			}

			// The localized string is a format string filled with the level number by
			// string.Format.
			string levelString = LocalizationChartData.GetString("27082");
			levelString = string.Format( levelString, inLevel );

			if ( levelText ) {
				levelText.text = levelString;
			}
			
			if ( levelTextBack ) {
				levelTextBack.text = levelString;
			}
		}

		/************************************************************************************************************************/

		public void SetFullHealth()
		{
			for ( int i=0; i<hearts.Length; i++ ) {
				// Fills every heart regardless of the array length.
				hearts[i].heartFill.SetActive( true );
			}
		}

		/************************************************************************************************************************/

		public void SetHealth( int inHealth )
		{
			for ( int i=0; i<hearts.Length; i++ ) {
				// update heart fill statuses
				hearts[i].heartFill.SetActive( i < inHealth );
			}
		}

		/************************************************************************************************************************/

		public void ShowHowToPlay()
		{
			PhrenzyAudio.PlayHowToPlayPopup();
			pop_howToPlay.SetActive(true);
			UIUtils.PlayTweenGroup( pop_howToPlay, 7300 ); //intro
		}

		/************************************************************************************************************************/

		public void HideHowToPlay()
		{
			// Only starts the outro; the popup stays active until TweenComplete_HowToPlayOut runs.
			UIUtils.PlayTweenGroup( pop_howToPlay, 7301 ); //outro
		}
		
		/************************************************************************************************************************/

		public void OnHowToPlayPopupOpened()
		{
			IsHowToPlayOpen = true;
		}

		/************************************************************************************************************************/

		public void OnHowToPlayPopupClosed()
		{
			IsHowToPlayOpen = false;
		}


		/************************************************************************************************************************/

		public void ShowQuitConfirmation()
		{
			// Hides the HUD close button while the popup is up; HideQuitConfirmation brings it
			// back.
			HideCloseButton();
			pop_quitConfirmation.SetActive(true);
			// Shows the gems earned so far in this run.
			lbl_numGemsQuitConfirmation.text = _game.GemsEarned.ToString();
			UIUtils.PlayTweenGroup( pop_quitConfirmation, 7200 ); //intro
		}

		/************************************************************************************************************************/

		public void HideQuitConfirmation()
		{
			ShowCloseButton();
			UIUtils.PlayTweenGroup( pop_quitConfirmation, 7201 ); //outro
		}

		/************************************************************************************************************************/

		public void ShowTitleScreenQuitConfirmation()
		{
			pop_titleScreenQuitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup( pop_titleScreenQuitConfirmation, 7200 );
		}
		
		/************************************************************************************************************************/

		public void HideTitleScreenQuitConfirmation()
		{
			// Plays the outro only; this method never deactivates the popup.
			UIUtils.PlayTweenGroup( pop_titleScreenQuitConfirmation, 7201 );
		}

		/************************************************************************************************************************/

		public void DisableQuitConfirmation()
		{
			// Deactivation of the HUD quit popup happens here, not in HideQuitConfirmation.
			pop_quitConfirmation.SetActive(false);
		}


		/************************************************************************************************************************/

		public void ShowResults( bool inWin )
		{
			// The HUD is hidden before either result popup appears; HideResults turns both popups
			// off.
			HideHUD();

			if ( inWin ) {
				pop_levelCompleteWin.SetActive(true);	
			} else {
				pop_levelCompleteFail.SetActive(true);	
			}
		}

		/************************************************************************************************************************/

		public void HideResults()
		{
			pop_levelCompleteFail.SetActive(false);
			pop_levelCompleteWin.SetActive(false);
		}

		/************************************************************************************************************************/

        public void ShowStoryPopup( int inChapter, int inScore, int inGems )
        {

			if (storyPopup) {
				storyPopup.gameObject.SetActive(true);
				// Reset before playing so the intro restarts from its first frame on each showing.
				UIUtils.ResetTweenGroupToBeginning( storyPopup.gameObject, 7400 );
				UIUtils.PlayTweenGroup( storyPopup.gameObject, 7400 );

				// the last chapter plays the ending music
				if ( inChapter == storyPopup.chapters.Length-1 ) {
					PhrenzyAudio.PlayEndingMusic();
				} else {
					// Every other chapter plays intro music, including a negative one unless
					// chapters is empty.
					PhrenzyAudio.PlayIntroMusic( 1.0f );
				}

				PhrenzyAudio.PlayBookPopUp();

				// a negative chapter is the failure notification for resetting the story
				if ( inChapter < 0 ) {
					// The failure page has no close button, like the ending.
					btn_storyMode_close.gameObject.SetActive( false );
					storyPopup.ShowFailure( inScore, inGems );
				} else {
					// make the ending not closable
					if ( inChapter == storyPopup.chapters.Length-1 ) {
						// With six chapters, chapter 5 plays the ending music and hides the close
						// button, while chapters 0 to 4 keep it.
						btn_storyMode_close.gameObject.SetActive( false );
					} else {
						btn_storyMode_close.gameObject.SetActive( true );
					}

					storyPopup.ShowChapater( inChapter, inScore, inGems );
				}
			}

        }

		public void HideStoryPopup()
		{
			if (storyPopup) {
				// Plays the outro group; the close sound plays even when storyPopup is unassigned.
				UIUtils.PlayTweenGroup( storyPopup.gameObject, 7401 );
			}
			PhrenzyAudio.PlayBookPopUpClosed();
		}

		public void OnStoryPopupOpened()
		{
			IsStoryBookOpen = true;
		}
		
		public void OnStoryPopupClosed()
		{
			IsStoryBookOpen = false;
		}
		
		/************************************************************************************************************************/

		public void CinematicBarsIn( bool noTween=false )
		{
			cinematicBarTop.SetActive( true );
			cinematicBarBottom.SetActive( true );
			if (noTween) {
				// With noTween the opposite group, 21, is reset to its beginning instead of
				// animating group 20, so the bars jump to that start pose.
				UIUtils.ResetTweenGroupToBeginning( fadeScreenContainer, 21 );
			} else {
				UIUtils.PlayTweenGroup( fadeScreenContainer, 20 ); //Cinematic Bars In
			}
		}

		/************************************************************************************************************************/

		public void CinematicBarsOut( bool noTween=false )
		{
			// Bars are activated even when moving out; this method never hides them.
			cinematicBarTop.SetActive( true );
			cinematicBarBottom.SetActive( true );
			if (noTween) {
				// With noTween the in group, 20, is reset to its beginning instead of animating
				// group 21.
				UIUtils.ResetTweenGroupToBeginning( fadeScreenContainer, 20	);
			} else {
				UIUtils.PlayTweenGroup( fadeScreenContainer, 21 ); // Cinematic Bars Out
			}
		}

		/************************************************************************************************************************/

		public void FadeOutToBlack()
		{
		}

		/************************************************************************************************************************/

		public void FadeInFromBlack()
		{
		}

		/************************************************************************************************************************/

		public void ShowHorizontalGestureTutorial()
		{
			if ( horizontalGestureTutorial ) {

				// Resets the first child tweener so the demo animation starts over each time it is
				// shown.
				UITweener anim = horizontalGestureTutorial.GetComponentInChildren<UITweener>();
				if ( anim != null ) {
					anim.ResetToBeginning();
				}

				// play NGUI sound that stops the tutorial when it ends
				PhrenzyAudio.BeginPawSwipeTutorial();

				horizontalGestureTutorial.SetActive( true );

			}
		}

		/************************************************************************************************************************/

		public void HideHorizontalGestureTutorial()
		{
			if ( horizontalGestureTutorial ) {

				// Deactivation is paired with stopping the tutorial sound that
				// ShowHorizontalGestureTutorial began.
				horizontalGestureTutorial.SetActive( false );

				// stops an NGUI.SoundStop sound
				PhrenzyAudio.EndPawSwipeTutorial();
			}
		}

		/************************************************************************************************************************/

		public void ShowVerticalGestureTutorial()
		{
			if ( verticalGestureTutorial ) {

				// Same reset-and-restart as the horizontal tutorial, for the vertical one.
				UITweener anim = verticalGestureTutorial.GetComponentInChildren<UITweener>();
				if ( anim != null ) {
					anim.ResetToBeginning();
				}

				// play NGUI sound that stops the tutorial when it ends
				PhrenzyAudio.BeginPawSwipeTutorial();

				verticalGestureTutorial.SetActive( true );

			}
		}

		/************************************************************************************************************************/

		public void HideVerticalGestureTutorial()
		{
			if ( verticalGestureTutorial ) {

				// Stops the sound started by ShowVerticalGestureTutorial.
				verticalGestureTutorial.SetActive( false );

				// stops an NGUI.SoundStop sound
				PhrenzyAudio.EndPawSwipeTutorial();
			}
		}

		/************************************************************************************************************************/

		public void ShowHitScrim()
		{
			// Does nothing when no HitScrim is assigned.
			if ( hitScrim ) {
				hitScrim.Hit();
			}
		}

		/************************************************************************************************************************/

		public void PulseComboText()
		{
			// Replays the bonus container's tween group; UpdateComboText sets its contents.
			UIUtils.PlayTweenGroup( bonusTextContainer, 10007 );
		}

		/************************************************************************************************************************/

		public void UpdateComboText( int inCombo, float inAlpha )
		{
			// set color to desired alpha
			if ( inCombo > 1 ) {
				// The combo label shows only from 2 up, e.g. 3 reads x3; 1 or less hides the
				// container.
				bonusTextContainer.SetActive( true );
				bonusText.text = "x" + inCombo.ToString();
				bonusTextBack.text = bonusText.text;

				// Only alpha changes; each label keeps its own RGB.
				Color col = bonusText.color;
				col.a = inAlpha;
				bonusText.color = col;

				col = bonusTextBack.color;
				col.a = inAlpha;
				bonusTextBack.color = col;
			} else {
				bonusTextContainer.SetActive( false );
			}
		}

		
		/************************************************************************************************************************/
		
	}

}// namespace PhantomPhrenzy
