/*
 * Holds a level generator prefab reference on a tile template object.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class TileTemplate : MonoBehaviour
    {
        public GameObject levelGeneratorPrefab;

        /*================================================*/
        public void UpdateLevelGenerator()
        {
        }
    }
}
