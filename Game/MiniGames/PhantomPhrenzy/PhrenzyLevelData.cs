/*
 * Serializable level layout for the mini-game. PhrenzyLevelData holds an ordered list of levels,
 * each with a wave set per difficulty, a container, a camera node and a boss. The game finds
 * levels by list position, so order decides play order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
    /// <summary>
    /// One scheduled spawn: enemy type, time, speed, spawn point and a gestures string.
    /// </summary>
    [System.Serializable]
    public class SingleSpawn
    {
        [Tooltip("ToolTip!")]
        public EnemyType phantom;
        public float time;
        public float speed;
        public Transform spawnPoint;
        public string gestures;
    }

    [System.Serializable] 
    public class Wave
    {
        public bool waveFoldOut;
        public List<SingleSpawn> spawns = new List<SingleSpawn>();
    }
    
    [System.Serializable]
    public class WaveSet
    {
        public bool spawnPointsFoldOut;
        public float delayBetweenWaves = 1;
        public float phantomSpeedScale = 1;
        public List<Transform> spawnPoints = new List<Transform>();
        public List<Wave> waves = new List<Wave>();
    }
    
    [System.Serializable]
    public class Level
    {
        public bool showEasy = true;
        public bool showMedium = true;
        public bool showHard = true;
        public bool showExpert = true;
        
        public WaveSet easy;
        public WaveSet medium;
        public WaveSet hard;
        public WaveSet expert;

        public GameObject levelContainer;
        /// <summary>
        /// The player is moved onto this node when the level starts; levelBoss supplies optional
        /// intro and outro cutscenes.
        /// </summary>
        public Transform cameraNode;
        public Enemy levelBoss;
    }

    public class PhrenzyLevelData : MonoBehaviour
    {
        public List<Level> levels = new List<Level>();

        public void AddLevel()
        {
            levels.Add(new Level());
        }
        
        /// <summary>
        /// Later levels shift down one index; an out-of-range index throws.
        /// </summary>
        public void RemoveLevel(int inIndex)
        {
            levels.RemoveAt(inIndex);
        }
    }
}
