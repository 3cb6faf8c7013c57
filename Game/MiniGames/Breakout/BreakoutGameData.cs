/*
 * Serializable tuning values for the Breakout mini game: prize levels, points for blocks, enemies
 * and powerups, a score-to-gems denominator, and physics step and solver-iteration overrides.
 */
using System;
using UnityEngine;

namespace MiniGames.Breakout
{
    [Serializable]
    public class BreakoutGameData : MiniGameData
    {
        [Header("Prizes")]
        public int[] prizeLevels;

        [Header("Point Values")]
        public int blockFirst = 200;
        public int blockAdditional = 5;
        public int blockCap = 300;

        public int enemyProtoPoints = 150;
        public int enemyBatPoints = 300;
        public int enemyStandardPoints = 500;

        public int powerupPoints = 500;

        public int scoreToGemsDenominator = 50;

        [Header("Physics Overrides")]
        public float fixedTimeStep = 0.01666667f;
        public int positionIterations = 16;
        public int velocityIterations = 16;
    }
}
