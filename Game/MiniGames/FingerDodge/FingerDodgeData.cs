/*
 * Serializable mini-game data that adds a player x range, defaulting to -4.5 to 4.5.
 */
using UnityEngine;

namespace MiniGames.FingerDodge
{
    [System.Serializable]
    public class FingerDodgeData : MiniGameData
    {
        public float minPlayerXPos = -4.5f;
        public float maxPlayerXPos = 4.5f;
    }
}
