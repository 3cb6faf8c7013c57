/*
 * Serializable tuning values for the gem breaker mini game, grouped under inspector headers. The
 * board reads them through the game's static data, for example to time gem pops after a match.
 */
using UnityEngine;

namespace MiniGames.GemBreaker
{
	[System.Serializable]
	public class GemBreakerData:MiniGameData
	{
        [Header("Launcher Values")]
		public float launchSpeed;
		public float trajectoryAnimSpeed;
		public Vector3 shakeStrength;

        [Header("Prizes")]
		public int[] prizeLevels;

		public float trajectorySpacing = 0.5f;
		public float trajectoryF = 1f;
		public float trajectoryR = 1f;
		public float maxLaunchAngle = 75;
		public float launcherRotateSpeed = 600;
		public float keyboardLauncherRotateSpeed = 30;

		public int showTrajectoryLevels = 1;

        [Header("Gem Values")]
		public float collisionSlideAngle = 10;
		public float collisionRowAboveBias = 0.12f;
		/// <summary>
		/// Each matched gem pops after this delay plus gemPopDelay for every gem radius of distance
		/// from the hit gem, so a gem two radii away waits 0.15 + 2 * 0.02 = 0.19 seconds. Pops set
		/// off by a chained gem skip this base delay.
		/// </summary>
		public float gemPopBaseDelay = 0.15f;
		public float gemPopDelay = 0.02f;						// = 0.02f;

        [Header("Camera")]
		public float shakeTime = 0.66f;
		public int shakeVibrato = 10;							// = 10;
		public float shakeCautionStrength = 0.025f;				// = 0.025f;
		public int shakeCautionVibrato = 20;					// = 20;
		public float shakeDangerStrength = 0.03f;				// = 0.03f;
		public int shakeDangerVibrato = 40;						// = 40;

        [Header("Physics2D Overrides")]
		public float fixedTimeStep = 0.016666668f;				// 60 fps
		public int velocityIterations = 16;
		public int positionIterations = 16;

        [Header("Scoring")]
		public int baseGemScore = 100;
		public int additionalGemBonus = 25;
		public int phantomGemMultiplier = 1000;
		public int clearBoardScore = 500;
		public float pointsPerGem = 100;                        // = 100;
		public float multiplierIncrement = 0.5f;                // = 0.5f;
		public bool showScoreBursts = true;

        [Header("Board")]
		public int rowsToAddAfterClear = 3;						// = 3
		/// <summary>Radius a gem grows to once it sticks to the wall (the launched gem flies at 0.4).</summary>
		public float gemWallRadius = 0.4f;
	}
}
