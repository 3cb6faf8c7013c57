/*
 * Serializable records for one timed obstacle spawn, and patterns that group those records into
 * lists for the pattern asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Pushy
{
    public class PushyData : MonoBehaviour 
    {
        [System.Serializable]
        public class Obstacle
        {
            public int obstacleType;
            public int prizeAmmount;
            public int spawnPositionIndex;
            public float spawnPositionX;
            public float spawnPositionZ;
            public float spawnTime;
            public float speed;
        }

        [System.Serializable]
        public class GamePattern
        {
            /// <summary>
            /// Starts as an empty list, not null.
            /// </summary>
            public List<Obstacle> obstacles = new List<Obstacle>();
        }
    }
}
