/*
 * Shows the end-of-level results panel. ShowScreen fills in the run time and lights stars by
 * comparing the time in seconds with the level's two-star and three-star limits. It sets the gem
 * counter, shows the record icon and the next-level container as needed, and activates the panel
 * last.
 */
using System;
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class PhantomBlastResultsScreen : MonoBehaviour
    {
        public UILabel timeText;
        public UI_Tick gemsTick;
        public GameObject newRecordIcon;
        public GameObject[] stars;
        public GameObject nextLevelContainer;
        
        private PhantomBlastGameManager _game;
        
        void Start()
        {
            _game = PhantomBlastGameManager.instance;
        }

        public void ShowScreen(int inTime, int inLastBestTime, int inGemsCollected, int inLevel, bool showNextLevel)
        {
            // The instance is fetched again here because the panel is only activated at the end of
            // this method, so Start may not have run yet when this is called.
            _game = PhantomBlastGameManager.instance;
            if (timeText)
            {
                timeText.text = PhantomBlastUIManager.FormatTime(inTime);
            }

            float inTimeInSeconds = (float)TimeSpan.FromMilliseconds(inTime).TotalSeconds;
            float twoStarTime = _game.levelManager.GetLevelTwoStarTime(inLevel);
            float threeStarTime = _game.levelManager.GetLevelThreeStarTime(inLevel);
            // Every finished run earns at least one star. The three-star check comes last so it
            // overrides the two-star one. Example: 42000 ms is 42 s; with limits of 45 and 30 it
            // earns 2 stars.
            int starCount = 1;
            if (inTimeInSeconds <= twoStarTime) starCount = 2;
            if (inTimeInSeconds <= threeStarTime) starCount = 3;
            
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].SetActive(i < starCount);
            }

            if (gemsTick)
            {
                gemsTick.m_max = inGemsCollected;
                gemsTick.Reset();
            }

            if (newRecordIcon)
            {
                // The comparison is strict, so equalling the previous best does not count as a
                // record.
                newRecordIcon.SetActive(inTime < inLastBestTime);
            }

            if (nextLevelContainer)
            {
                nextLevelContainer.SetActive(showNextLevel);
            }

            gameObject.SetActive(true);
        }
    }
}
