/*
 * Drives the MatchingCube screens: the how-to-play, waiting-for-player, player-left,
 * quit-confirmation and results popups. It also holds the name and score labels, which the game
 * manager writes to directly. Popups are switched with SharedUtils.SetActiveUI and animated with
 * UIUtils.PlayTweenGroup using numbered tween groups on this object. Closing the instructions
 * sends "ready" to the server, and closing the results calls HandleResultsClosed to offer a
 * rematch.
 */
using UnityEngine;

namespace MiniGames.MatchingCube
{
	public class MatchingCubeUIManager : MonoBehaviour
	{
		public UIRoot       		uiRoot;

		public Camera       		uiCamera;

		public UIButton     		closeButton;
		public UIButton     		closeSummaryButton;

		// Score Labels
		public UILabel labelPlayer1Matches;
		public UILabel labelPlayer2Matches;

		// UI Texts
		public UILabel labelPlayer1;
		public UILabel labelPlayer2;

		// Summary sceen
		public UILabel    		labelEndGameMessage;
		public UILabel    		labelMatchesFound;
		public UILabel    		labelMatchesFoundNum;
		public UILabel    		labelGemsEarned;
		public UILabel    		labelGemsEarnedNum;
		public UILabel    		labelCloseSummaryButton;

		private MatchingCubeGameManager _game;

		// End Game Popup
		public GameObject 		groupEndGamePopup;

		// How To Play popup
		public GameObject 		groupHowToPlayPopup;
		public UILabel    		labelHowToPlay;
		public UILabel    		labelInstructions;

		// Player Left popup
		public UILabel    		labelPlayerLeftFG;
		public UILabel    		labelPlayerLeftBG;
		public GameObject 		groupPlayerLeft;

		// Message to close instructions (dynamic to iOS or not).
		public UIButton   		closeHowToPlayButton;
		public GameObject 		groupHowToPlayPopup_iOS;
		public GameObject 		groupHowToPlayPopup_PCMAC;

		// Waiting for player popup
		public UILabel    		labelWaitingForPlayerFG;
		public UILabel    		labelWaitingForPlayerBG;
		public GameObject 		groupWaitingForPlayer;

		// Play again popup
		public GameObject 		groupPlayAgainPopup;
		public UILabel    		labelPlayAgainHeader;
		public UILabel    		labelPlayAgainBodyText;
		public UIButton   		playAgainYesButton;
		public UILabel    		playAgainYesLabel;
		public UIButton			playAgainNoButton;
		public UILabel    		playAgainNoLabel;

		[Header("Quit Confirmation")]
		public GameObject       popup_QuitConfirmation;
		/// <summary>
		/// Tween group numbers played on popup_QuitConfirmation to show and hide it.
		/// </summary>
		public int              popup_QuitConfirmationTweenIn   = 3;
		public int              popup_QuitConfirmationTweenOut  = 4;
		
		void Start() 
		{
			_game = MiniGameBase<MatchingCubeGameManager, MatchingCubeData>.instance;
			ResetUI();
		}

		public void ResetUI()
		{
			HideCloseButton();
			SharedUtils.SetActiveUI(groupEndGamePopup, false);
			SharedUtils.SetActiveUI(groupPlayerLeft, false);
		}


		#region Click Handlers
		public void BtnClicked_Closed()
		{
			// Play again popup "close" option - player is done playing
			SharedUtils.SetActiveUI(groupEndGamePopup, false);
			_game.HandleResultsClosed();
		}
		
		/// <summary>
		/// The close button opens the confirmation first. Only its Yes button calls ExitGame.
		/// </summary>
		public void BtnClicked_TryClose()
		{
			// Ticket 3622 Handle close button like exiting a game - a confirmation popup shows first asking if they are sure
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
		public void BtnClicked_QuitConfirmationYes()
		{
			_game.ExitGame();
		}
		
		public void BtnClicked_QuitConfirmationNo()
		{
			// Unpauses the game before hiding the popup, if it is paused.
			if(_game.IsPaused())
			{
				_game.UnPause();
			}

			HideQuitConfirmation();
		}

		/// <summary>
		/// The activeSelf check makes this run once, whether the button or the PlayGame 5-second
		/// timeout calls it first. It then shows the waiting popup and sends "ready".
		/// </summary>
		public void BtnClicked_CloseInstructions()
		{
			if(groupHowToPlayPopup.activeSelf)
			{	
				SharedUtils.SetActiveUI(groupHowToPlayPopup, false);
				showWaitingForPlayer();
				ShowCloseButton();
				MatchingCubeAudio.StopHowToPlay();
				MinigameXtHandler.SendMessage(_game.miniGameID, "ready");
			}
		}
		#endregion
		
		
		#region UI Updates
		public void HideCloseButton()
		{
			closeButton.gameObject.SetActive(false);
		}

		public void ShowCloseButton()
		{
			closeButton.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// inResultType follows HandleEndGame: 0 is lose, 1 is win and 2 is tie. Any other value
		/// leaves the result label unchanged. Each UI_Tick gets its m_max set before Reset is
		/// called. The popup component is looked up by type name.
		/// </summary>
		public void ActivateEndGamePopup(int inResultType, int inGemsWon, int inMatches)
		{
			// hide close button
			HideCloseButton();
			
			// Blur BG
			UIUtils.PlayTweenGroup(this.gameObject, 1, false, false);
			
			// Darken BG
			UIUtils.PlayTweenGroup(this.gameObject, 2, false, false);
			
			// Setup End Game UI
			MatchingCubeEndGamePopUp popup = (groupEndGamePopup.GetComponent("MatchingCubeEndGamePopUp") as MatchingCubeEndGamePopUp);
			popup.labelClose.text = LocalizationChartData.GetString("2568");
			switch(inResultType)
			{
				case 0:
					// Lose
					popup.labelRoundResult.text = LocalizationChartData.GetString("17828");
					break;
				case 1:
					// Win
					popup.labelRoundResult.text = LocalizationChartData.GetString("17646");
					break;
				case 2:
					// Tie
					popup.labelRoundResult.text = LocalizationChartData.GetString("19800");
					break;
			}
			
			UI_Tick gemsWonTick = popup.labelNumGems.GetComponent<UI_Tick>();
			UI_Tick matchesTick = popup.labelNumMatches.GetComponent<UI_Tick>();
			
			popup.labelGemsEarned.text = LocalizationChartData.GetString("17647");
			gemsWonTick.m_max = inGemsWon;
			gemsWonTick.Reset();
			
			popup.labelMatchesFound.text = LocalizationChartData.GetString("19924");
			matchesTick.m_max = inMatches;
			matchesTick.Reset();
			
			// Activate popup
			SharedUtils.SetActiveUI(groupEndGamePopup, true);
			UIUtils.PlayTweenGroup(this.gameObject, 3);
		}
		
		/// <summary>
		/// Removes the countdown and the instruction and waiting popups before showing the leave
		/// message on both label layers.
		/// </summary>
		public void PlayerLeft(string inText)
		{
			// if the countdown is going, get rid of it
			MiniGamePopupUIManager.Hide321Countdown();

			// hide any other popups, first...
			SharedUtils.SetActiveUI(groupHowToPlayPopup, false);
			SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
			
			labelPlayerLeftFG.text = inText;
			labelPlayerLeftBG.text = inText;
			SharedUtils.SetActiveUI(groupPlayerLeft, true);
			UIUtils.PlayTweenGroup(this.gameObject, 6);
			
			// Play twice -- for groupPlayerLeft
			UIUtils.PlayTweenGroup(this.gameObject, 6, false);
		}

		// Mini-game instructions
		public void showHowToPlay()
		{
			labelInstructions.text = LocalizationChartData.GetString("18995");
			SharedUtils.SetActiveUI(groupHowToPlayPopup, true);
			UIUtils.PlayTweenGroup(this.gameObject, 7);
		}

		public void showWaitingForPlayer()
		{
			SharedUtils.SetActiveUI(groupWaitingForPlayer, true);
			UIUtils.PlayTweenGroup(this.gameObject,8);
		}

		public void hideWaitingForPlayer()
		{
			SharedUtils.SetActiveUI(groupWaitingForPlayer, false);
		}

		#endregion
	}
}
