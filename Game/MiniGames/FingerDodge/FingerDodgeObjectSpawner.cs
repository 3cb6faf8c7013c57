/*
 * Builds a vertical column of obstacle pattern prefabs ahead of the player and recycles them as
 * the player climbs. It also places goal, high-score and session-score marker lines. MStart
 * registers the spawner with the game manager and calls Reset, which clears old lines and patterns
 * and then calls SpawnStart to lay five patterns and the lines and to set the first level's scroll
 * speed. While the game runs, each MUpdate calls SetLevel to move to the next level once the
 * player's rounded-up height passes the distance threshold. When the lowest pattern falls more
 * than spawnBufferY below the player, one pattern is spawned above and the lowest is destroyed.
 * currentSpawnY is the running top of the column, shared by both spawn methods.
 */
namespace MiniGames.FingerDodge {
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniGames.LongShot;

public class FingerDodgeObjectSpawner : MiniGameObject
{
	private FingerDodgeGameManager gameManager;

	public GameObject lineGoal;
	public GameObject lineHighScore;
	public GameObject lineSessionScore;
	public float lineZOffset;
	public float lineXOffset;

	public float objectSpeedMultiplier = 1.0f;

	public bool useSpawnTestList;
	public List<ObjectSet> spawnTestList;

	public List<ObjectSet> spawnList;
	public Vector3 spawnOffset;
	public float spawnBufferY;
	public float spawnYGap;
	public float spawnStartY;
	/// <summary>
	/// Y position of the most recently placed pattern. Each spawn adds spawnOffset.y, the pattern's
	/// grid height and spawnYGap to it, and Reset sets it back to zero.
	/// </summary>
	private float currentSpawnY;
	private float currentPatternSizeY;

	private int currentLevel;
	/// <summary>
	/// Distance the player must exceed to reach the next level. Past the last level it grows by
	/// that level's threshold each time it is passed.
	/// </summary>
	private float nextDistanceThreshold;
	private List<Transform> lineObjects = new List<Transform>();

	/// <summary>
	/// Patterns in spawn order, lowest first, so index 0 is the one MUpdate checks and removes.
	/// </summary>
	private List<Transform> spawnedObjects = new List<Transform>();

    public int percentChanceOfGemSpawning = 50;

	//Scroll Speed Vars
	public float endLevelSpeedIncrement;
	private float newLevelScrollSpeed;
	private float currentLevelScrollSpeed;

	/// <summary>
	/// Position in the current level's test list; it wraps to zero at the end of the list.
	/// </summary>
	private int testIndex;


	public List<Transform> SpawnedObjects{
		get{return spawnedObjects;}
	}

	public int CurrentLevel{
		get{return currentLevel;}
	}
	public override void MStart()
	{
		base.MStart();
		gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
		gameManager.ObjectSpawner = this;
		Reset();
	}
		
	public void SpawnStart()
	{
		// Adds rather than assigns, so the start offset builds on the current value; Reset zeroes
		// it before calling this method.
		currentSpawnY += spawnStartY;

		//Spawns Goal Line
		gameManager.GoalLine = SpawnLineObject(nextDistanceThreshold, lineGoal);
		gameManager.GoalLine.SetText(nextDistanceThreshold.ToString() + "m");

		//Spawns HighScore Line
		if(gameManager.DistanceRecord > 0)
		{
			// With no record yet the line is still created, at height zero but hidden, so
			// HighScoreLine is never left unset.
			gameManager.HighScoreLine = SpawnLineObject(gameManager.DistanceRecord, lineHighScore);
		}
		else
		{
			gameManager.HighScoreLine = SpawnLineObject(0, lineHighScore);
			gameManager.HighScoreLine.gameObject.SetActive(false);
		}

		//Spawns SessionScore Line
		if(gameManager.SessionRecord > 0 && gameManager.SessionRecord < gameManager.DistanceRecord)
		{
			// Shown only for a positive session best that is below the all-time record; otherwise
			// the line is created hidden at zero.
			gameManager.SessionScoreLine = SpawnLineObject(gameManager.SessionRecord, lineSessionScore);
		}
		else
		{
			gameManager.SessionScoreLine = SpawnLineObject(0, lineSessionScore);
			gameManager.SessionScoreLine.gameObject.SetActive(false);
		}

		// Five patterns are laid out ahead of the player before play starts.
		for(int i = 0; i < 5; i++)
		{
			if(useSpawnTestList)
			{
				SpawnTestSet();
			}
			else
			{
				SpawnNextSet();
			}
		}

		// Both the target and the current scroll speed are set to the current level's speed, which
		// is level 0 after Reset.
		currentLevelScrollSpeed = spawnList[currentLevel].levelScrollSpeed;
		gameManager.LevelScroller.NewScrollSpeed = currentLevelScrollSpeed;
		gameManager.LevelScroller.ScrollSpeed = currentLevelScrollSpeed;
	}

	/// <summary>
	/// Needs gameManager, which MStart sets before calling this method, and a non-empty spawnList.
	/// Lines and patterns are destroyed before SpawnStart lays new ones.
	/// </summary>
	public void Reset()
	{
		testIndex = 0;
		currentLevel = 0;
		currentSpawnY = 0;
		nextDistanceThreshold = spawnList[0].distanceThreshold;
		gameManager.SetNextDistanceGoal(nextDistanceThreshold);
		ClearLineObjects();
		ClearSpawner();
		SpawnStart();
	}

	public void ClearSpawner()
	{
		foreach(Transform obj in spawnedObjects)
		{
			Destroy(obj.gameObject);
		}
		spawnedObjects.Clear();
	}

	public void ClearLineObjects()
	{
		foreach(Transform line in lineObjects)
		{
			Destroy(line.gameObject);
		}
		lineObjects.Clear();
	}

	private void RemoveObjectAtIndex(int index)
	{
		Destroy(spawnedObjects[index].gameObject);
		spawnedObjects.RemoveAt(index);
	}

	public void SetLevel(float inDistance)
	{
		// Example with thresholds [100, 250]: at distance 101 the level goes from 0 to 1 and the
		// threshold becomes 250. At 251, on the last level, the threshold becomes 250 + 250 = 500
		// and the speed rises by endLevelSpeedIncrement.
		if(inDistance > nextDistanceThreshold)
		{
			if(currentLevel < spawnList.Count - 1)
			{
				currentLevel += 1;
				nextDistanceThreshold = spawnList[currentLevel].distanceThreshold;
				currentLevelScrollSpeed = spawnList[currentLevel].levelScrollSpeed;
			}
			else
			{
				//if it's the last level increment the speed by end level incrementer.. 
				//make sure the end level pattern is difficult enough e.g. All sweepers
				currentLevel = spawnList.Count - 1;
				nextDistanceThreshold += spawnList[currentLevel].distanceThreshold;
				currentLevelScrollSpeed += endLevelSpeedIncrement;
			}
			
			gameManager.SetNextDistanceGoal(nextDistanceThreshold);

			// Only the target speed is set here; the current ScrollSpeed is left alone.
			gameManager.LevelScroller.NewScrollSpeed = currentLevelScrollSpeed;
		}

		// Once the player is more than 10 units above the goal line, the line is moved up to the
		// new threshold.
		if(inDistance > (gameManager.GoalLine.transform.position.y + 10))
		{
			MoveLineObject(nextDistanceThreshold, gameManager.GoalLine.transform);
		}

	}

	public FingerDodgeGoalLine SpawnLineObject(float inPosY, GameObject spawnObject)
	{
		
		Vector3 spawnPos = new Vector3(lineXOffset, inPosY, lineZOffset);
		// Lines are parented to the spawner and tracked in lineObjects so that ClearLineObjects
		// removes them. The prefab needs a FingerDodgeGoalLine component for the returned value to
		// be usable.
		GameObject go = (GameObject)Instantiate(spawnObject, spawnPos, spawnObject.transform.rotation);
		go.transform.parent = gameObject.transform;

		lineObjects.Add(go.transform);

		return go.GetComponent<FingerDodgeGoalLine>();
	}

	public void MoveLineObject(float inPosY, Transform inTrans)
	{
		
		inTrans.position = new Vector3(lineXOffset, inPosY, lineZOffset);
		// The label always shows nextDistanceThreshold and acts on gameManager.GoalLine, whatever
		// position and transform are passed in.
		gameManager.GoalLine.SetText(nextDistanceThreshold.ToString() + "m");
		gameManager.GoalLine.lineObjectFX.SetActive(true);
	}

	public void SpawnNextSet()
	{
		// If the chosen tile entry is null, the next non-null entry is used; only when every entry
		// is null does nothing spawn this call.
		int newRandIndex = UnityEngine.Random.Range(0, spawnList[currentLevel].spawnTiles.Count);
		var newBlock = spawnList[currentLevel].spawnTiles[newRandIndex];
		for(int i = 1; newBlock == null && i < spawnList[currentLevel].spawnTiles.Count; i++)
		{
			newBlock = spawnList[currentLevel].spawnTiles[(newRandIndex + i) % spawnList[currentLevel].spawnTiles.Count];
		}
		if(newBlock == null)
		{
			return;
		}
		currentPatternSizeY = newBlock.GetComponent<ObjectPatternSpawner>().gridSize.y;
		// Example: spawnOffset.y 2, grid height 10 and spawnYGap 3 move currentSpawnY up by 15
		// before the pattern is placed.
		float bufferY = spawnOffset.y + currentPatternSizeY + spawnYGap;


		GameObject go = null;
		Vector3 spawnPos = Vector3.zero;

		currentSpawnY += bufferY;
	
		spawnPos = new Vector3(spawnOffset.x, currentSpawnY, spawnOffset.z);
		go = Instantiate(newBlock, spawnPos, newBlock.transform.rotation) as GameObject;
	
		go.transform.parent = gameObject.transform;

		spawnedObjects.Add(go.transform);
	}

	
	/// <summary>
	/// Walks the current level's test list in order and forces the scroll speed to that entry's
	/// speed on each call.
	/// </summary>
	private void SpawnTestSet()
	{
		if(testIndex >= spawnTestList[currentLevel].spawnTiles.Count)
		{
			testIndex = 0;
		}
		float patternSizeY = spawnTestList[currentLevel].spawnTiles[testIndex].GetComponent<ObjectPatternSpawner>().gridSize.y;
		float bufferY = spawnOffset.y + patternSizeY + spawnYGap;
		GameObject go = null;
		Vector3 spawnPos = Vector3.zero;

		currentSpawnY += bufferY;
	
		spawnPos = new Vector3(spawnOffset.x, currentSpawnY, spawnOffset.z);
		// The first argument reads the entry before testIndex++ in the rotation argument
		// increments it, so both reads use the same entry.
		go = (GameObject)Instantiate(spawnTestList[currentLevel].spawnTiles[testIndex], spawnPos, spawnTestList[currentLevel].spawnTiles[testIndex++].transform.rotation);
		go.transform.parent = gameObject.transform;

		spawnedObjects.Add(go.transform);
		gameManager.LevelScroller.ScrollSpeed = spawnTestList[currentLevel].levelScrollSpeed;
		
	}

	public override void MUpdate()
	{
		base.MUpdate();

		if(gameManager.GameStart && spawnedObjects.Count > 0)
		{
			// Static value shared by every obstruction; it is written each frame.
			FingerDodgeObstructions.speedScaleMultiplier = objectSpeedMultiplier;
			// Rounded up, so a height of 12.1 becomes 13 before the level and recycle checks.
			float playerPos = Mathf.Ceil(gameManager.Player.transform.position.y);
			// In test mode the level never advances.
			if(!useSpawnTestList)
			{
				SetLevel(playerPos);
			}

			// Only the lowest pattern is checked, so at most one pattern is recycled per frame.
			if(spawnedObjects[0].position.y < (playerPos - spawnBufferY))
			{
				if(useSpawnTestList)
				{
					SpawnTestSet();
				}
				else
				{
					SpawnNextSet();
				}
				RemoveObjectAtIndex(0);
			}
		}
	
	}
}
}
