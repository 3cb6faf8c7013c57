using UnityEngine;
using System;

namespace MiniGames.TouchPool
{
	[Serializable]
	public class TouchPoolData : MiniGameData
	{
		// parameters for spawning gems after successfully logging a creature
		public int minGemsPerCreature = 5;
		public int maxGemsPerCreature = 15;
		
		[Header("Golden Ray")]
		public float goldenRaySpawnChance = 0.05f;
		public int goldenRayGemCount = 30;
		public float goldenRaySpawnTimeout = 30.0f; // amount of time before the golden ray creature is spawned again
		
		[Header("Distortion")]
		public bool distortionEnabled = true;
		public float distortionBumpQuality = 360.0f;
	}
}
