/*
 * Builds one stretch of terrain at start and moves its background while the player is over it.
 * MStart lays numTiles ground tiles side by side and adds an optional transition tile, gem
 * patterns on bonus sets and a background. It then scatters the named spawn objects along the
 * stretch and records its x range. LateUpdate uses that range to set currentGroundType on the
 * manager and to parallax the background against the player's speed.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
	[System.Serializable]
	public class LongShotThemeSet
	{
		public GameObject[] groundSets;
	}

	public class LongShotGroundSet : MiniGameObject 
	{
		/// <summary>
		/// Shared by every ground set: spawnNum counts the sets started so far.
		/// </summary>
		public static float spawnNum = 0;
		public static bool canParallax = true;

		public BoxCollider2D myCollider;

		private LongShotGameManager gameManager;
		public LongShotPlayer player;
		public GroundType type;

		public GameObject groundTile;
		public GameObject backgroundTile;
		public GameObject transitionTile;
		public bool isObstacle;
		public string spawnObjName;
		public Transform bgTrans;

		public float bgParallaxSpeed = 0f;	// the current speed this background is moving forward

		public float startPos;
		public float endPos;
		public float numTiles;
		public float groundTileSize;
		public float groundTileTotalSize;
		public float groundTileOffsetX;
		public float groundTileOffsetY;
		public int numObjects;
		private float minObjDistance;
		private float maxObjDistance;
		private float lastSpawnPosX;
		public float objOffsetY;
		public bool isBonusSet;

		public override void MStart ()
		{
			base.MStart();

			gameManager = MiniGameBase<LongShotGameManager, LongShotData>.instance;
			player = gameManager.player;
			myCollider = GetComponent<BoxCollider2D>();

			// Obstacle sets and booster sets take their object count from different manager
			// settings.
			if (isObstacle)
			{
				numObjects = gameManager.numSpawnObstacles;
			}
			else
			{
				numObjects = gameManager.numSpawnBoosters;
			}

			if (groundTile != null)
			{
				// Example: a tile x scale of 4 with numTiles 5 puts tiles centred at 2, 6, 10, 14
				// and 18, a stretch of 20, and a transition tile at 20. With 4 objects, each gap
				// between objects is 3.5 to 5.
				groundTileSize = groundTile.transform.localScale.x;
				groundTileOffsetX = groundTileSize / 2f;
				groundTileTotalSize = groundTileSize * numTiles;
				// Zero objects makes this division infinite, but then the object loop does not
				// run. Without a groundTile both gaps stay 0, so every object lands at local x 0.
				maxObjDistance = groundTileTotalSize / numObjects;
				minObjDistance = maxObjDistance * 0.7f;

				for (int i = 0; i < numTiles; i ++)
				{
					GameObject t = Instantiate(groundTile, Vector3.zero, Quaternion.identity) as GameObject;

					t.transform.parent = transform;
					t.transform.localPosition = new Vector3((groundTileSize * i) + groundTileOffsetX, groundTileOffsetY, 0f);

					if (i == numTiles - 1 && transitionTile != null)
					{
						GameObject trans = Instantiate(transitionTile, Vector3.zero, Quaternion.identity) as GameObject;
						trans.transform.parent = transform;
						trans.transform.localPosition = new Vector3(groundTileTotalSize, groundTileOffsetY, 0f);
					}

					if (isBonusSet)
					{
						// Bonus sets hang a random gem pattern 5 units above every second tile,
						// starting with the first.
						if (i % 2 == 0)
						{
							int randPat = Random.Range(0, gameManager.gemPatternObjects.Length);
							GameObject gemPat = Instantiate(gameManager.gemPatternObjects[randPat], Vector3.zero, Quaternion.identity) as GameObject;
							gemPat.transform.parent = t.transform;
							gemPat.transform.localPosition = new Vector3(0f, 5f, 0f);

						}
					}
				}

				if (backgroundTile != null)
				{
					GameObject bg = Instantiate(backgroundTile, Vector3.zero, Quaternion.identity) as GameObject;
					bg.transform.parent = transform;
					bg.transform.localPosition = new Vector3(bg.transform.localScale.x / 2f, 0f, 1f);
					bgTrans = bg.transform;
				}
			}
			
			for (int i = 0; i < numObjects; i ++)
			{
				float tempSpawnPos = Random.Range(minObjDistance, maxObjDistance);
				// Each object sits a random gap beyond the previous one, so positions only grow.
				// The last object lands between 70% of the stretch and its end.
				lastSpawnPosX += tempSpawnPos;
				
				LongShotObjectType objectType = gameManager.FindSpawnTypeByName(spawnObjName);
				GameObject spawnObj = Instantiate(objectType.gameObj, Vector3.zero, Quaternion.identity) as GameObject;

				spawnObj.transform.parent = transform;
				spawnObj.transform.localPosition = new Vector3(lastSpawnPosX, objOffsetY, 0f);
				spawnObj.GetComponent<LongShotObject>().SetSpeedParameters(objectType.speedMin, objectType.speedMod, objectType.obstacleDecel);
			}

			// World x values read after the tiles are built; LateUpdate treats the open interval
			// between them as this set's span.
			startPos = transform.position.x;
			endPos = startPos + groundTileTotalSize;
			spawnNum ++;
		}

		public static void SetParallax(bool inSet)
		{
			canParallax = inSet;
		}

		void LateUpdate()
		{
			if (backgroundTile != null && gameManager != null)
			{
				float playerPosNormalized = (player.rbody.velocity.x / player.maxVelocityX);
				// bgParallaxSpeed is an accumulated offset. At full speed the background falls
				// back 3 units per second behind the player, and at rest it stays locked to the
				// player.
				float bgMoveSpeed = playerPosNormalized * 3f; // the amount we should parallax with
				float distanceTraveledP = gameManager.playerTrans.position.x;

				// Only the set whose span holds the player updates the shared ground type and
				// moves its background. Backgrounds of the other sets stay where they were left.
				if (distanceTraveledP > startPos && distanceTraveledP < endPos)
				{
					gameManager.currentGroundType = type;
					bgParallaxSpeed += bgMoveSpeed * Time.deltaTime; // add the move speed to our current speed

					// get the parallax background to lock to the same speed as the player
					float xA = gameManager.playerTrans.position.x + (bgTrans.localScale.x / 2f) - bgParallaxSpeed;	// make it so our bg stays the same regardless of player speed
					float zA = 1f;
					bgTrans.position = new Vector3(xA, bgTrans.position.y, zA);
				}
			}
		}
	}
} // namespace
