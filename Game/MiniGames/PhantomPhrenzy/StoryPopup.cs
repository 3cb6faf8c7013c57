/*
 * Shows one story chapter, or the failure screen, together with score and gem counts.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MiniGames.PhantomPhrenzy
{
    public class StoryPopup : MonoBehaviour
    {
        public GameObject[] chapters;
        public GameObject failureChapter;
        public GameObject scoreContainer;
        public UILabel scoreText;
        public UILabel gemsText;

        public void ShowChapater(int inChapter, int inScore, int inGems)
        {
            failureChapter.SetActive(false);
            for (int i = 0; i < chapters.Length; ++i)
            {
                // Only the chapter at inChapter stays active, so an index outside the array, such
                // as -1, hides them all.
                chapters[i].SetActive(i == inChapter);
            }

            scoreContainer.SetActive(inChapter != 0); // 0 is the intro acending chapter, so hide it!

            SetScoreGems(inScore, inGems);
        }

        public void ShowFailure(int inScore, int inGems)
        {
            // Because -1 is not 0, the score container stays visible on the failure screen.
            ShowChapater(-1, inScore, inGems);
            failureChapter.SetActive(true); // Call after ShowChapter since it deactivates all chapters!
        }

        private void SetScoreGems(int inScore, int inGems)
        {
            // Either label may be unassigned, and a missing one is skipped.
            if(scoreText)
                scoreText.text = inScore.ToString();

            if(gemsText)
                gemsText.text = inGems.ToString();
        }
    }
}
