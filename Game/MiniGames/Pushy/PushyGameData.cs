/*
 * Tuning values for one Pushy round, serialized so they can be set outside code. The manager uses
 * timeToPlay as the round length. It turns the seconds left when a player falls into a time-gem
 * reward between the two time-gem bounds.
 */
using UnityEngine;

namespace MiniGames.Pushy
{
    [System.Serializable]
    public class PushyGameData : MiniGameData
    {
        /// <summary>
        /// Round length in seconds; SetupGame also writes it to the timer label, e.g. "30".
        /// </summary>
        public float timeToPlay = 30f;
        /// <summary>
        /// EndGame pays minimumTimeGems when the seconds left equal timeToPlay and maximumTimeGems
        /// when none are left.
        /// </summary>
        public int minimumTimeGems = 25;
        public int maximumTimeGems = 100;
        public int minPrizeAmount = 5;
        public int maxPrizeAmount = 25;

        [Header("Used when programatically generating the obstacles")]
        [Tooltip("When the game starts, minimum time between spawning small obstacles")]
        public float startSpawnTimeSmallMin = .2f;
        [Tooltip("When the game starts, maximum time between spawning small obstacles")]
        public float startSpawnTimeSmallMax = .4f;
        [Tooltip("When the game starts, minimum time between spawning large obstacles")]
        public float startSpawnTimeLargeMin = 3f;
        [Tooltip("When the game starts, maximum time between spawning large obstacles")]
        public float startSpawnTimeLargeMax = 3f;

        [Tooltip("When time runs out, minimum time between spawning small obstacles")]
        public float endSpawnTimeSmallMin = .1f;
        [Tooltip("When time runs out, maximum time between spawning small obstacles")]
        public float endSpawnTimeSmallMax = .2f;
        [Tooltip("When time runs out, minimum time between spawning large obstacles")]
        public float endSpawnTimeLargeMin = .5f;
        [Tooltip("When time runs out, maximum time between spawning large obstacles")]
        public float endSpawnTimeLargeMax = .5f;
        
        public float delayBeforeFirstLarge = 15f;
        public float delayBeforeFirstPrize = 20f;
        public float minTimeBetweenPrizes = 5f;
        public float maxTimeBetweenPrizes = 10f;
    }
}
