using UnityEngine;
using UnityEngine.UI;

namespace MiniGames.Marbles
{
    public class MarblesUI_LevelItem : MonoBehaviour
    {
        public int levelIndex;
        public UITexture levelImage;
        public UILabel levelLabel;
        /// <summary>The level select window this item was built into.</summary>
        public GameObject window;

        /// <summary>
        /// Passes levelIndex to the game manager unchanged; each level button needs its own index
        /// set.
        /// </summary>
        public void LevelSelected()
        {
            MarblesGameManager.instance.OnLevelSelected(levelIndex);
        }
    }
}
