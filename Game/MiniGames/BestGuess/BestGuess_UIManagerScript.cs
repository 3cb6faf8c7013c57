/*
 * Drives the true/false quiz HUD: popups, question and answer labels, gem score, streak multiplier
 * and countdown timer, each with its sounds. As a round goes on, the game manager calls
 * showStarting, setQuestion, updateRoundTimer, setAnswer and showIntraRound. The button handlers
 * pass quit, exit-confirm and how-to-play closing back to the manager. A popup is opened by
 * activating its object and then playing a numbered tween group on this object. Closing plays the
 * paired group and deactivates the object. Show methods that check activeSelf ignore repeat calls
 * while their popup is already open.
 */
using UnityEngine;
using System;

namespace MiniGames.BestGuess
{
	/// <summary>
	/// UI manager script.
	/// </summary>
	public class BestGuess_UIManagerScript : WorldGameUIManager 
	{
		/// <summary>
		/// Game manager that receives the quit, exit and how-to-play-closed calls made from these
		/// buttons.
		/// </summary>
		public BestGuessGameManager _game;
		
		// buttons:
		// - close game button.
		public UIButton	btn_xCloseGame;
		public GameObject  obj_intraRoundGemBalancePop;
		public UILabel lbl_intraRoundGems;
		public UIButton btn_intraRoundContinue;
		public UIGrid grid_buttons;
		public GameObject obj_chatKeyboard;
		
		// Popup to ask player if they want to exit the game.
		public GameObject  obj_endGamePopup;
		public UIButton	btn_endGameYes;
		public UIButton	btn_endGameNo;
		
		// exit game popup label.
		public UILabel		lbl_xxxGemsEarned;
		
		// score board / HUD.
		public UILabel		lbl_gemCount;
		public UILabel 		lbl_gemMultiplier;
		public GameObject	obj_gemScoreContainer_TL;

		public GameObject obj_questionContainer;
		public UILabel lbl_question;

		public GameObject obj_correctTextGroup;
		public UILabel lbl_correct;

		public GameObject obj_incorrectTextGroup_explanation;
		public UILabel lbl_incorrect_explanation;
		public UILabel lbl_theExplanationText;	// The explanation text
		
		public GameObject obj_incorrectTextGroup_noExplanation;
		public GameObject obj_incorrect;
		public GameObject obj_correctTextGroup_explanation;
		public UILabel lbl_correctTextGroup_theExplanationText;	// The explanation text

		// other HUD
		public GameObject	obj_joiningRoundInProgress;
		public UILabel 		lbl_joiningRoundInProgress;
	
		// the how to play popup.
		public GameObject obj_howToPlayPopup;
		public UILabel lbl_howToPlayHeader;
		public UILabel lbl_howToPlayInstructions;
		public UILabel lbl_true;
		public UILabel lbl_false;
		public UIButton btn_closeHowToPlay;

		// timer
		public GameObject obj_timerGroup;
		public GameObject obj_timerGroup_tweenGroupTimerText;
		public GameObject obj_timerGroup_tweenGroupTimerSprite;
		public UILabel lbl_timerTime;	// The timer above True and False
		
		public GameObject obj_incorrectTextPopup;
		public UILabel lbl_incorrectTextPopup;
		
		public GameObject obj_correctTextPopup;
		public UILabel lbl_correctTextPopup;
		public UILabel lbl_correctGemsEarnedPopup;
		
		public CoreAudioSource HudEnterSound;
		
		
		public CoreAudioSource CountDown1;
		public CoreAudioSource CountDown2;
		public CoreAudioSource CountDown3;
		public CoreAudioSource CountDown4;
		public CoreAudioSource CountDown5;
		
		
		public CoreAudioSource BG1X;
		public CoreAudioSource SorryEnterSound;
		
		public CoreAudioSource CorrectEnterSound;
		public CoreAudioSource MultiplierSound;
		
		
	    //-----------------------------------------------------------------------
		// protected functions 
	    //-----------------------------------------------------------------------
		public override void MStart ()
		{
			// The chat keyboard is visible only when the current user may type chat. The button
			// grid is laid out again after that visibility change.
			SharedUtils.SetActiveUI(obj_chatKeyboard, UserInfo.Me.CanTypeChat);
			grid_buttons.Reposition();
		}

		//---------
		// button functions
		//---------
		public void btnClicked_closeIntraRoundPopup()
		{
			// Acts only while the popup is open, so a repeated click does not replay closing tween
			// group 8001.
			if(obj_intraRoundGemBalancePop.activeSelf) {
				SharedUtils.SetActiveUI (obj_intraRoundGemBalancePop, false);
				UIUtils.PlayTweenGroup( gameObject, 8001, true, true );
			}
		}
		// quit out of game.
		public void btnClicked_quitGameX()
		{
			// The manager handles the quit press and may call showExitConfirm, which guards
			// against reopening.
			_game.handleQuitGamePressed();
		}
		
		// quit confirmation 'Yes' button
		public void btnClicked_quitConfirmationYes()
		{
			_game.ExitGame();
		}
		
		// quit confirmation 'No' button
		public void btnClicked_quitConfirmationNo()
		{
			// Closes the exit popup with tween group 5001, the pair of group 5000 played by
			// showExitConfirm.
			SharedUtils.SetActiveUI (obj_endGamePopup, false);
			UIUtils.PlayTweenGroup( gameObject, 5001, true, true );
		}

		//---------
		// other function
		//---------

		// close how to play popup
		public void BtnClicked_CloseHowToPlay()
		{
			// Mirror of ShowHowToPlay. It closes the popup, shows the joining-round-in-progress
			// notice, tells the manager, and brings back the HUD that ShowHowToPlay hid.
			UIUtils.PlayTweenGroup( gameObject, 6001, true, true ); 
			SharedUtils.SetActiveUI( obj_howToPlayPopup, false );

			SharedUtils.SetActiveUI( obj_joiningRoundInProgress, true );
			UIUtils.PlayTweenGroup( gameObject, 1000, true, true );

			_game.howToPlayClosed();
			ShowHud();
		}
				
		public void questionContainerSlideInTweenComplete()
		{
		}
		
		public void questionContainerSlideOutTweenComplete()
		{
		}

		/// <summary>
		/// Show how to play and any instructions.
		/// </summary>
		public void ShowHowToPlay()
		{
			SharedUtils.SetActiveUI( obj_howToPlayPopup, true );
			UIUtils.PlayTweenGroup( gameObject, 6000, true, true );
			
			HideHud();
		}

		/// <summary>
		/// Show exit confirmation.
		/// </summary>
		/// <param name="inGemsEarned">In gems earned.</param>
		public void showExitConfirm(int inGemsEarned)
		{
			// A second call while the popup is open changes neither the gem label nor the tween.
			if( !obj_endGamePopup.activeSelf ) {
				lbl_xxxGemsEarned.text = inGemsEarned.ToString();
				SharedUtils.SetActiveUI( obj_endGamePopup, true );
				UIUtils.PlayTweenGroup( gameObject, 5000, true, true ); 
			}
		}

		public void showStarting()
		{
			// Start with the HUD because that's a movement
			CoreAudioManager.PlaySound (HudEnterSound, 0f, null);
			// Timer tweens are rewound first, so a flash left running from an earlier round does
			// not carry into this one.
			resetTimerTweens();
			UIUtils.PlayTweenGroup( gameObject, 1010, true, true );
			SharedUtils.SetActiveUI( obj_joiningRoundInProgress, false );
			
			// start up the game.
			lbl_gemCount.text = "0";
			// The multiplier stays blank until setAnswer reports a streak of 1 or more.
			lbl_gemMultiplier.text = string.Empty;
			UIUtils.PlayTweenGroup( gameObject, 2000, true, true );		// gem scoreboard
			SharedUtils.SetActiveUI( obj_gemScoreContainer_TL, true );
			
			// The question stays blank until setQuestion fills it in.
			lbl_question.text = string.Empty;
			SharedUtils.SetActiveUI( obj_questionContainer, true );
			UIUtils.PlayTweenGroup( gameObject, 3000, true, true );		// the True/False container

		
		}

		public void setQuestion( string inQ )
		{
			lbl_question.text = inQ;
			
			// Hides every correct and incorrect group and popup left over from the previous
			// answer, so only the new question shows.
			SharedUtils.SetActiveUI( obj_incorrectTextGroup_explanation, false );
			SharedUtils.SetActiveUI( obj_incorrectTextGroup_noExplanation, false );
			SharedUtils.SetActiveUI( obj_incorrectTextPopup, false );

			SharedUtils.SetActiveUI( obj_correctTextGroup, false );
			SharedUtils.SetActiveUI( obj_correctTextPopup, false );
		}
		
		public void resetTimerTweens()
		{
			// Reset the text tween
			lbl_timerTime.text = "0";
			
			// Only tweeners in group 8665 are disabled and rewound, on both the timer text and the
			// timer sprite. That is the flash group updateRoundTimer starts. Other tweens on these
			// objects keep running.
			UITweener[] tws = obj_timerGroup_tweenGroupTimerText.GetComponents<UITweener>();
			foreach( UITweener tw in tws )
			{
				if( tw.tweenGroup == 8665 )
				{
					tw.enabled = false;
					tw.ResetToBeginning();
				}
			}
	
			// Now check the sprite
			tws = obj_timerGroup_tweenGroupTimerSprite.GetComponents<UITweener>();
			foreach( UITweener tw in tws )
			{
				if( tw.tweenGroup == 8665 )
				{
					tw.enabled = false;
					tw.ResetToBeginning();
				}
			}
		}


		public void showIntraRound(int inQuestionsAnsweredCorrect, int inGemsEarnedThisRound)
		{
			// Ignored while the popup is already open, so the gem figure shown is the one from the
			// first call.
			if(!obj_intraRoundGemBalancePop.activeSelf) {
				lbl_intraRoundGems.text = inGemsEarnedThisRound.ToString();
				SharedUtils.SetActiveUI (obj_intraRoundGemBalancePop, true);
				UIUtils.PlayTweenGroup( gameObject, 8000, true, true );
			}
		}

		public void setAnswer(string inAnswer, bool inAnsweredCorrectly, int inGemsEarned, int inTotalGemsEarned, int inPlayerStreakCount)
		{
			// Any timer flash stops as soon as an answer is shown.
			resetTimerTweens();
			
			lbl_question.text = string.Empty;	// remove question
			
			// inAnswer must not be null, because Equals is called on it. An empty string shows the
			// correct group and places the correct popup at x = -232 and the incorrect popup at
			// 232. Any other string swaps those positions.
			if( inAnswer.Equals(string.Empty) ) { // no answer, just show correct.
				SharedUtils.SetActiveUI( obj_correctTextGroup, true );
				Vector3 correctTextPot = obj_correctTextPopup.transform.localPosition;
				correctTextPot.x = -232;
				obj_correctTextPopup.transform.localPosition = correctTextPot;
				
				Vector3 incorrectTextPot = obj_incorrectTextPopup.transform.localPosition;
				incorrectTextPot.x = 232;
				obj_incorrectTextPopup.transform.localPosition = incorrectTextPot;
			} else {
				if( inAnsweredCorrectly ) {
					// When answered correctly, only the no-explanation group appears and inAnswer
					// is not displayed. The explanation label is filled only for a wrong answer.
					SharedUtils.SetActiveUI( obj_incorrectTextGroup_noExplanation, true );
				} else { // incorrect.
					SharedUtils.SetActiveUI( obj_incorrectTextGroup_explanation, true );
					lbl_theExplanationText.text = inAnswer;
				}
				Vector3 correctTextPot = obj_correctTextPopup.transform.localPosition;
				correctTextPot.x = 232;
				obj_correctTextPopup.transform.localPosition = correctTextPot;
				
				Vector3 incorrectTextPot = obj_incorrectTextPopup.transform.localPosition;
				incorrectTextPot.x = -232;
				obj_incorrectTextPopup.transform.localPosition = incorrectTextPot;
			}
			
	
			// Pop up the right result, green Check or red X
			if( inAnsweredCorrectly ) {
				CoreAudioManager.PlaySound (CorrectEnterSound, 0f, null);
				CoreAudioManager.PlaySound (MultiplierSound, 0F, null);
				SharedUtils.SetActiveUI( obj_correctTextPopup, true );
				UIUtils.PlayTweenGroup(gameObject, 5, true, true);
				// Shows gems and streak together. For example, 10 gems with a streak of 3 reads
				// "10x3".
				lbl_correctGemsEarnedPopup.text = inGemsEarned.ToString() + "x" + inPlayerStreakCount.ToString();
			} else {
				CoreAudioManager.PlaySound (SorryEnterSound, 0f, null);
				CoreAudioManager.PlaySound (BG1X, 0f, null);
				SharedUtils.SetActiveUI( obj_incorrectTextPopup, true );
				UIUtils.PlayTweenGroup(gameObject, 6, true, true);
			}
	
			// A streak of 0 or less blanks the multiplier. A streak of 2 shows "2X".
			if( inPlayerStreakCount < 1 ) {
				lbl_gemMultiplier.text = string.Empty;
			} else {
				lbl_gemMultiplier.text = inPlayerStreakCount.ToString() + "X";
			}
			
			// The score label shows the total passed in; it is not added up here.
			lbl_gemCount.text = inTotalGemsEarned.ToString();
		}
		
		public void updateRoundTimer( int inTime, bool inStartFlash )
		{
			// Group 8665 is the flash that resetTimerTweens later stops and rewinds.
			if( inStartFlash ) {
				UIUtils.PlayTweenGroup( gameObject, 8665, true, true );
			}
			// Only values 5 to 1 play a countdown sound. Any other time just updates the label.
			switch( inTime ) {
				case 5:
					CoreAudioManager.PlaySound (CountDown5, 0f, null);
					break;
				case 4:
					CoreAudioManager.PlaySound (CountDown4, 0f, null);
					break;
				case 3:
					CoreAudioManager.PlaySound (CountDown3, 0f, null);
					break;
				case 2:
					CoreAudioManager.PlaySound (CountDown2, 0f, null);
					break;
				case 1:
					CoreAudioManager.PlaySound (CountDown1, 0f, null);
					break;
			}
			lbl_timerTime.text = inTime.ToString();
		}
	}
}
