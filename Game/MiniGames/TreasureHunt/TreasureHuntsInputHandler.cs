/*
 * Empty MonoBehaviour; the game manager toggles its enabled flag around play.
 */
using UnityEngine;

namespace MiniGames.TreasureHunt
{
    public class TreasureHuntsInputHandler : MonoBehaviour
    {
        void Start()
        {
           
        }
    }
}
