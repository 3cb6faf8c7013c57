/*
 * Settings for one level step: the scroll speed, a distance threshold, the bonus gems paid by
 * SetNextDistanceGoal, and the tiles to spawn.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.FingerDodge
{
	[System.Serializable]
	public class ObjectSet
	{
		public float levelScrollSpeed;
		
		public float distanceThreshold;
		
		public int bonusGems;
		
		public List<GameObject> spawnTiles;
	}
}
