/*
 * One level-select button. Setup labels it with the 1-based level number, shows the level image,
 * unlocks it if asked, and shows the claimed or unclaimed reward icon for prize levels. A click
 * calls the stored callback with the level index, but only once the button is unlocked.
 */
using System;
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutUILevelSelectButton : MonoBehaviour
    {
        public GameObject obj_level_LockedImage;
        public UIButton unlockedLevelButton;
        public UITexture unlockedLevelImage;
        public UILabel unlockedLevelLabel;
        public UILabel lockedLevelLabel;
        public GameObject levelRewardIcon;
        public GameObject levelRewardReceivedIcon;
        private Action<int> _levelSelectAction;
        private int _levelIndex;
        private BreakoutUIManager _uiManager;
        private bool _unlocked;

        public void Setup(int inLevelIndex, bool inUnlocked, Action<int> inLevelSelectAction)
        {
            _uiManager = MiniGameBase<BreakoutGameManager, BreakoutGameData>.instance.uiManager;
            _levelIndex = inLevelIndex;
            _levelSelectAction = inLevelSelectAction;
            // Labels show index + 1, so index 0 reads "1".
            unlockedLevelLabel.text = lockedLevelLabel.text = (inLevelIndex + 1).ToString();
            unlockedLevelImage.mainTexture = _uiManager.levelImages[_levelIndex];

            if (inUnlocked) unlock();

            // Example: with prizeLevels {5, 10}, level index 9 is level 10, which matches entry 1,
            // so the claimed flag is read for prize 1.
            var idxReward = GetLevelRewardBit(inLevelIndex);
            if (idxReward >= 0)
            {
                var rewardClaimed = MiniGameUserData.Breakout.GetPrizeLevelCompleted(idxReward);
                levelRewardIcon.SetActive(!rewardClaimed);
                levelRewardReceivedIcon.SetActive(rewardClaimed);
            }
            else
            {
                // For a non-prize level, both icons are hidden where they are assigned.
                if (levelRewardIcon)
                    levelRewardIcon.SetActive(false);

                if (levelRewardReceivedIcon)
                    levelRewardReceivedIcon.SetActive(false);
            }
        }

        /// <summary>
        /// Only the first call swaps the locked visuals for the unlocked ones. Later calls change
        /// nothing, and no code path locks the button again.
        /// </summary>
        public void unlock()
        {
            if (!_unlocked)
            {
                obj_level_LockedImage.SetActive(false);
                lockedLevelLabel.gameObject.SetActive(false);
                unlockedLevelLabel.gameObject.SetActive(true);
                unlockedLevelImage.gameObject.SetActive(true);
            }
            _unlocked = true;
        }

        public void BtnClicked_LevelSelected()
        {
            if (_unlocked)
                _levelSelectAction.Invoke(_levelIndex);
        }

        /// <summary>
        /// Returns the position of the 1-based level number in prizeLevels, the first match if it
        /// appears twice, or -1 when the level has no prize.
        /// </summary>
        private int GetLevelRewardBit(int inLevel)
        {
            for (int i=0; i<MiniGameBase<BreakoutGameManager, BreakoutGameData>.data.prizeLevels.Length; i++)
            {
                if (inLevel + 1 == MiniGameBase<BreakoutGameManager, BreakoutGameData>.data.prizeLevels[i])
                    return i;
            }

            return -1;
        }
    }
}
