/*
 * Spawns, tracks and retires the obstacles and prizes that run along the Pushy lanes. It either
 * replays a stored pattern from gameData through the object pool, or generates spawns on random
 * timers with Instantiate and records each one into a list that PatternFromObstacles can save.
 * Init must run first to build one list per spawn point, then Setup once per round, then
 * HandleSpawns every frame, which ends by calling HandleDives to start the dive of each lane's
 * front obstacle once it passes the fall edge. Whether objects are pooled or destroyed follows
 * obstacleUsage, so ClearLanes and RemovePrize assume it has not changed since spawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniGames.Pushy;

namespace MiniGames.Pushy
{
	public class PushyObstacleManager : MonoBehaviour 
	{
		/// <summary>
		/// USE_GAMEDATA replays a stored pattern with pooled objects; MAKE_GAMEDATA spawns on
		/// random timers with Instantiate and records the result; LOCAL_RANDOM gets the timer setup
		/// in Setup but neither spawn branch in HandleSpawns.
		/// </summary>
		public enum EObstacleUsage
		{
			USE_GAMEDATA,
			MAKE_GAMEDATA,
			LOCAL_RANDOM
		}
		/// <summary>
		/// Seconds since Setup, advanced by HandleSpawns; it is both the replay clock and the time
		/// written into each recorded obstacle and into its mName.
		/// </summary>
		[HideInInspector]
		public float spawnTime = 0.0f;

		/// <summary>
		/// Pattern that Setup replays and PatternFromObstacles overwrites outside MAKE_GAMEDATA, so
		/// it must be a valid index into gameData.gamePatterns in those cases.
		/// </summary>
		public int patternIndex;
		public PushyData_Scriptable	gameData;
		/// <summary>
		/// One prefab serves every kind of obstacle; the init call after spawning sets its type.
		/// </summary>
		public PushyObstacle		obstacle;

		[SerializeField]
		private Transform[] _spawnPoints_Small;
		[SerializeField]
		private Transform[] _spawnPoints_Large;

		private PushyGameManager 						_game;
		/// <summary>
		/// One list per small spawn point, indexed like _spawnPoints_Small; each holds small
		/// obstacles and prizes in spawn order, so index 0 is the oldest.
		/// </summary>
		private List<List<PushyObstacle>>				_lanesSmall;
		/// <summary>
		/// One list per large spawn point, indexed like _spawnPoints_Large, in spawn order with the
		/// oldest at index 0.
		/// </summary>
		private List<List<PushyObstacle>>				_lanesLarge;

		public	GameObjectPoolManager		objectPool;

		/// <summary>
		/// _xMinPrize and _xMaxPrize go through GetEdge to give the upper x bound of a generated
		/// prize, as xTopFall and xBottomFall give the lower bound.
		/// </summary>
		[Tooltip("Controls how far to the right prizes will spawn - this is for the top"), SerializeField]
		private float _xMinPrize;
		[Tooltip("Controls how far to the right prizes will spawn - this is for the bottom"), SerializeField]
		private float _xMaxPrize;

		[Header("Used when programatically generating the obstacles")]
		private float _startSpawnTimeSmallMin = 0.2f;
		private float _startSpawnTimeSmallMax = 0.4f;
		private float _startSpawnTimeLargeMin = 3.0f;
		private float _startSpawnTimeLargeMax = 3.0f;

		private float _endSpawnTimeSmallMin = 0.1f;
		private float _endSpawnTimeSmallMax = 0.2f;
		private float _endSpawnTimeLargeMin = 0.5f;
		private float _endSpawnTimeLargeMax = 0.5f;

		private float _nextstartSpawnTime = 0.0f;
		private float _spawnTimeSmall = 0.0f;
		private float _spawnTimeLarge = 0.0f;
		private float _spawnTimePrize = 0.0f;

		private float _delayBeforeFirstLarge = 7.0f;
		private float _delayBeforeFirstPrize = 10.0f;
		private float _minTimeBetweenPrizes = 5.0f;
		private float _maxTimeBetweenPrizes = 10.0f;

		/// <summary>
		/// Progress fraction fed to the Lerp calls; Mathf.Lerp clamps it to the range 0 to 1.
		/// </summary>
		private float _spawnScaler = 0.0f;

		/// <summary>
		/// Span over which large spawn intervals change, set in Setup to timeToPlay minus the delay
		/// before the first large.
		/// </summary>
		private float _largeGameTime = 0.0f;

		private long _serverStartTime = 0;

		private int _smallLaneIndex = 0;
		private int _largeLaneIndex = 0;
		private int _aPatternIndex = 0;

		private int _smallLaneCount = 0;
		private int _largeLaneCount = 0;
		private int _spawnPositionIndex = 0;

		[Tooltip("Minimum distance in a small lane between small obstacles"), SerializeField]
		private float _minSpawnDistanceSmall = 2.5f;
		[Tooltip("Minimum distance in a large lane between large obstacles"), SerializeField]
		private float _minSpawnDistanceLarge = 7.0f;

		/// <summary>
		/// Recording of the current round: generated spawns are appended as they happen, and during
		/// replay each pattern entry is appended as it spawns.
		/// </summary>
		private List<PushyData.Obstacle> obstacles = new List<PushyData.Obstacle>();
		/// <summary>
		/// Last obstacle of the lane the next spawn joins, or null; HandleSpawns sets it just
		/// before spawnObstacle, which passes it to init.
		/// </summary>
		private PushyObstacle _forwardObstacle;

		[Header("Debug Only")]
		public bool makeObstacles = true;

		private PushyObstacle _tmpObstacle;

		/// <summary>
		/// Next pattern entry to spawn during replay; HandleSpawns spawns it once the clock reaches
		/// its spawnTime.
		/// </summary>
		private PushyData.Obstacle	_obstacleOnDeck;
		private PushyData.GamePattern	_aPattern;

		public EObstacleUsage	obstacleUsage;

		/// <summary>
		/// Set by HandleDives so run loops stop when no small or large obstacle remains.
		/// </summary>
		private bool	_smallsExist;
		private bool	_largesExist;

		#region BASE METHODS

		/// <summary>
		/// Copies the timing values from the shared game data, replacing the field defaults, and
		/// creates one empty list per spawn point. A replay request with no stored patterns falls
		/// back to MAKE_GAMEDATA, so Setup never indexes an empty pattern list.
		/// </summary>
		public void Init()
		{
			_game = MiniGameBase<PushyGameManager, PushyGameData>.instance;

			_startSpawnTimeSmallMin = MiniGameBase<PushyGameManager, PushyGameData>.data.startSpawnTimeSmallMin;
			_startSpawnTimeSmallMax = MiniGameBase<PushyGameManager, PushyGameData>.data.startSpawnTimeSmallMax;
			_startSpawnTimeLargeMin = MiniGameBase<PushyGameManager, PushyGameData>.data.startSpawnTimeLargeMin;
			_startSpawnTimeLargeMax = MiniGameBase<PushyGameManager, PushyGameData>.data.startSpawnTimeLargeMax;
			_endSpawnTimeSmallMin = MiniGameBase<PushyGameManager, PushyGameData>.data.endSpawnTimeSmallMin;
			_endSpawnTimeSmallMax = MiniGameBase<PushyGameManager, PushyGameData>.data.endSpawnTimeSmallMax;
			_endSpawnTimeLargeMin = MiniGameBase<PushyGameManager, PushyGameData>.data.endSpawnTimeLargeMin;
			_endSpawnTimeLargeMax = MiniGameBase<PushyGameManager, PushyGameData>.data.endSpawnTimeLargeMax;
			_delayBeforeFirstLarge = MiniGameBase<PushyGameManager, PushyGameData>.data.delayBeforeFirstLarge;
			_delayBeforeFirstPrize = MiniGameBase<PushyGameManager, PushyGameData>.data.delayBeforeFirstPrize;
			_minTimeBetweenPrizes = MiniGameBase<PushyGameManager, PushyGameData>.data.minTimeBetweenPrizes;
			_maxTimeBetweenPrizes = MiniGameBase<PushyGameManager, PushyGameData>.data.maxTimeBetweenPrizes;

			_smallLaneCount = _spawnPoints_Small.Length;
			_lanesSmall = new List<List<PushyObstacle>>();

			for (int i = 0; i < _smallLaneCount; ++i) 
			{
				_lanesSmall.Add(new List<PushyObstacle>());
			}

			_largeLaneCount = _spawnPoints_Large.Length;
			_lanesLarge = new List<List<PushyObstacle>>();

			for (int i = 0; i < _largeLaneCount; ++i) 
			{
				_lanesLarge.Add(new List<PushyObstacle>());
			}

			if ((obstacleUsage == EObstacleUsage.USE_GAMEDATA) && (gameData.gamePatterns.Count == 0))
			{
				obstacleUsage = EObstacleUsage.MAKE_GAMEDATA;
			}
		}

		/// <summary>
		/// Resets the round clock, then either loads the chosen pattern with its first entry on
		/// deck, which needs a nonempty pattern, or arms the countdowns: smalls start at once,
		/// larges after delayBeforeFirstLarge and prizes after delayBeforeFirstPrize.
		/// </summary>
		public void Setup()
		{
			spawnTime = 0.0f;

			if (obstacleUsage == EObstacleUsage.USE_GAMEDATA)
			{
				_aPattern = gameData.gamePatterns[patternIndex];

				_aPatternIndex = 0;

				_obstacleOnDeck = _aPattern.obstacles[0];
			}
			else
			{
				_spawnTimeSmall = 0.0f;
				_spawnTimeLarge = _delayBeforeFirstLarge;
				_spawnTimePrize = _delayBeforeFirstPrize;
				_largeGameTime = MiniGameBase<PushyGameManager, PushyGameData>.data.timeToPlay - _delayBeforeFirstLarge;
			}

			// A new list rather than Clear, because a pattern saved by PatternFromObstacles holds
			// the old list itself and would otherwise be emptied.
			obstacles = new List<PushyData.Obstacle>();
		}

		#endregion

		#region ANIMATIONS

		/// <summary>
		/// Pooled beach balls leave through this routine: drop 10 units in local space, fire the
		/// reset trigger, then after one second hide the animated child and return the object to
		/// the pool.
		/// </summary>
		private IEnumerator resetBeachBall(PushyObstacle inObstacle)
		{
			inObstacle.mTransform.Translate(0, -10, 0);
			inObstacle.mAnimator.SetTrigger("reset");
			yield return new WaitForSeconds(1.0f);
			inObstacle.mAnimator.gameObject.SetActive(false);

			objectPool.Despawn(inObstacle.gameObject);
		}

		#endregion

		#region CLEANUP

		/// <summary>
		/// Empties every lane. Pooled replay objects have their visual child hidden before Despawn,
		/// with prizes hiding their prize child instead; generated objects are destroyed. Lists are
		/// cleared at once even though beach balls reach the pool a second later.
		/// </summary>
		public void ClearLanes()
		{
			List<PushyObstacle> aLane;
			int i, j, laneCount;

			for (i = 0, laneCount = _lanesSmall.Count; i < laneCount; ++i)
			{
				aLane = _lanesSmall[i];

				// Runs newest first; the list itself is cleared only after this loop.
				for (j = aLane.Count - 1; j >= 0; --j)
				{
					if (obstacleUsage == EObstacleUsage.USE_GAMEDATA)
					{
						if (aLane[j].mAnimator == aLane[j].beachBallObstacle)
						{
							StartCoroutine(resetBeachBall(aLane[j]));
						}
						else
						{
							if (aLane[j].obstacleType == PushyObstacle.EObstacleType.PRIZE)
							{
								aLane[j].prize.SetActive(false);
							}
							else
							{
								aLane[j].mAnimator.gameObject.SetActive(false);
							}

							objectPool.Despawn(aLane[j].gameObject);
						}
					}
					else
					{
						Destroy(aLane[j].gameObject);
					}
				}

				aLane.Clear();
			}

			for (i = 0, laneCount = _lanesLarge.Count; i < laneCount; ++i)
			{
				aLane = _lanesLarge[i];

				for (j = aLane.Count - 1; j >= 0; --j) 
				{
					if (obstacleUsage == EObstacleUsage.USE_GAMEDATA)
					{
						aLane[j].mAnimator.gameObject.SetActive(false);

						objectPool.Despawn(aLane[j].gameObject);
					}
					else
					{
						Destroy(aLane[j].gameObject);
					}
				}

				aLane.Clear();
			}
		}
		#endregion

		#region SAVING 

		/// <summary>
		/// Drops from the recording every obstacle of inType still in a lane. The key is the time
		/// after the colon in mName: an obstacle named Small:3.5 removes the latest recorded entry
		/// whose spawnTime prints as 3.5, whatever that entry's type.
		/// </summary>
		private void clearObstacles(List<List<PushyObstacle>> inLanes, PushyObstacle.EObstacleType inType)
		{
			string[] tokens;

			for (int j = inLanes.Count - 1; j >= 0; --j)
			{
				for (int i = inLanes[j].Count - 1; i >= 0; --i)
				{
					PushyObstacle aObstacle = inLanes[j][i];

					if (aObstacle.obstacleType != inType)
					{
						continue;
					}

					// Every spawn path in this class names obstacles Type:time, so tokens[1] is
					// the time string.
					tokens = aObstacle.mName.Split(':');

					for (int k = obstacles.Count - 1; k >= 0; --k)
					{
						if (tokens[1] == obstacles[k].spawnTime.ToString())
						{
							obstacles.RemoveAt(k);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves the recording as a pattern after removing small and large obstacles still in the
		/// lanes; prizes stay in it. MAKE_GAMEDATA appends the pattern, other modes replace the one
		/// at patternIndex.
		/// </summary>
		public void PatternFromObstacles()
		{
			clearObstacles(_lanesSmall, PushyObstacle.EObstacleType.SMALL);
			clearObstacles(_lanesLarge, PushyObstacle.EObstacleType.LARGE);

			PushyData.GamePattern pattern = new PushyData.GamePattern();
			pattern.obstacles = obstacles;

			if (obstacleUsage == EObstacleUsage.MAKE_GAMEDATA)
			{
				gameData.gamePatterns.Add(pattern);
			}
			else
			{
				gameData.gamePatterns[patternIndex] = pattern;
			}
		}

		#endregion

		#region SPAWNING
		/// <summary>
		/// Returns false when any obstacle of inType in inLanes, other than inPusher, is nearer to
		/// inPos than its collideDistance; the test uses the squared distance, so a collideDistance
		/// of 4 blocks positions within 2 units.
		/// </summary>
		private bool openSpaceChq(Vector3 inPos, PushyObstacle inPusher, List<List<PushyObstacle>> inLanes, PushyObstacle.EObstacleType inType)
		{
			for (int j = inLanes.Count - 1; j >= 0; --j)
			{
				for (int i = inLanes[j].Count - 1; i >= 0; --i)
				{
					PushyObstacle aObstacle = inLanes[j][i];

					if ((aObstacle.obstacleType != inType) || (aObstacle == inPusher))
					{
						continue;
					}

					if ((aObstacle.mTransform.position - inPos).sqrMagnitude < aObstacle.collideDistance)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// True only if the position is clear of every small obstacle in the small lanes and every
		/// large one in the large lanes; prizes never block.
		/// </summary>
		public bool inOpenSpace(Vector3 inPos, PushyObstacle inPusher)
		{
			if (!openSpaceChq(inPos, inPusher, _lanesSmall, PushyObstacle.EObstacleType.SMALL) ||
				!openSpaceChq(inPos, inPusher, _lanesLarge, PushyObstacle.EObstacleType.LARGE))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Creates one obstacle at the spawn point chosen by _smallLaneIndex or _largeLaneIndex,
		/// names it Type:spawnTime and appends a matching entry to the recording. Callers set the
		/// lane index and _forwardObstacle first; any type other than SMALL or LARGE becomes a
		/// prize.
		/// </summary>
		private void spawnObstacle(PushyObstacle.EObstacleType inType)
		{
			List<PushyObstacle>	aLane;

			if (inType == PushyObstacle.EObstacleType.SMALL)
			{
				Vector3 pos = _spawnPoints_Small[_smallLaneIndex].position;

				for (int j = 0, countj = _lanesLarge.Count; j < countj; ++j)
				{
					aLane = _lanesLarge[j];

					for (int i = 0, counti = aLane.Count; i < counti; ++i)
					{
						// Squared distance, so the radius is the square root of 6, about 2.45
						// units; a small is skipped when a large is that close, and nothing is
						// recorded.
						if ((pos - aLane[i].mTransform.position).sqrMagnitude < 6.0f)
						{
							return;
						}
					}
				}

				// Parented to the spawn point, unlike the pooled replay spawns.
				PushyObstacle aObstacle = Instantiate(obstacle, pos, Quaternion.identity, _spawnPoints_Small[_smallLaneIndex]);
				aObstacle.mName = "Small:" + spawnTime;
				aObstacle.init(	PushyObstacle.EObstacleType.SMALL, 
								_game.getPositionFromBottomEdge(aObstacle.transform.position.z), 
								_forwardObstacle);

				_lanesSmall[_smallLaneIndex].Add(aObstacle);

				PushyData.Obstacle aGameObstacle = new PushyData.Obstacle();
				aGameObstacle.obstacleType	= (int)PushyObstacle.EObstacleType.SMALL;
				aGameObstacle.spawnPositionIndex = _smallLaneIndex;
				aGameObstacle.spawnTime		= spawnTime;
				aGameObstacle.speed			= aObstacle.speed;
				obstacles.Add(aGameObstacle);
			}
			else if (inType == PushyObstacle.EObstacleType.LARGE)
			{
				Vector3 pos = _spawnPoints_Large[_largeLaneIndex].position;

				PushyObstacle aObstacle = Instantiate(obstacle, pos, Quaternion.identity, _spawnPoints_Large[_largeLaneIndex]);
				aObstacle.mName = "Large:" + spawnTime;
				aObstacle.init(	PushyObstacle.EObstacleType.LARGE, 
								_game.getPositionFromBottomEdge(aObstacle.transform.position.z), 
								_forwardObstacle);

				_lanesLarge[_largeLaneIndex].Add(aObstacle);

				PushyData.Obstacle aGameObstacle = new PushyData.Obstacle();
				aGameObstacle.obstacleType	= (int)PushyObstacle.EObstacleType.LARGE;
				aGameObstacle.spawnPositionIndex = _largeLaneIndex;
				aGameObstacle.spawnTime		= spawnTime;
				aGameObstacle.speed			= aObstacle.speed;
				obstacles.Add(aGameObstacle);

				for (int j = 0, countj = _lanesSmall.Count; j < countj; ++j)
				{
					aLane = _lanesSmall[j];

					for (int i = 0, counti = aLane.Count; i < counti; ++i)
					{
						// Every entry of a small lane within that radius is crushed, prizes
						// included; i and counti step back so the loop stays aligned after
						// RemoveAt.
						if ((pos - aLane[i].mTransform.position).sqrMagnitude < 6.0f)
						{
							PushyObstacle crushedObstacle = aLane[i];
							aLane.RemoveAt(i);
							--i;
							--counti;

							if (obstacleUsage == EObstacleUsage.MAKE_GAMEDATA)
							{
								// Prize names never match the Small: prefix, so a crushed prize
								// keeps its recorded entry. Breaking right after Remove keeps the
								// foreach off the changed list.
								foreach (PushyData.Obstacle potentialPreyObstacle in obstacles)
								{
									// This compares mName, not the GameObject name.
									if (crushedObstacle.mName == "Small:" + potentialPreyObstacle.spawnTime)
									{
										obstacles.Remove(potentialPreyObstacle);
										break;
									}
								}
							}

							Destroy(crushedObstacle.gameObject);
						}
					}
				}
			}
			else
			{
				Vector3 pos = _spawnPoints_Small[_smallLaneIndex].position;

				float posBotEdgeHack = _game.getPositionFromBottomEdge(pos.z);
				// x is drawn between one unit past the fall edge and the prize edge, both given by
				// GetEdge for this spawn depth; z stays that of the small spawn point.
				pos.x = Random.Range(_game.GetEdge(posBotEdgeHack, _game.xTopFall, _game.xBottomFall) + 1, 
					_game.GetEdge(posBotEdgeHack, _xMinPrize, _xMaxPrize));

				PushyObstacle aObstacle = Instantiate(obstacle, pos, Quaternion.identity, _spawnPoints_Small[_smallLaneIndex]);
				aObstacle.mName = "Prize:" + spawnTime;
				aObstacle.init(	PushyObstacle.EObstacleType.PRIZE, 
								0.0f, 
								null);

				_lanesSmall[_smallLaneIndex].Add(aObstacle);

				// Prizes also record x and z, because replay places them by those coordinates
				// rather than by a spawn point.
				PushyData.Obstacle aGameObstacle = new PushyData.Obstacle();
				aGameObstacle.obstacleType	= (int)PushyObstacle.EObstacleType.PRIZE;
				aGameObstacle.prizeAmmount	= aObstacle.prizeAmount;
				aGameObstacle.spawnPositionIndex = _smallLaneIndex;
				aGameObstacle.spawnPositionX	= pos.x;
				aGameObstacle.spawnPositionZ	= pos.z;
				aGameObstacle.spawnTime		= spawnTime;
				aGameObstacle.speed			= aObstacle.speed;
				obstacles.Add(aGameObstacle);
			}
		}

		/// <summary>
		/// Per-frame driver. Replay spawns at most one entry per frame, so entries sharing a time
		/// come out on consecutive frames, and it stops once the index reaches the last entry,
		/// keeping ++_aPatternIndex in range. Generation runs three independent countdowns.
		/// </summary>
		public void HandleSpawns()
		{
			if (!makeObstacles)
			{
				return;
			}

			spawnTime += Time.deltaTime;
			if ((obstacleUsage == EObstacleUsage.USE_GAMEDATA) && (_aPatternIndex < _aPattern.obstacles.Count - 1))
			{
				if (spawnTime >= _obstacleOnDeck.spawnTime)
				{
					_spawnPositionIndex = _obstacleOnDeck.spawnPositionIndex;
					if (_obstacleOnDeck.obstacleType == (int)PushyObstacle.EObstacleType.SMALL)
					{
						_tmpObstacle = objectPool.Spawn<PushyObstacle>(obstacle.gameObject, _spawnPoints_Small[_spawnPositionIndex].position, Quaternion.identity);

						if (_lanesSmall[_spawnPositionIndex].Count > 0)
						{
							// The lane's last entry is the obstacle directly ahead of the new one.
							_forwardObstacle = _lanesSmall[_spawnPositionIndex][_lanesSmall[_spawnPositionIndex].Count - 1];
						}
						else
						{
							_forwardObstacle = null;
						}
						_tmpObstacle.init(	PushyObstacle.EObstacleType.SMALL, 
											_game.getPositionFromBottomEdge(_tmpObstacle.transform.position.z), 
											_forwardObstacle);
						// The recorded speed replaces whatever init set.
						_tmpObstacle.speed = _obstacleOnDeck.speed;
						_tmpObstacle.mName = "Small:" + _obstacleOnDeck.spawnTime;
						_lanesSmall[_spawnPositionIndex].Add(_tmpObstacle);

						PushyAudio.PlayPhntmSmallRunLP();
					}
					else if (_obstacleOnDeck.obstacleType == (int)PushyObstacle.EObstacleType.LARGE)
					{
						_tmpObstacle = objectPool.Spawn<PushyObstacle>(obstacle.gameObject, _spawnPoints_Large[_spawnPositionIndex].position, Quaternion.identity);
						if (_lanesLarge[_spawnPositionIndex].Count > 0)
						{
							_forwardObstacle = _lanesLarge[_spawnPositionIndex][_lanesLarge[_spawnPositionIndex].Count - 1];
						}
						else
						{
							_forwardObstacle = null;
						}
						_tmpObstacle.init(	PushyObstacle.EObstacleType.LARGE, 
											_game.getPositionFromBottomEdge(_tmpObstacle.transform.position.z), 
											_forwardObstacle);
						_tmpObstacle.speed = _obstacleOnDeck.speed;
						_tmpObstacle.mName = "Large:" + _obstacleOnDeck.spawnTime;
						_lanesLarge[_spawnPositionIndex].Add(_tmpObstacle);

						PushyAudio.PlayPhntmLargeRun();
					}
					else
					{
						// Prizes go to their recorded x and z at y 0, yet still join the small
						// lane of their recorded index.
						_tmpObstacle = objectPool.Spawn<PushyObstacle>(	obstacle.gameObject, 
							new Vector3(_obstacleOnDeck.spawnPositionX, 0.0f, _obstacleOnDeck.spawnPositionZ), 
							Quaternion.identity);
						_tmpObstacle.init(	PushyObstacle.EObstacleType.PRIZE, 
							0.0f, 
							null);
						_tmpObstacle.mName = "Prize:" + _obstacleOnDeck.spawnTime;
						_tmpObstacle.prizeAmount = _obstacleOnDeck.prizeAmmount;
						_lanesSmall[_spawnPositionIndex].Add(_tmpObstacle);

						PushyAudio.PlayGemBagSpawn();
					}

					// Re-records the entry so that saving after a replay writes the spawned
					// entries back.
					obstacles.Add(_aPattern.obstacles[_aPatternIndex]);
					_obstacleOnDeck = _aPattern.obstacles[++_aPatternIndex];
				}
			}
			else if (obstacleUsage == EObstacleUsage.MAKE_GAMEDATA)
			{
				if (_spawnTimeLarge > 0.0f)
				{
					_spawnTimeLarge -= Time.deltaTime;
				}
				else
				{
					_largeLaneIndex = Random.Range(0, _spawnPoints_Large.Length);

					if (_lanesLarge[_largeLaneIndex].Count > 0)
					{
						_forwardObstacle = _lanesLarge[_largeLaneIndex][_lanesLarge[_largeLaneIndex].Count - 1];

						// Obstacles move toward lower x; the lane's last one must be more than
						// _minSpawnDistanceLarge past the spawn point, otherwise this attempt is
						// dropped while the countdown still restarts.
						if (_forwardObstacle.mTransform.position.x < (_spawnPoints_Large[_largeLaneIndex].position.x - _minSpawnDistanceLarge))
						{
							spawnObstacle(PushyObstacle.EObstacleType.LARGE);
						}
					}
					else
					{
						_forwardObstacle = null;
						spawnObstacle(PushyObstacle.EObstacleType.LARGE);
					}

					// Lerp(end, start, t) yields end values at t 0 and start values at t 1; with
					// the field defaults and t 0.5, the next wait is 1.75 seconds.
					_spawnScaler = (_game.gameTimer - _delayBeforeFirstLarge) / _largeGameTime;
					_spawnTimeLarge = Random.Range(Mathf.Lerp(_endSpawnTimeLargeMin, _startSpawnTimeLargeMin, _spawnScaler), 
													Mathf.Lerp(_endSpawnTimeLargeMax, _startSpawnTimeLargeMax, _spawnScaler));
				}

				if (_spawnTimeSmall > 0.0f)
				{
					_spawnTimeSmall -= Time.deltaTime;
				}
				else
				{
					_smallLaneIndex = Random.Range(0, _spawnPoints_Small.Length);

					if (_lanesSmall[_smallLaneIndex].Count > 0)
					{
						_forwardObstacle = _lanesSmall[_smallLaneIndex][_lanesSmall[_smallLaneIndex].Count - 1];

						// A prize at the back of a lane never blocks; the small then spawns with
						// nothing ahead of it.
						if (_forwardObstacle.obstacleType == PushyObstacle.EObstacleType.PRIZE)
						{
							_forwardObstacle = null;
							spawnObstacle(PushyObstacle.EObstacleType.SMALL);
						}
						else if (_forwardObstacle.mTransform.position.x < 
							(_spawnPoints_Small[_smallLaneIndex].position.x - _minSpawnDistanceSmall))
						{
							spawnObstacle(PushyObstacle.EObstacleType.SMALL);
						}
					}
					else
					{
						_forwardObstacle = null;
						spawnObstacle(PushyObstacle.EObstacleType.SMALL);
					}

					// With the field defaults and gameTimer at half of timeToPlay, the next wait
					// is drawn between 0.15 and 0.3 seconds.
					_spawnScaler = _game.gameTimer / MiniGameBase<PushyGameManager, PushyGameData>.data.timeToPlay;
					_spawnTimeSmall = Random.Range(Mathf.Lerp(_endSpawnTimeSmallMin, _startSpawnTimeSmallMin, _spawnScaler), 
						Mathf.Lerp(_endSpawnTimeSmallMax, _startSpawnTimeSmallMax, _spawnScaler));
				}

				if (_spawnTimePrize > 0.0f)
				{
					_spawnTimePrize -= Time.deltaTime;
				}
				else
				{
					// Overwrites _smallLaneIndex; the small branch sets it again before each use.
					_smallLaneIndex = Random.Range(0, _spawnPoints_Small.Length);

					spawnObstacle(PushyObstacle.EObstacleType.PRIZE);

					_spawnTimePrize = Random.Range(_minTimeBetweenPrizes, _maxTimeBetweenPrizes);
				}
			}

			HandleDives();
		}

		/// <summary>
		/// Takes a collected prize out of whichever small lane holds it and frees it the way it was
		/// made, pooled with its prize child hidden or destroyed. Only the first match is handled;
		/// an unknown prize is ignored.
		/// </summary>
		public void RemovePrize(PushyObstacle inPrize)
		{
			for (int j = 0; j < _smallLaneCount; ++j)
			{
				if (_lanesSmall[j].Count > 0)
				{
					for (int i = 0, counti = _lanesSmall[j].Count; i < counti; ++i)
					{
						if (_lanesSmall[j][i] == inPrize)
						{
							_lanesSmall[j].RemoveAt(i);

							if (obstacleUsage == EObstacleUsage.USE_GAMEDATA)
							{
								inPrize.prize.SetActive(false);
								objectPool.Despawn(inPrize.gameObject);
							}
							else
							{
								Destroy(inPrize.gameObject);
							}
						 
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Once PastFallEdge reports a lane's front candidate beyond the fall edge, starts its dive
		/// and removes it from the lane, so each lane loses at most one obstacle per frame.
		/// </summary>
		public void HandleDives()
		{
			_smallsExist = _largesExist = false;

			for (int j = 0; j < _smallLaneCount; ++j)
			{
				if (_lanesSmall[j].Count > 0)
				{
					// Stops at the first non-prize; if every entry is a prize, _tmpObstacle is
					// left on the last one and the check below skips the lane.
					for (int i = 0, counti = _lanesSmall[j].Count; i < counti; ++i)
					{
						_tmpObstacle = _lanesSmall[j][i];
						if (_tmpObstacle.obstacleType != PushyObstacle.EObstacleType.PRIZE)
						{
							break;
						}
					}

					if (_tmpObstacle.obstacleType != PushyObstacle.EObstacleType.PRIZE)
					{
						_smallsExist = true;

						if (_game.PastFallEdge(_tmpObstacle.mTransform.position.x, _tmpObstacle.positionFromBottomEdge))
						{
							_tmpObstacle.DoDive();
							_lanesSmall[j].Remove(_tmpObstacle);

							PushyAudio.PlayPhntmDiveVOSmall();
						}
					}
				}
			}

			// The small run loop stops only when no lane holds a small obstacle; prizes do not
			// count.
			if (!_smallsExist)
			{
				PushyAudio.StopPhntmSmallRunLP();
			}

			for (int j = 0; j < _largeLaneCount; ++j)
			{
				if (_lanesLarge[j].Count > 0)
				{
					_largesExist = true;

					// Large lanes hold no prizes, so the front entry is the candidate.
					_tmpObstacle = _lanesLarge[j][0];

					if (_game.PastFallEdge(_tmpObstacle.mTransform.position.x, _tmpObstacle.positionFromBottomEdge))
					{
						_tmpObstacle.DoDive();
						_lanesLarge[j].RemoveAt(0);

						PushyAudio.PlayPhntmDiveVOLarge();
					}
				}
			}

			if (!_largesExist)
			{
				PushyAudio.StopPhntmLargeRun();
			}
		}
		#endregion
	}
}
