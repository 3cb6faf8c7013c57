/*
 * Drives the carnival darts mini game's menus and HUD. At start it hides the UI meant for the
 * other platform. Each Show method opens a group and subscribes a handler to it, and that handler
 * unsubscribes itself before acting, so it stays attached for one opening only. Player answers and
 * closes are passed on as calls to CarnivalDartsGameManager.instance. The play and quit
 * confirmations close the HUD while they are open and reopen it whatever the answer.
 */
using System.Collections.Generic;
using MiniGames.UI;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsUIManager : ManagedBehaviour
	{
		[Header("UI Groups")]
		[SerializeField] private MGUIGroup _group_HUD;
		[SerializeField] private MGUIGroup _group_HowToPlay;
		[SerializeField] private MGUICancelConfirmGroup _group_playConfirmation;
		[SerializeField] private MGUIGroup _group_notEnoughGems;
		[SerializeField] private MGUIQuitConfirmation _group_quitConfirmation;
		[SerializeField] private MGUICarnivalResultsGroup _group_results;

		[SerializeField] private CarnivalDarts_UI_AmmoPanel _ammoPanel;
		[SerializeField] private CarnivalDarts_UI_ScorePanel _scorePanel;

		[SerializeField] private List<GameObject> _mobileOnlyElements = new List<GameObject>();
		[SerializeField] private List<GameObject> _standaloneOnlyElements = new List<GameObject>();

		public override void MStart()
		{
			base.MStart();
			// Mobile is checked first, so a platform that reports both hides only the standalone
			// elements; on a platform that is neither, every element in both lists stays active.
			if (CorePlatformUtils.IsMobile)
			{
				foreach (GameObject element in _standaloneOnlyElements)
				{
					element.SetActive(false);
				}
			}
			else if(CorePlatformUtils.IsStandalone)
			{
				foreach (GameObject element in _mobileOnlyElements)
				{
					element.SetActive(false);
				}
			}

			// Results open only through this subscription, so MStart must run before gameplay ends
			// or the results group never appears from this class.
			CarnivalDartsGameManager.instance.OnGameplayEnded += ShowResults;
		}

		public void ShowPlayConfirmation()
		{
			HideHUD();
			// The four dialog texts are looked up by localization def ID, so they follow the
			// loaded localization chart rather than fixed text.
			string title = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("37629").localizedString;
			string description = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("17755").localizedString;
			string acceptLabel = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("2568").localizedString;
			string cancelLabel = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("2561").localizedString;
			_group_playConfirmation.Open(title, description, acceptLabel, cancelLabel);
			// OnPlayConfirmationResult removes this listener again, so a later opening does not
			// call the handler a second time.
			_group_playConfirmation.OnConfirmationReceived.AddListener(OnPlayConfirmationResult);
		}

		private void OnPlayConfirmationResult(bool inResult)
		{
			ShowHUD();
			_group_playConfirmation.OnConfirmationReceived.RemoveListener(OnPlayConfirmationResult);
			if(inResult)
			{
				// Accepting charges costToPlay in gems against this mini game's ID; declining
				// leaves the game instead.
				MinigameXtHandler.MakePayment(CarnivalDartsGameManager.data.costToPlay, CarnivalDartsGameManager.instance.miniGameID, CurrencyType.Gems);
			}
			else
			{
				CarnivalDartsGameManager.instance.ExitGame();
			}
		}

		public void ShowNotEnoughGems()
		{
			_group_notEnoughGems.Open();
			_group_notEnoughGems.OnCloseCompleteEvent.AddListener(OnNotEnoughGemsClosed);
		}

		private void OnNotEnoughGemsClosed(MGUIGroup inNotEnoughGemsGroup)
		{
			// Unsubscribes from the group that raised the event, then exits, so dismissing the
			// notice always ends the game.
			inNotEnoughGemsGroup.OnCloseCompleteEvent.RemoveListener(OnNotEnoughGemsClosed);
			CarnivalDartsGameManager.instance.ExitGame();
		}

		public void ShowQuitConfirmation()
		{
			HideHUD();
			// Hands the dialog the tickets earned across all plays so far.
			_group_quitConfirmation.Open(CarnivalDartsGameManager.instance.TicketsEarnedAcrossPlays);
			_group_quitConfirmation.OnConfirmationReceived.AddListener(OnQuitConfirmationResult);
		}

		private void OnQuitConfirmationResult(bool inResult)
		{
			ShowHUD();
			_group_quitConfirmation.OnConfirmationReceived.RemoveListener(OnQuitConfirmationResult);
			// Declining only reopens the HUD, and play continues.
			if(inResult)
			{
				CarnivalDartsGameManager.instance.ExitGame();
			}
		}

		private void ShowHUD()
		{
			_group_HUD.Open();
		}

		private void HideHUD()
		{
			_group_HUD.Close();
		}

		public void ShowHowToPlay()
		{
			_group_HowToPlay.Open();
			_group_HowToPlay.OnCloseCompleteEvent.AddListener(OnHowToPlayClosed);
		}

		private void OnHowToPlayClosed(MGUIGroup inHowToPlayGroup)
		{
			_group_HowToPlay.OnCloseCompleteEvent.RemoveListener(OnHowToPlayClosed);
			// The game manager decides what follows once the how-to-play screen has finished
			// closing.
			CarnivalDartsGameManager.instance.ReportHowToPlayClosed();
		}

		public void InitializeAmmoPanel(CarnivalDartsWeapon inWeapon)
		{
			_ammoPanel.Initialize(inWeapon);
		}

		public void InitializeScorePanel(int inHighScore)
		{
			_scorePanel.Initialize(inHighScore);
		}

		private void ShowResults()
		{
			CarnivalDartsAudio.PlayStngrWin();
			CarnivalDartsAudio.PlayPoints();
			// The ticket loop coroutine is started on GCR.instance rather than on this component.
			GCR.instance.StartCoroutine(CarnivalDartsAudio.PlayTicketsLoopForDuration(1f, 1f));
			// The ticket count is derived from the final score through GetTicketsFromScore, so the
			// score and its ticket value open together.
			_group_results.Open(CarnivalDartsGameManager.instance.Score, CarnivalDartsGameManager.instance.GetTicketsFromScore(CarnivalDartsGameManager.instance.Score));
			_group_results.OnCloseCompleteEvent.AddListener(OnResultsClosed);
		}

		private void OnResultsClosed(MGUIGroup inResultsGroup)
		{
			_group_results.OnCloseCompleteEvent.RemoveListener(OnResultsClosed);
			// The listener is removed before reporting, so reopening results later attaches a
			// fresh handler.
			CarnivalDartsGameManager.instance.ReportResultsClosed();
		}
	}
}
