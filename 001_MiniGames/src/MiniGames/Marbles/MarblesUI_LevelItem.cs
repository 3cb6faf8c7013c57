using UnityEngine;
using UnityEngine.UI;

namespace MiniGames.Marbles
{
    public class MarblesUI_LevelItem : MonoBehaviour
    {
        public int levelIndex;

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
