/*
 * Connects the Mad Libs game manager's events to the mini-game screens. MStart subscribes to word
 * choices, completed stories and gem awards. A new round of word choices hides the joining message
 * and any open story, then opens the vote timer with the localized category name. The how-to-play
 * group and the quit confirmation each add a listener that removes itself when its callback runs,
 * so it does not stay attached after that callback. Confirming the quit calls ExitGame on the
 * manager.
 */
using DG.DeInspektor.Attributes;
using UnityEngine;


namespace MiniGames.MadLibs
{	
	public class MadLibsUIManager : WorldGameUIManager
	{
		#region SETUP
		public override void MStart()
		{
		 	// Handlers are attached only here, so events raised before MStart runs never reach
		 	// this UI.
		 	_game = MadLibsGameManager.instance;

			_game.OnWordChoicesProvided += OnWordChoiceProvided;
			_game.OnCompletedStoryProvided += ShowStoryUI;
			_game.OnGemsEarned += OnGemsEarned;	
		}
		#endregion
		
		#region PUBLIC METHODS
		public void ShowHowToPlay()
		{
			HideHud();

			_uiGroup_HowToPlay.Open();			
			_uiGroup_HowToPlay.OnCloseCompleteEvent.AddListener(OnHowToPlayClosed);
		}
		
		
		/// <summary>
		/// Reports the close to the manager first. If no round has started yet, it then shows the
		/// joining message, and in either case it restores the HUD.
		/// </summary>
		private void OnHowToPlayClosed(MiniGames.UI.MGUIGroup inHowToPlayUIGroup)
		{
			inHowToPlayUIGroup.OnCloseCompleteEvent.RemoveListener(OnHowToPlayClosed);
			
			_game.ReportHowToPlayClosed();
			
			if(_game.WaitingForFirstRound)
				ShowWaitingForRound();
				
			ShowHud();
		}

		public void ShowWaitingForRound()
		{
			_group_joiningRound.SetActive(true);
		}

		public void HideWaitingForRound()
		{
			_group_joiningRound.SetActive(false);
		}

		private void OnWordChoiceProvided(string categoryLocDefID, string[] wordChoiceDefIDs)
		{
			HideWaitingForRound();

			LocalizationDef toLocalize = LocalizationChartData.GetDefWithDefID(categoryLocDefID);
			
			// Falls back to the raw def ID as the label when no localization def is found, so an
			// unknown ID is shown as it is.
			string categoryName = categoryLocDefID;
			
			if(toLocalize != null)
				categoryName = toLocalize.localizedString;
						
			// A delegate is passed instead of a value so the timer reads the manager's current
			// RoundTimer each time it asks.
			_voteTimer.Open(categoryName, 
				delegate{ return _game.RoundTimer; } 
			);
			// Closing the story here clears a story left open from the last round once voting
			// starts again.
			HideStoryUI();
		}

		private void OnGemsEarned(int inGemsJustEarned, int inTotalGemsEarned)
		{
			_uiGroup_EarnedGemsMessage.Open(inGemsJustEarned);
			// The popup shows only this award, while the label is overwritten with the running
			// total.
			_label_totalGemsEarned.text = inTotalGemsEarned.ToString();
		}

		public void ShowStoryUI(string inStoryTitle, string inStoryString)
		{
			_storyDisplay.Open(inStoryTitle, inStoryString);
		}

		private void HideStoryUI()
		{
			if(_storyDisplay.IsOpen)
				_storyDisplay.Close();
		}
		#endregion
		
		#region INPUT
		public void BtnClicked_TryClose()
		{
			// Looks up the quit prompt's message, title and button texts in the localization chart
			// by def ID.
			string playerMessage = LocalizationChartData.GetString("27069");
			string title = LocalizationChartData.GetString("27059");
			string cancelBtnText = LocalizationChartData.GetString("26672");
			string okBtnText = LocalizationChartData.GetString("2561");

			_cancelConfirmGroup.Open(playerMessage, title, cancelBtnText, okBtnText);
			_cancelConfirmGroup.OnConfirmationReceived.AddListener(OnTryCloseConfirmationReceived);
		}
		private void OnTryCloseConfirmationReceived(bool inResult)
		{
			_cancelConfirmGroup.OnConfirmationReceived.RemoveListener(OnTryCloseConfirmationReceived);
			// Only a true result exits; a false answer just dismisses the dialog, with the
			// listener already removed.
			if(inResult)
				_game.ExitGame();
		}

		private void ShowCloseBtn()
		{
			_closeBtn.SetActive(true);
		}
		private void HideCloseBtn()
		{
			_closeBtn.SetActive(false);
		}
		#endregion
		
		#region INSPECTOR FIELDS
		[SerializeField]
		private MiniGames.UI.MGUIGroup _uiGroup_HowToPlay;
		
		[SerializeField]
		private GameObject _closeBtn;
		
		[SerializeField]
		private MiniGames.UI.MGUICancelConfirmGroup _cancelConfirmGroup;
	
		[SerializeField]
		private MadLibs_UI_VoteTimer _voteTimer;
		
		[SerializeField]
		private MadLibs_UI_FinishedStoryDisplay _storyDisplay;

		[SerializeField]
		private GameObject _group_joiningRound;

		[SerializeField]
		private MadLibs_UI_GemsEarnedMessage _uiGroup_EarnedGemsMessage;

		[SerializeField]
		private UILabel _label_totalGemsEarned;
		#endregion

		private MadLibsGameManager _game;
	}
}
