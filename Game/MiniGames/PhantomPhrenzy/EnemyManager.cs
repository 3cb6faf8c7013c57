/*
 * Runs a level's enemy waves. StartLevel picks the WaveSet for the chosen difficulty and sets up
 * its first wave. Update spawns each SingleSpawn once the wave timer passes its time.
 * OnGestureAttack applies the player's gesture to every live enemy, removes the dead, and then
 * either starts the next wave or reports the level complete. _enemies is the shared list of live
 * enemies that spawning, attacks, knock-back and the tutorial checks all read. Start must run
 * before StartLevel because it fetches the game, level data and target and creates that list.
 */
namespace MiniGames.PhantomPhrenzy
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class EnemyManager : MonoBehaviour
	{
		public GestureManager gestureManager;
		public Transform[] spawnPoints;
		/// <summary>
		/// Sampled by OnPlayerHit with the enemy's distance divided by playerHitEffectDistance, so
		/// the curve's time axis runs from 0 (at the player) to 1 (at the edge of the effect).
		/// </summary>
		public AnimationCurve playerHitEffectFalloff;

		/// <summary>
		/// Indexed through EnumListAttribute.EnumValueToIndex, so this array needs one prefab per
		/// EnemyType value, in enum order.
		/// </summary>
		[EnumList(typeof(EnemyType))]
		public Enemy[] enemyPrefabs = new Enemy[1];

		public int avoidanceIterations = 1;
		public float knockBackPower = 5f;
		public float playerHitEffectDistance = 7f;

		private List<Enemy> _enemies;
		private PhrenzyGame _game;
		private PhrenzyLevelData _levelData;
		private Transform _enemyTarget;
		private int _levelIndex = 0;

		/// <summary>
		/// Wave state for the running level. A null _levelWaves means no level is active, and
		/// Update then spawns nothing.
		/// </summary>
		private WaveSet _levelWaves;
		private float _waveTimer;
		private int _currentWaveIndex;
		private int _waveEnemiesDefeated;
		private int _nextSpawnIndex;

		public int StartAtLevel { get { return 0; } }
		public int CurrentLevel { get { return _levelIndex; } }
		public bool HasActiveEnemies { get { return _enemies != null && _enemies.Count > 0; } }
		public List<Enemy> activeEnemies { get { return _enemies; } }

		void Start()
		{
			_game = MiniGameBase<PhrenzyGame, PhrenzyData>.instance;
			_levelData = _game.levelData;
			_enemyTarget = _game.player.petNode;

			_enemies = new List<Enemy>(10);
			// Stays -1 until StartLevel supplies a level, and Restart sets it back to -1.
			_levelIndex = -1;
		}

		// Update is called once per frame
		void Update()
		{
			// if we have an active level.
			if (_levelWaves != null)
			{
				// Each spawn fires in the frame whose window [prevTimer, _waveTimer) contains its
				// time, so it fires exactly once. Example: prevTimer 0.98 plus deltaTime 0.04
				// gives 1.02, so a spawn at 1.0 fires now. A spawn at 0 fires on the first frame
				// because 0 >= 0.
				float prevTimer = _waveTimer;
				_waveTimer += Time.deltaTime;

				Wave currentWave = _levelWaves.waves[_currentWaveIndex];
				for (int i = 0; i < currentWave.spawns.Count; i++)
				{
					SingleSpawn spawn = currentWave.spawns[i];

					// enough time has passed that we would spawn an enemy this frame
					if (spawn.time >= prevTimer && spawn.time < _waveTimer)
					{
						if (spawn.phantom == EnemyType.Boss)
						{
							SpawnBoss(spawn);
						}
						else
						{
							SpawnEnemy(spawn);
						}
					}
				}
			}

			// Only the first entry of AttackGestures is checked, which is the next gesture the
			// enemy needs. This runs every frame for as long as the game reports the tutorial as
			// pending.
			if (_game.DoHorizontalTutorial)
			{
				bool showTutorial = false;
				for (int i = 0; i < _enemies.Count; i++)
				{
					// if we have a Horizontal attack, and the distance to the player is within
					// the tutorial show distance defined in the Phrenzy Game Data, then we 
					// can enable the tutorial.
					if (_enemies[i].Activated &&
						_enemies[i].AttackGestures[0] == GestureTypes.Horizontal &&
						Vector3.Distance(_enemies[i].transform.position, _enemyTarget.position) <= MiniGameBase<PhrenzyGame, PhrenzyData>.data.showTutorialDistance)
					{
						showTutorial = true;
					}
				}

				if (showTutorial)
				{
					_game.ShowHorizontalTutorial();
				}
			}

			if (_game.DoVerticalTutorial)
			{
				bool showTutorial = false;
				for (int i = 0; i < _enemies.Count; i++)
				{
					// if we have a Vertical attack, and the distance to the player is within
					// the tutorial show distance defined in the Phrenzy Game Data, then we 
					// can enable the tutorial.
					if (_enemies[i].Activated &&
						_enemies[i].AttackGestures[0] == GestureTypes.Vertical &&
						Vector3.Distance(_enemies[i].transform.position, _enemyTarget.position) <= MiniGameBase<PhrenzyGame, PhrenzyData>.data.showTutorialDistance)
					{
						showTutorial = true;
					}
				}

				if (showTutorial)
				{
					_game.ShowVerticalTutorial();
				}
			}
		}

		Enemy GetPrefabForEnemy(EnemyType inType)
		{
			int type = EnumListAttribute.EnumValueToIndex<EnemyType>(inType);
			return enemyPrefabs[type];
		}

		private void SpawnBoss(SingleSpawn inSpawn)
		{
			// The boss is the level's own object from the level data and is reused rather than
			// instantiated, which is why Restart resets it instead of destroying it.
			Enemy boss = _levelData.levels[_levelIndex].levelBoss;

			List<GestureTypes> gestures = null;
			if (!string.IsNullOrEmpty(inSpawn.gestures))
			{
				gestures = gestureManager.ParseString(inSpawn.gestures, boss);
			}

			// The spawn's speed bonus is added here without the level speed scale that regular
			// enemies get.
			boss.maxSpeed += inSpawn.speed;

			boss.SetupEnemy(_enemyTarget, gestureManager, _game.gameCam.transform, gestures);
			_enemies.Add(boss);

		}

		/// <summary>
		/// Starts from the wave set's phantomSpeedScale. If the config has an override entry for
		/// this level, a positive speed for the selected difficulty replaces that scale, and
		/// globalSpeedAdjustment then multiplies the result. Example: scale 1.2, easySpeed 0 on
		/// Easy, global 0.9 gives 1.08. With easySpeed 1.5 the result is 1.35.
		/// </summary>
		private float CalculateLevelSpeedScale(WaveSet inWaveSest, int inLevel)
		{
			float phantomSpeed = inWaveSest.phantomSpeedScale;
			PhrenzyData config = MiniGameBase<PhrenzyGame, PhrenzyData>.data;
			if (config != null && config.levelSpeedOverrides != null &&
				config.levelSpeedOverrides.Length > inLevel && inLevel >= 0)
			{
				// A value of 0 means no override is set for this difficulty, so the wave set's
				// scale is kept.
				float levelSpeed = 0f; // we'll know if we've calculated in this instead.
				LevelSpeedOverrides overrideFx = config.levelSpeedOverrides[inLevel];
				if (_game.SelectedDifficulty == Difficulty.Easy)
				{
					levelSpeed = overrideFx.easySpeed;
				}
				else if (_game.SelectedDifficulty == Difficulty.Medium)
				{
					levelSpeed = overrideFx.mediumSpeed;
				}
				else if (_game.SelectedDifficulty == Difficulty.Hard)
				{
					levelSpeed = overrideFx.hardSpeed;
				}
				else if (_game.SelectedDifficulty == Difficulty.Expert)
				{
					levelSpeed = overrideFx.expertSpeed;
				}
				if (levelSpeed > 0f)
				{
					phantomSpeed = levelSpeed;
				}
				// The global adjustment applies only when an override entry exists for this level
				// index.
				phantomSpeed *= config.globalSpeedAdjustment;
			}

			return phantomSpeed;
		}

		void SpawnEnemy(SingleSpawn inSpawn)
		{
			Enemy prefab = GetPrefabForEnemy(inSpawn.phantom);
			// Regular enemies are new instances parented under this manager. Restart destroys
			// them.
			Enemy enemy = Instantiate<Enemy>(prefab);
			enemy.transform.parent = this.transform;
			// The bonus is added before scaling. Example: base 2, bonus 0.5, scale 1.2 gives 3.0.
			enemy.maxSpeed += inSpawn.speed;
			enemy.maxSpeed *= CalculateLevelSpeedScale(_levelWaves, _levelIndex);
			
			// An explicit spawn point takes priority. Otherwise the next entry of the list that
			// was shuffled for this wave is used.
			Transform spawnPoint = inSpawn.spawnPoint;
			if (spawnPoint == null)
			{
				spawnPoint = _levelWaves.spawnPoints[_nextSpawnIndex];
			}
			enemy.PickSpawnPoint(spawnPoint);

			// Play Phantom Floating sound with type info
			PhrenzyAudio.PlayPhntmFloat(enemy.transform, enemy.type);

			List<GestureTypes> gestures = null;
			if (!string.IsNullOrEmpty(inSpawn.gestures))
			{
				gestures = gestureManager.ParseString(inSpawn.gestures, enemy);
			}

			enemy.SetupEnemy(_enemyTarget, gestureManager, _game.gameCam.transform, gestures);
			_enemies.Add(enemy);

			// Advances even when an explicit point was used, wrapping around. With 3 points the
			// indices go 0, 1, 2, 0.
			_nextSpawnIndex = (_nextSpawnIndex + 1) % _levelWaves.spawnPoints.Count;
		}

		public void OnGestureAttack(GestureTypes inGestureType)
		{
			bool removedEnemyGesture = false;

			int regularHits = 0;
			int regularKills = 0;
			int bossHits = 0;

			// Walks backwards so that RemoveAt does not skip the element that slides into slot i.
			for (int i = _enemies.Count - 1; i >= 0; i--)
			{
				Enemy cur = _enemies[i];

				if (cur.Attacked(inGestureType))
				{
					// Play hit sound
					PhrenzyAudio.PlayPhntmHit();

					// Let game know, playing a different Score Traced effect
					if (cur.type == EnemyType.Boss)
					{
						bossHits++;
					}
					else
					{
						regularHits++;
					}
				}

				// Health is checked whether or not this gesture landed, so an enemy already at 0
				// is also removed here.
				if (cur.Health <= 0)
				{
					// Play death sound, miniboss has it's own death sound
					if (cur.type != EnemyType.Boss)
					{
						PhrenzyAudio.PlayPhntmDeath();
					}

					// Let game know, playing a different Score Traced effect
					regularKills++;

					cur.OnEnemyDefeated();
					_enemies.RemoveAt(i);
					_waveEnemiesDefeated++;
					removedEnemyGesture = true;
				}
			}

			// Reported after every gesture, even one with zero hits.
			_game.OnAttackComplete(regularHits, regularKills, bossHits, inGestureType);

			if (removedEnemyGesture)
			{
				Wave currentWave = _levelWaves.waves[_currentWaveIndex];
				// The wave ends once the defeat count reaches the wave's spawn count. For example,
				// a wave of 4 spawns ends on the fourth defeat.
				if (_waveEnemiesDefeated >= currentWave.spawns.Count)
				{
					// After the last wave, the level is reported complete with the next level
					// index. Nulling _levelWaves stops Update from spawning.
					if (_levelWaves.waves.Count <= _currentWaveIndex + 1)
					{
						// level complete!
						_game.OnLevelComplete(_levelIndex + 1);
						_levelWaves = null;
					}
					else
					{
						StartCoroutine(SetupNextWave(_levelWaves.delayBetweenWaves));
					}
				}
			}
		}


		public void StartLevel(int inLevelIndex, Difficulty inDifficulty)
		{
			_levelIndex = inLevelIndex;

			Level level = _levelData.levels[_levelIndex];
			switch (inDifficulty)
			{
				case Difficulty.Easy:
					_levelWaves = level.easy;
					break;
				case Difficulty.Medium:
					_levelWaves = level.medium;
					break;
				case Difficulty.Hard:
					_levelWaves = level.hard;
					break;
				case Difficulty.Expert:
					_levelWaves = level.expert;
					break;
			}

			// Starting at -1 lets SetupNextWave raise the index to 0. With a non-positive delay
			// that coroutine never yields, so it finishes inside StartCoroutine, before Update can
			// read the index.
			_currentWaveIndex = -1;

			StartCoroutine(SetupNextWave(-1f));
		}

		IEnumerator SetupNextWave(float inDelay)
		{
			if (inDelay > 0)
			{
				yield return new WaitForSeconds(inDelay);
			}

			// The spawn points are reshuffled for every wave, and the rotation restarts at the
			// first entry.
			SharedUtils.ShuffleList<Transform>(_levelWaves.spawnPoints);
			_nextSpawnIndex = 0;
			_waveTimer = 0f;
			_waveEnemiesDefeated = 0;
			_currentWaveIndex++;
		}

		public void Restart()
		{
			// Stops any pending SetupNextWave so a delayed wave cannot advance after the restart.
			StopAllCoroutines();
			_levelIndex = -1;
			_levelWaves = null;

			for (int i = _enemies.Count - 1; i >= 0; i--)
			{
				// Bosses are kept because they belong to the level data. They are reset through
				// OnGameRestart below.
				if (_enemies[i].type != EnemyType.Boss)
				{
					Destroy(_enemies[i].gameObject);
				}
			}
			_enemies.Clear();

			foreach (Level level in _levelData.levels)
			{
				// The Unity object check skips levels that have no boss assigned.
				if (level.levelBoss)
				{
					level.levelBoss.OnGameRestart();
				}
			}
		}

		/// <summary>
		/// Knocks back every regular enemy within playerHitEffectDistance, with a strength taken
		/// from the falloff curve. Example: at distance 3.5 with an effect distance of 7, the curve
		/// is evaluated at 0.5.
		/// </summary>
		public void OnPlayerHit()
		{
			for (int i = 0; i < _enemies.Count; i++)
			{
				if (_enemies[i].type == EnemyType.Boss)
				{
					continue;	// bosses can't get knocked back
				}

				float distance = Vector3.Distance(_enemies[i].transform.position, _enemyTarget.position);
				if (distance <= playerHitEffectDistance)
				{
					float offsetPercent = distance / playerHitEffectDistance;
					float power = playerHitEffectFalloff.Evaluate(offsetPercent);

					_enemies[i].KnockBackWhenPlayerHit(power);
				}
			}
		}
	}
}
