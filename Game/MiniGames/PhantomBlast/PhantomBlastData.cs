/*
 * Serializable tuning values for the mini game: star time limits per level, gem payouts, input
 * filtering, player movement limits and gem pickup value.
 */
using System;
using UnityEngine;

namespace MiniGames.PhantomBlast {
    [Serializable]
    public class PhantomBlastLevelData {
        public float twoStarTime;
        public float threStarTime;
    }
    
    [Serializable]
    public class PhantomBlastData : MiniGameData {
        [Header("Camera")]
        public float followHeight;
        
        /// <summary>
        /// OnLevelFinished indexes gemStarMultipliers by stars - 1. Entry i - 1 of gemStarPayouts
        /// is paid once, when star i is first earned.
        /// </summary>
        public int[] gemStarPayouts;
        public int[] gemStarMultipliers;

        public PhantomBlastLevelData[] levels;
        
        [Header("Input")] 
        public bool useFilteredAcceleration = true;
        public float lowPassKernelFrameWidth = 10f;
        public float maxAccelerometerTilt = .35f;
        
        [Header("Player")] 
        public float maxSpeed = 50;
        public float moveForce = 30;
        public float maxTiltAngle = 10f;
        public float reverseDragMin = 0.15f;
        public float reversDragMax = 1.0f;

        [Header("Gems")] 
        public int gemPickupValue = 1;
    }
}
