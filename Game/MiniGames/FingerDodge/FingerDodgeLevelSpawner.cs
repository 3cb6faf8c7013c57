/*
 * Lays ground sets in a column ahead of the level scroller. Each set goes groundTileHeight above
 * the last and gets terrain pieces scattered on it, and the oldest set is destroyed once five
 * exist. The spawner registers with the game manager in MStart, and ResetSpawner clears everything
 * and starts again from startPosY.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.FingerDodge
{
	public class FingerDodgeLevelSpawner : MiniGameObject
	{
		private FingerDodgeGameManager gameManager;

		public float startPosY;
		
		private float groundTileSize;

		public float zOffset;
		private int spawnCountTotal;
		private float currentSpawnPosY;
		
		public List<GameObject> terrainTypes;
		
		public List<GameObject> terrainElements;

		public float groundTileHeight;

		private List<GameObject> spawnedGroundSets = new List<GameObject>();
		
		public override void MStart ()
		{
			base.MStart ();
			
			gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
			gameManager.TerrainSpawner = this;
			SpawnerInit();
		}
		
		void SpawnerInit()
		{
			currentSpawnPosY = 0f;
			spawnCountTotal = 0;
			SpawnGroundSet();
		}
		
		void ClearSpawner()
		{
			foreach (GameObject spawnedObj in spawnedGroundSets)
			{
				Destroy(spawnedObj);
			}
			spawnedGroundSets.Clear();
		}
		
		public void ResetSpawner()
		{
			ClearSpawner();
			SpawnerInit();
		}
		
		void SpawnGroundSet()
		{
			// The position comes from the count: with a height of 10 and startPosY of -5, the
			// fourth set (count 3) sits at 25.
			currentSpawnPosY = groundTileHeight * spawnCountTotal + startPosY;

			GameObject groundSet = (GameObject)Instantiate(terrainTypes[0], new Vector3(0f, currentSpawnPosY, zOffset), Quaternion.identity);
			
			if (terrainElements != null && terrainElements.Count > 0 && terrainElements[0] != null)
			{
				int rand = Random.Range(0, 2);
                // Integer Random.Range excludes its max, so x runs from -5 to 4 and the index can
                // reach every element.
                int xPosition = Random.Range(-5, 5);
                int terrainElementIndex = Random.Range(0, terrainElements.Count);
				if (rand == 2)
				{
					GameObject terrainObj = (GameObject)Instantiate(terrainElements[terrainElementIndex], new Vector3(xPosition, currentSpawnPosY + 0.1f, zOffset), Quaternion.identity);
					terrainObj.transform.parent = groundSet.transform;
				}
				else
				{
					// Places two pieces a quarter tile in front of and behind zOffset, each with
					// its own random x and element.
					float offset = groundTileHeight / 4f;
					GameObject terrainObj = (GameObject)Instantiate(terrainElements[terrainElementIndex], new Vector3(xPosition, currentSpawnPosY + 0.1f, zOffset + offset), Quaternion.identity);
					terrainObj.transform.parent = groundSet.transform;
					
					terrainElementIndex = Random.Range(0, terrainElements.Count);
					xPosition = Random.Range(-5, 5);
					GameObject secondTerrainObj = (GameObject)Instantiate(terrainElements[terrainElementIndex], new Vector3(xPosition, currentSpawnPosY + 0.1f, zOffset - offset), Quaternion.identity);
					secondTerrainObj.transform.parent = groundSet.transform;
				}
			}
			
			// The set is rotated after its children are attached, so the pieces turn with it.
			groundSet.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
			groundSet.transform.parent = transform;
			spawnedGroundSets.Add(groundSet);
			
			// At most four sets remain after each spawn.
			if (spawnedGroundSets.Count == 5)
			{
				Destroy(spawnedGroundSets[0]);
				spawnedGroundSets.RemoveAt(0);
			}
			spawnCountTotal += 1;
		}

		public override void MUpdate ()
		{
			base.MUpdate ();

			// The next set spawns once the scroller's y reaches one tile below the newest set:
			// with the newest at 25 and a height of 10, that is at 15. At most one set spawns per
			// frame, and LevelScroller must already be registered.
			if (gameManager.LevelScroller.transform.position.y >= currentSpawnPosY - groundTileHeight)
			{
				SpawnGroundSet();
			}
		}
	}
}
