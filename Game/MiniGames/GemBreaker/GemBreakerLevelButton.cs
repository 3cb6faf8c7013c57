/*
 * Fills in one level-select button: it shows the locked or unlocked layout with a 1-based level
 * number and the reward state. Clicks pass the stored level index to the callback given to Setup.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
	public class GemBreakerLevelButton : MonoBehaviour
	{
		public GameObject unlockedContanier;
		public UILabel unlockedLevelLabel;
		public UIButton unlockedLevelButton;

		public GameObject lockedContainer;
		public UILabel lockedLevelLabel;
		public UIButton lockedLevelButton_Debug;

		public GameObject levelRewardIcon;
		public GameObject levelRewardReceivedIcon;

		System.Action<int> _levelSelectAction;
		int _levelIndex;

		public void Setup(int inLevelIndex, bool inUnlocked, System.Action<int> inLevelSelectAction)
		{
			_levelIndex = inLevelIndex;
			string levelLabel = (inLevelIndex + 1).ToString();

			unlockedContanier.SetActive(inUnlocked);
			lockedContainer.SetActive(!inUnlocked);

			if (inUnlocked)
			{
				if (unlockedLevelLabel)
				{
					unlockedLevelLabel.text = levelLabel;
				}
			}
			else
			{
				if (lockedLevelLabel)
				{
					lockedLevelLabel.text = levelLabel;
				}
			}

			// A level with a prize shows the reward icon until its prize bit is marked completed,
			// then shows the received icon instead.
			int rewardBit = GetLevelRewardBit(inLevelIndex);
			if (rewardBit >= 0)
			{
				bool rewardReceived = MiniGameUserData.GemBreaker.GetPrizeLevelCompleted(rewardBit);
				levelRewardIcon.SetActive(!rewardReceived);
				levelRewardReceivedIcon.SetActive(rewardReceived);
			}
			else
			{
				if (levelRewardIcon)
				{
					levelRewardIcon.SetActive(false);
				}

				if (levelRewardReceivedIcon)
				{
					levelRewardReceivedIcon.SetActive(false);
				}
			}

			_levelSelectAction = inLevelSelectAction;
		}

		/// <summary>
		/// Setup must have stored the callback before this is clicked.
		/// </summary>
		public void BtnClicked_LevelSelected()
		{
			_levelSelectAction(_levelIndex);
		}

		/// <summary>
		/// prizeLevels holds 1-based level numbers, and the matching array index is the prize bit.
		/// With prizeLevels {5, 10}, level index 9 gives bit 1, and a level with no prize gives -1.
		/// </summary>
		int GetLevelRewardBit(int inLevel)
		{
			for (int i = 0; i < MiniGameBase<GemBreakerGame, GemBreakerData>.data.prizeLevels.Length; ++i)
			{
				if (inLevel + 1 == MiniGameBase<GemBreakerGame, GemBreakerData>.data.prizeLevels[i])
				{
					return i;
				}
			}

			return -1;
		}
	}
}
