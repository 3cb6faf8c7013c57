/*
 * Holds the Carnival Darts tuning values: projectile speed, starting ammo, spawn time ranges for
 * letters and ammo, phantom attack odds and ammo penalty, point values for each target, the
 * points-to-ticket rate and the cost to play.
 */
using System;
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
    /// <summary>
    /// Being serializable lets values saved in a scene or asset replace these field defaults.
    /// </summary>
    [Serializable]
    public class CarnivalDartsGameData : MiniGameData
    {
        //level settings
        public float projectileSpeed = 5f;
        public int startingAmmo = 10;
        public float minLetterSpawnTime = 10f;
        public float maxLetterSpawnTime = 20f;
        public float minAmmoSpawnTime = 5f;
        public float maxAmmoSpawnTime = 10f;
        public float phantomAttackProbability = 1f;
        public int balloonAmmoAmount = 5;
        public int phantomAttackAmmoDeduction = 3;
        public int ammoBalloonCount = 5;
        public int balloonValue = 100;
        public int ammoBalloonValue = 200;
        
        public int regPhantomValue = 500;
        public int goldPhantomValue = 1000;
        public int letterPointValue = 1000;
        public int pointsPerTicket = 200;

        public int costToPlay = 5;
    }
}
