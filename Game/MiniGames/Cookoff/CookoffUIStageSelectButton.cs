/*
 * Configures one stage-select button from its unlock state, zero-based stage index, paw rank and
 * reward flag. The button also stores the index for the stage-select click handler.
 */
using UnityEngine;
namespace MiniGames.Cookoff
{
    public class CookoffUIStageSelectButton : ManagedBehaviour
    {
        public GameObject lockedGroup;
        public GameObject unlockedGroup;
        public GameObject paw1;
        public GameObject paw2;
        public GameObject paw3;
        public UILabel stageNumLabelUnlocked;
        public UILabel stageNumlabelLocked;
        public GameObject unopenedPresent;
        public GameObject openedPresent;
        public int stageNum;

        public void Setup(bool inIsUnlocked, int inStageNum, int inStageRank, bool inHasReward)
        {
            stageNum = inStageNum;
            lockedGroup.SetActive(!inIsUnlocked);
            unlockedGroup.SetActive(inIsUnlocked);
            // Labels show the stage as one-based: index 0 reads "1".
            stageNumLabelUnlocked.text = (inStageNum + 1).ToString();
            stageNumlabelLocked.text = (inStageNum + 1).ToString();
            // One paw per rank point; rank 2 shows paw1 and paw2.
            paw1.SetActive(inStageRank > 0);
            paw2.SetActive(inStageRank > 1);
            paw3.SetActive(inStageRank > 2);
            // A stage with a reward shows an opened present at rank 3 and an unopened one below
            // it; stages without a reward show neither.
            openedPresent.SetActive(inHasReward && inStageRank > 2);
            unopenedPresent.SetActive(inHasReward && inStageRank < 3);
        }
    }
}
