/*
 * Runs the Scooped mini-game HUD and its popups: cone progress, player names, the winning marker,
 * exclamations, how-to-play, quit confirmation, waiting-for-player, info banner and results. Start
 * fetches the game manager singleton, and the button handlers forward to it, pausing and unpausing
 * around the quit popup, exiting, or reporting that the how-to-play or results panel closed. Most
 * panels are shown by activating their object and then playing a tween group, chosen by an int id,
 * through UIUtils.PlayTweenGroup. Text is looked up in LocalizationChartData by inspector-set IDs.
 * Exclamation lists are resolved on first use and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniGames.Scooped;

namespace MiniGames.Scooped
{
	public class ScoopedUIManager : MonoBehaviour
	{
		[System.Serializable]
		public class PlayerHud
		{
			public UILabel playerName;
			public UILabel playerNameWinning;

			/// <summary>
			/// First of a run of tween group ids played on this manager's own object;
			/// ShowConeComlete plays this id plus the cone count minus one.
			/// </summary>
			public int tweenGroupCones;

			public GameObject positiveExclamation;
			public UILabel positiveExclamationText;
			public int tweenGroupPositiveExclamation;

			public GameObject negativeExclamation;
			public UILabel negativeExclamationText;
			public int tweenGroupNegativeExclamation;
		}

		[Header("HUD - cones")]
		public GameObject	obj_player1_cone1;
		public GameObject	obj_player1_cone2;
		public GameObject	obj_player1_cone3;
		public GameObject	obj_player1_cone4;
		public GameObject	obj_player1_cone5;
		public GameObject	obj_player2_cone1;
		public GameObject	obj_player2_cone2;
		public GameObject	obj_player2_cone3;
		public GameObject	obj_player2_cone4;
		public GameObject	obj_player2_cone5;
		/// <summary>
		/// Tween group played on each of the ten cone objects by ResetUIForRematch.
		/// </summary>
		public int			tweenGroupHideCone;

		[Header("HUD")]
		public GameObject closeButton;
		public PlayerHud player1Hud;
		public PlayerHud player2Hud;

		[Header("How To Play")]
		public GameObject	howToPlay;
		public int			tweenGroupHowToPlay;
		public GameObject	howToPlay_iOS;
		public GameObject	howToPlay_PCMAC;

		[Header("Quit Confirmation")]
		public GameObject popup_QuitConfirmation;
		/// <summary>
		/// Tween group ids for the quit popup's show and hide animations.
		/// </summary>
		public int popup_QuitConfirmationTweenIn = 3;
		public int popup_QuitConfirmationTweenOut = 4;

		[Header("WaitingForPlayer")]
		public GameObject	waitingForPlayer;
		public int			tweenGroupWaitingForPlayer;

		[Header("Results")]
		public GameObject 	results;
		public UI_Tick		resultsGemTick;
		public int			tweenGroupResults;

		[Header("Info Text")]
		public GameObject	info;
		public UILabel		infoTextFront;
		public UILabel		infoTextBack;
		public int			tweenGroupInfoText;

		[RootSelector("Ready Text", "LocalizationChartData", false, false)]
		public 	string		readyTextDefID;

		[RootSelector("Winner Text", "LocalizationChartData", false, false)]
		public 	string		winnerTextDefID;

		[RootSelector("Loser Text", "LocalizationChartData", false, false)]
		public 	string		loserTextDefID;

		[RootSelector("Positive Text List", "ListChartData", false, false)]
		public 	string		positiveTextListDef;

		[RootSelector("Negative Text List", "ListChartData", false, false)]
		public 	string		negativeTextListDef;

		/// <summary>
		/// Localized exclamation strings filled by SetupExclamationLists; both stay null until the
		/// first exclamation is shown or setup is called.
		/// </summary>
		private string[] _positives;
		private string[] _negatives;

		private ScoopedGameManager _game;

		// Use this for initialization
		void Start()
		{
			// Handlers that dereference _game directly need Start to have run and the singleton to
			// exist; only the close-how-to-play and close-results handlers check it first.
			_game = MiniGameBase<ScoopedGameManager, ScoopedData>.instance;
		}

		public void ResetUIForRematch()
		{
			// Replays the hide tween on all ten cone objects so both players' cone rows start
			// empty for the next match.
			UIUtils.PlayTweenGroup(obj_player1_cone1, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player1_cone2, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player1_cone3, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player1_cone4, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player1_cone5, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player2_cone1, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player2_cone2, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player2_cone3, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player2_cone4, tweenGroupHideCone, true, true);
			UIUtils.PlayTweenGroup(obj_player2_cone5, tweenGroupHideCone, true, true);
		}

		public void BtnClicked_TryClose()
		{
			// Pauses only when not already paused, then opens the confirmation whether or not a
			// pause was needed.
			if (_game.IsPaused() == false)
			{
				_game.Pause();
			}

			ShowQuitConfirmation();
		}

		public void ShowQuitConfirmation()
		{
			// The close button stays hidden while the popup is up; HideQuitConfirmation shows it
			// again.
			HideCloseButton();

			popup_QuitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true, true);
		}

		public void HideQuitConfirmation()
		{
			// Only the out tween is played here; the popup object is not deactivated.
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut, true, true);
			ShowCloseButton();
		}

		public void BtnClicked_QuitConfirmationYes()
		{
			_game.ExitGame();
		}

		public void BtnClicked_QuitConfirmationNo()
		{
			// Unpauses whenever the game is paused at this point, regardless of what paused it.
			if (_game.IsPaused())
			{
				_game.UnPause();
			}

			HideQuitConfirmation();
		}

		public void BtnClicked_CloseHowToPlay()
		{
			if (howToPlay)
			{
				howToPlay.SetActive(false);
			}

			if (_game)
			{
				_game.OnHowToPlayClosed();
			}
		}

		public void BtnClicked_CloseResults()
		{
			HideResults();

			if (_game)
			{
				_game.OnResultsClosed();
			}
		}

		public void HideCloseButton()
		{
			if (closeButton)
			{
				closeButton.SetActive(false);
			}
		}

		public void ShowCloseButton()
		{
			if (closeButton)
			{
				closeButton.SetActive(true);
			}
		}

		public void SetPlayer1Name(string inName)
		{
			// Both the normal and the winning label get the name, so either one shows the same
			// text.
			SetLabel(player1Hud.playerName, inName);
			SetLabel(player1Hud.playerNameWinning, inName);
		}

		public void SetPlayer2Name(string inName)
		{
			SetLabel(player2Hud.playerName, inName);
			SetLabel(player2Hud.playerNameWinning, inName);
		}

		public void SetLabel(UILabel inLabel, string inText)
		{
			if (inLabel)
			{

				inLabel.text = inText;
			}
		}

		public void SetPlayerWinning(int inPlayerIndex)
		{
			PlayerHud playerHud = null;
			// Index 0 maps to player 1 and 1 to player 2; any other index leaves both winning
			// labels hidden.
			if (inPlayerIndex == 0)
			{
				playerHud = player1Hud;
			}
			else if (inPlayerIndex == 1)
			{
				playerHud = player2Hud;
			}

			player1Hud.playerNameWinning.gameObject.SetActive(false);
			player2Hud.playerNameWinning.gameObject.SetActive(false);

			if (playerHud != null)
			{
				playerHud.playerNameWinning.gameObject.SetActive(true);

			}
		}

		public void ShowConeComlete(int inPlayerIndex, int inConeCount)
		{
			// Example: player 2 with tweenGroupCones 10 and a cone count of 3 plays group 12; a
			// count of 0 or 1 plays group 10.
			int group;
			if (inPlayerIndex == 0)
			{
				group = player1Hud.tweenGroupCones;
			}
			else
			{
				group = player2Hud.tweenGroupCones;
			}

			group += Mathf.Max(0, (inConeCount - 1));

			// The tween group is played on this manager's object, not on an individual cone
			// object.
			UIUtils.PlayTweenGroup(this.gameObject, group, true, true);
		}

		public void ShowHowToPlay()
		{
			if (howToPlay)
			{
				howToPlay.SetActive(true);
				UIUtils.PlayTweenGroup(howToPlay, tweenGroupHowToPlay, true, true);

				// The popup sound plays only when the how-to-play panel exists.
				ScoopedAudio.PlayHowToPlayPopup();
			}
		}

		public void ShowReadyText()
		{
			// The ready, winner and loser texts share the info banner and differ only in the
			// localization ID and the sound played.
			string readyText = LocalizationChartData.GetString(readyTextDefID);
			ShowInfoText(readyText);

			ScoopedAudio.PlayReady();
		}

		public void ShowWinnerText()
		{
			string winnerText = LocalizationChartData.GetString(winnerTextDefID);
			ShowInfoText(winnerText);

			ScoopedAudio.PlayFirstPlace();
		}

		public void ShowLoserText()
		{
			string loserText = LocalizationChartData.GetString(loserTextDefID);
			ShowInfoText(loserText);

			ScoopedAudio.PlaySecondPlace();
		}

		public void ShowInfoText(string inText)
		{
			if (info)
			{
				// Both labels get the same text; infoTextFront and infoTextBack must be assigned
				// whenever info is.
				infoTextFront.text = inText;
				infoTextBack.text = inText;

				info.SetActive(true);
				UIUtils.PlayTweenGroup(info, tweenGroupInfoText, true, true);
			}
		}

		public void ShowWaitingForPlayer()
		{
			if (waitingForPlayer)
			{
				waitingForPlayer.SetActive(true);
				UIUtils.PlayTweenGroup(waitingForPlayer, tweenGroupWaitingForPlayer, true, true);	
			}
		}

		public void HideWaitingForPlayer()
		{
			if (waitingForPlayer)
			{
				waitingForPlayer.SetActive(false);
			}
		}

		public void ShowResults(int inGemsWon)
		{
			if (results)
			{
				if (resultsGemTick)
				{
					// The tick is given the range 0 to inGemsWon and Reset is called before the
					// panel is shown.
					resultsGemTick.m_min = 0f;
					resultsGemTick.m_max = inGemsWon;
					resultsGemTick.Reset();
				}

				results.SetActive(true);
				UIUtils.PlayTweenGroup(results, tweenGroupResults, true, true);
			}
		}

		public void HideResults()
		{
			if (results)
			{
				results.SetActive(false);
			}
		}

		public void SetupExclamationLists()
		{
			// Each list entry is a localization ID resolved to its string here; the arrays stay
			// cached until this method is called again.
			List<string> realtimePositiveList = ListChartData.GetListWithDefID(positiveTextListDef);
			_positives = new string[realtimePositiveList.Count];
			for (int i = 0; i < realtimePositiveList.Count; i++)
			{
				_positives[i] = LocalizationChartData.GetString(realtimePositiveList[i]);
			}

			List<string> realtimeNegativeList = ListChartData.GetListWithDefID(negativeTextListDef);
			_negatives = new string[realtimeNegativeList.Count];
			for (int i = 0; i < realtimeNegativeList.Count; i++) 
			{
				_negatives[i] = LocalizationChartData.GetString(realtimeNegativeList[i]);
			}
		}

		public void ShowPositiveExclamation(int inPlayerIndex)
		{
			// Builds both arrays at once, so the first exclamation of either kind also prepares
			// the other.
			if (_positives == null)
			{
				SetupExclamationLists();
			}

			// Any index other than 0 selects player 2.
			PlayerHud playerHud = (inPlayerIndex == 0) ? (player1Hud) : (player2Hud);
			// The int overload of Random.Range excludes its upper bound, so every entry can be
			// chosen and the index stays inside the array when it is non-empty.
			playerHud.positiveExclamationText.text = _positives[Random.Range(0, _positives.Length)];
			playerHud.positiveExclamation.SetActive(true);
			UIUtils.PlayTweenGroup(playerHud.positiveExclamation, playerHud.tweenGroupPositiveExclamation, true, true);
		}

		public void ShowNegativeExclamation(int inPlayerIndex)
		{
			if (_negatives == null)
			{
				SetupExclamationLists();
			}

			PlayerHud playerHud = (inPlayerIndex == 0) ? (player1Hud) : (player2Hud);
			playerHud.negativeExclamationText.text = _negatives[Random.Range(0, _negatives.Length)];
			playerHud.negativeExclamation.SetActive(true);
			UIUtils.PlayTweenGroup(playerHud.negativeExclamation, playerHud.tweenGroupNegativeExclamation, true, true);
		}

	}
}
