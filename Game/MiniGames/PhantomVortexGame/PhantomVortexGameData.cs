/*
 * Serializable tuning values for the phantom game: gems per catch, starting and minimum spawn
 * delay, starting speed, the speed increment, and the prize level.
 */
using UnityEngine;

namespace MiniGames.PhantomVortexGame
{
    [System.Serializable]
    public class PhantomVortexGameData : MiniGameData
    {
        [Header("Point Values")]
        public int gemsPerLevel = 3;

        [Header("Game Tuning")]
        public float startingDelayTime = 2.5f;
        public float minimumDelayTime = 0.75f;
        public float startingPhantomSpeed = 2;
        public float speedIncrement = 0.2f;

        [Header("Prizes")]
        public int prizeLevel = 5;
    }
}
