/*
 * Fills in the end-of-round panel from the game manager's level and gem counts. Show switches
 * between the success and try-again containers and, on success only, sets the three labels and the
 * gem counter; a failure leaves them as they were.
 */
using UnityEngine;

namespace MiniGames.Overflow
{
	public class OverflowRoundResults : MonoBehaviour
	{
		public GameObject successContainer;
		public GameObject tryAgainContainer;

		public UILabel labelLevelsDone;
		public UILabel labelGemsEarned;

		public UILabel labelTotalGems;
		public UI_Tick tickTotalGems;

		private OverflowGameManager _game;

		public void Show(bool inSuccess)
		{
			// The manager is looked up on the first Show and cached.
			if (_game == null)
			{
				_game = OverflowGameManager.instance;
			}

			successContainer.SetActive(inSuccess);
			tryAgainContainer.SetActive(!inSuccess);

			if (inSuccess)
			{
				// Each count picks between two localized strings by whether it is above 1, so 0
				// takes the same string as 1.
				if (_game.currentLevel > 1)
				{
					labelLevelsDone.text = _game.currentLevel.ToString() + " " + LocalizationChartData.GetString("17645");
				}
				else
				{
					labelLevelsDone.text = _game.currentLevel.ToString() + " " + LocalizationChartData.GetString("17654");
				}

				if (_game.levelGemsEarned > 1)
				{
					labelGemsEarned.text = _game.levelGemsEarned.ToString() + " " + LocalizationChartData.GetString("17647");
				}
				else
				{
					labelGemsEarned.text = _game.levelGemsEarned.ToString() + " " + LocalizationChartData.GetString("17653");
				}

				// The counter's range is set to 0 up to the total earned before Reset is called.
				tickTotalGems.m_min = 0;
				tickTotalGems.m_max = _game.totalGemsEarned;
				tickTotalGems.Reset();

				if (_game.totalGemsEarned > 1)
				{
					labelTotalGems.text = LocalizationChartData.GetString("17647");
				}
				else
				{
					labelTotalGems.text = LocalizationChartData.GetString("17653");
				}
			}
		}
	}
}
