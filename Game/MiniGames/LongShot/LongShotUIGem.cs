/*
 * When started, hides every gem in the list and then shows one gem chosen by
 * SharedUtils.Randomize.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
    public class LongShotUIGem : MiniGameObject
    {
        public GameObject[] gems;

        public override void MStart()
        {
            base.MStart();

            for (int i = 0; i < gems.Length; i++)
            {
                SharedUtils.SetActiveUI(gems[i], false);
            }
            
            int g = SharedUtils.Randomize(0, gems.Length - 1);
            SharedUtils.SetActiveUI(gems[g], true);
        }
}
}
