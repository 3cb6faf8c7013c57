/*
 * Sets up one level-select button from a zero-based level index. SetButtonLevel works out the page
 * and the number on that page. It reads best times from the game manager to decide whether the
 * level is unlocked. It then enables or disables the NGUI button, recolours its labels, lights the
 * earned stars and shows the best time. The locked colours are not set in the inspector. They are
 * copied once from pageText's current styling, so they match however that label looks on the first
 * call.
 */
using UnityEngine;
using MiniGames.UI;

namespace MiniGames.PhantomBlast
{
    public class PhantomBlastUI_LevelButton : MonoBehaviour, IPagedLevelSelectButtonHelper
    {
        public UILabel pageText;
        public UILabel buttonIndexText;
        public UILabel separatorText;
        public GameObject lockedIcon;
        public GameObject bestTimeContainer;
        public UILabel bestTimeSecondsText;
        public UILabel bestTimeMilliText;
        public GameObject[] stars;

        public Color unlockedGradientTop;
        public Color unlockedGradientBottom;
        public Color unlockedOutline;
        
        private Color lockedGradientTop;
        private Color lockedGradientBottom;
        private Color lockedOutline;
        private bool _lockedColorsSet = false;
        private UIButton _button;
        
        public void SetButtonLevel(int inLevel, int inLevelsPerPage)
        {
            // Example: level 13 with 10 levels per page gives page 2, button 4.
            int page = (inLevel / inLevelsPerPage) + 1;
            int levelIndex = (inLevel % inLevelsPerPage) + 1;
            
            if (pageText) pageText.text = page.ToString();
            if (buttonIndexText) buttonIndexText.text = levelIndex.ToString();

            PhantomBlastGameManager phantomBlastManager = PhantomBlastGameManager.instance;
            if (phantomBlastManager)
            {
                int bestTime = phantomBlastManager.GetBestTime(inLevel);
                int previousLevelTime = 0;
                bool unlocked = false;
                // Level 0 is always open. Any other level opens once it or the previous level has
                // a best time above 0, and 0 is treated as having no time.
                if (inLevel == 0)
                {
                    unlocked = true;
                }
                else
                {
                    previousLevelTime = phantomBlastManager.GetBestTime(inLevel - 1);
                    if (previousLevelTime > 0 || bestTime > 0) unlocked = true;
                }
            
                lockedIcon.SetActive(!unlocked);

                _button = GetComponent<UIButton>();
                if (_button)
                {
                    // This must run before any SetLabelColor call, so that the locked colours are
                    // copied from pageText before it is recoloured.
                    SetLockedColors();
                    
                    _button.isEnabled = unlocked;
                    SetLabelColor(pageText, unlocked);
                    SetLabelColor(buttonIndexText, unlocked);
                    SetLabelColor(separatorText, unlocked);
                }

                // The earned count decides how many of the star objects, in order, are shown.
                int earnedStarCount = phantomBlastManager.GetEarnedStarCount(inLevel);
                for (int i = 0; i < stars.Length; i++)
                {
                    stars[i].SetActive(i < earnedStarCount);
                }

                bool hadTime = bestTime > 0;
                // Levels with no time hide the container, but the text is still written.
                bestTimeContainer.SetActive(hadTime);
                SetBestTimeText(bestTime);
            }
        }
        
        void SetLockedColors()
        {
            // do this so that we only look at locked colors the first time we set it
            // then after that we should have all colors set
            if (_lockedColorsSet == false)
            {
                lockedGradientTop = pageText.gradientTop;
                lockedGradientBottom = pageText.gradientBottom;
                lockedOutline = pageText.effectColor;
                _lockedColorsSet = true;
            }
        }

        /// <summary>
        /// Uses the inspector colours when unlocked and the copied locked colours otherwise; a null
        /// label is skipped.
        /// </summary>
        void SetLabelColor(UILabel inLabel, bool unlocked)
        {
            Color gradTop = unlocked ? unlockedGradientTop : lockedGradientTop;
            Color gradBot = unlocked ? unlockedGradientBottom : lockedGradientBottom;
            Color outline = unlocked ? unlockedOutline : lockedOutline;

            if (inLabel)
            {
                inLabel.gradientTop = gradTop;
                inLabel.gradientBottom = gradBot;
                inLabel.effectColor = outline;
            }
        }

        void SetBestTimeText(int inTime)
        {
            if (bestTimeSecondsText)
            {
                // Only the seconds label is written; it gets the whole formatted time.
                bestTimeSecondsText.text = PhantomBlastUIManager.FormatTime(inTime);
            }
        }
    }
}
