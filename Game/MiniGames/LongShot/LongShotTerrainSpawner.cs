/*
 * Lays the LongShot ground out endlessly along x. Ground sets are placed end to end, each one
 * theme-set width after the last. A set's theme and the bonus range are chosen by comparing the
 * running spawn count with thresholds copied from the game manager. MStart caches the thresholds
 * and widths and calls SpawnerInit, which places the first set. After that, MUpdate spawns the
 * next set once the player passes the newest set's x, pushes the stored points into the edge
 * collider, and switches the bonus stage and sky while the player is inside the bonus range. At
 * most three sets stay alive, because the oldest is destroyed when a fourth appears.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.LongShot
{
	public class LongShotTerrainSpawner : MiniGameObject
	{
		private LongShotGameManager gameManager;
		
		public LongShotThemeSet[] 	themeSets;
		public EdgeCollider2D		edgeCollider2D;
		public Transform 			baseGroundTile;
		public Transform 			startThemeSet;

		//Amount of ground blocks per groundSet		
		public int 	groundTileCount;
		private float groundTileSize;
		
		private float 	startPosX;
		
		//Spacing between tiles
		private float groundTileWidth;
		//Full width of a thematic set
		private float themeSetWidth;
		
		//SpawnState thresholds
		private int _lvlOneThreshold;
		private int _lvlTwoThreshold;
		private int _lvlThreeThreshold;

		private int _bStageOneThreshold;
		private int _bStageTwoThreshold;
		private int _bStageThreeThreshold;

		private int _allLevelsThreshold;
		private int _allBonusThreshold;

		private int _oneTwoLevelThreshold;
		private int _oneTwoBonusThreshold;
		
		//Bonus round range

		/// <summary>
		/// The current bonus start position x.
		/// </summary>
		public float bonusStartPosX;
		/// <summary>
		/// The current bonus end position x.
		/// </summary>
		public float bonusEndPosX;

		//X Position that terrain will be spawned
		public int spawnCountTotal;
		public float currentSpawnPosX;
		private int nextSet;
		private int currentTheme;
		private bool skySwapped;

		//Play field terrain collision points
		public List<Vector2> spawnedGroundSetLoc;
		//Store instantiated terrain to delete when transitioning bgParallaxes
		public List<GameObject> spawnedGroundSets;

		public override void MStart ()
		{
			base.MStart ();

			gameManager = LongShotGameManager.instance;
			gameManager.terrainSpawner = this;
			edgeCollider2D = gameObject.GetComponent<EdgeCollider2D>().GetComponent<Collider2D>() as EdgeCollider2D;

			groundTileCount = gameManager.terrainGroundTileCount;

			_lvlOneThreshold = gameManager.levelOneThreshold;
			_lvlTwoThreshold = gameManager.levelTwoThreshold;
			_lvlThreeThreshold = gameManager.levelThreeThreshold;

			_bStageOneThreshold = gameManager.bonusOneThreshold;
			_bStageTwoThreshold = gameManager.bonusTwoThreshold;
			_bStageThreeThreshold = gameManager.bonusThreeThreshold;

			// These cumulative sums mark where stages switch. Levels and bonus stages alternate.
			// With level thresholds 3,3,3 and bonus thresholds 2,2,2, the counts run as follows:
			// 0–2 level one, 3–4 bonus, 5–7 level two, 8–9 bonus, 10–12 level three, 13–14 bonus,
			// and 15 onward level three again.
			_allLevelsThreshold = _lvlOneThreshold + _lvlTwoThreshold + _lvlThreeThreshold;
			_allBonusThreshold = _bStageOneThreshold + _bStageTwoThreshold + _bStageThreeThreshold;

			_oneTwoLevelThreshold = _lvlOneThreshold + _lvlTwoThreshold;
			_oneTwoBonusThreshold = _bStageOneThreshold + _bStageTwoThreshold;

			groundTileWidth = baseGroundTile.localScale.x;
			themeSetWidth = groundTileCount * groundTileWidth;
			// The first set starts two tile widths past the start theme set.
			startPosX = groundTileWidth * 2 + startThemeSet.position.x;

			SpawnerInit();
		}

		private void SpawnerInit()
		{
			bonusStartPosX = 0;
			bonusEndPosX = 0;
			currentSpawnPosX = 0;
			spawnCountTotal = 0;

			// boosterFirst chooses which of the two ground set variants comes first.
			// SpawnGroundSet then alternates between 0 and 1.
			if (gameManager.boosterFirst)
			{
				nextSet = 1;
			}
			else
			{
				nextSet = 0;
			}
			
			currentTheme = 0;
			
			//Initial spawned collider spot
			spawnedGroundSetLoc.Add(new Vector2(startPosX, gameManager.edgeColliderYPos));

			SpawnGroundSet();
		}

		/// <summary>
		/// Destroys every live set and empties both lists. ResetSpawner then rebuilds from a spawn
		/// count of zero.
		/// </summary>
		public void ClearSpawner()
		{
			foreach (var obj in spawnedGroundSets)
			{
				Destroy(obj);
			}
			spawnedGroundSets.Clear();
			spawnedGroundSetLoc.Clear();
		}
		
		public void ResetSpawner()
		{
			ClearSpawner();
			SpawnerInit();
		}

		/// <summary>
		/// Computes x = themeSetWidth * spawnCountTotal + startPosX before calling SetTheme,
		/// because SetTheme reads that x to start a bonus range. For example, width 10, startPosX 4
		/// and count 2 give x = 24. The count is incremented last, so the next call lands one width
		/// further on.
		/// </summary>
		public void SpawnGroundSet()
		{
			//Generate next spawn position
			currentSpawnPosX = ((themeSetWidth) * (spawnCountTotal)) + startPosX;
			
			//Check theme + round type based on Spawn Count
			currentTheme = SetTheme(spawnCountTotal);

			// The theme selects the row of themeSets and nextSet selects the variant within it.
			GameObject clone =
				Instantiate(themeSets[currentTheme].groundSets[nextSet], new Vector3(currentSpawnPosX, 0, 0), Quaternion.identity);
			clone.GetComponent<LongShotGroundSet>().numTiles = groundTileCount;

			// SetTheme returns theme 3 only inside a bonus range.
			if (currentTheme == 3)
			{
				(clone.GetComponent<LongShotGroundSet>()).isBonusSet = true;
			}

			clone.transform.parent = transform;

			//Store instantiated terrain to delete when transitioning bgParallaxes
			spawnedGroundSets.Add(clone);

			//Toggle the groundSet
			if (nextSet == 0)
			{
				nextSet = 1;
			}
			else
			{
				nextSet = 0;
			}
			
			//Remove the oldest ground set once four are spawned
			if (spawnedGroundSets.Count == 4)
			{
				// Points and sets are dropped together. The point list started with one extra
				// entry, so it stays one longer than the set list.
				Destroy(spawnedGroundSets[0]);
				spawnedGroundSets.RemoveAt(0);
				spawnedGroundSetLoc.RemoveAt(0);
			}

			//Spawn new terrain collision points
			spawnedGroundSetLoc.Add(new Vector2(currentSpawnPosX,-.25f));

			//Increment spawnCount
			spawnCountTotal++;
		}

		/// <summary>
		/// Besides returning the theme index, this sets bonusStartPosX and bonusEndPosX when the
		/// count equals the first spawn of a bonus stage. With the thresholds 3,3,3 and 2,2,2,
		/// count 3 starts a range of width * 2 at the current spawn x.
		/// </summary>
		private int SetTheme(int inCount)
		{
			if (CheckBonusRound())
			{
				if (spawnCountTotal == (_allLevelsThreshold + _oneTwoBonusThreshold))
				{
					bonusStartPosX = currentSpawnPosX;
					bonusEndPosX = bonusStartPosX + (themeSetWidth * _bStageThreeThreshold);
				}
				else if (spawnCountTotal == (_oneTwoLevelThreshold + _bStageOneThreshold))
				{
					bonusStartPosX = currentSpawnPosX;
					bonusEndPosX = bonusStartPosX + (themeSetWidth * _bStageTwoThreshold);
				}
				else if (spawnCountTotal == (_lvlOneThreshold))
				{
					bonusStartPosX = currentSpawnPosX;
					bonusEndPosX = bonusStartPosX + (themeSetWidth * _bStageOneThreshold);
				}


				return 3;
			}

			// Outside bonus ranges, counts from the second bonus start onward give theme 2, and
			// counts from the first bonus end onward give theme 1.
			if (inCount >= _oneTwoLevelThreshold + _bStageOneThreshold)
			{
				return 2;
			}
			
			if (inCount >= _lvlOneThreshold + _bStageOneThreshold)
			{
				return 1;
			}
			
			return 0;
		}

		/// <summary>
		/// Determines if the current terrain spawn will be for a bonus map.
		/// </summary>
		/// <returns><c>true</c>, if bonus round is needed, <c>false</c> otherwise.</returns>
		private bool CheckBonusRound()
		{
			// Reads the spawnCountTotal field rather than a parameter. Each range is half-open:
			// its start is included and its end is excluded.
			bool test = false;

			if (spawnCountTotal >= (_allLevelsThreshold + _oneTwoBonusThreshold) && 
				spawnCountTotal < (_allLevelsThreshold + _allBonusThreshold))
			{
				test = true;
			}
			else if (spawnCountTotal >= (_oneTwoLevelThreshold + _bStageOneThreshold) &&
				spawnCountTotal < (_oneTwoLevelThreshold + _oneTwoBonusThreshold))
			{
				test = true;
			}
			else if (spawnCountTotal >= (_lvlOneThreshold) && 
				spawnCountTotal < (_lvlOneThreshold + _bStageOneThreshold))
			{
				test = true;
			}

			return test;
		}

		private void UpdateCollision()
		{
			edgeCollider2D.points = spawnedGroundSetLoc.ToArray();
		}

		public override void MUpdate ()
		{
			base.MUpdate ();

			// At most one set spawns per frame. currentSpawnPosX is the start of the newest set,
			// so a new set appears as the player reaches it.
			if (gameManager.playerTrans.position.x >= currentSpawnPosX)
			{
				SpawnGroundSet();
				UpdateCollision();
			}

			if (gameManager.playerTrans.position.x >= bonusStartPosX && gameManager.playerTrans.position.x <= bonusEndPosX)
			{
				if (!gameManager.isBonusStage)
				{
					gameManager.SetBonusStage(true);
					
				}
				gameManager.bgParallax.SwitchSky(true);
			}
			else
			{
				// Outside the range, the bonus stage and sky are switched off on every frame.
				gameManager.SetBonusStage(false);
				gameManager.bgParallax.SwitchSky(false);
			}
		}
	}
}
