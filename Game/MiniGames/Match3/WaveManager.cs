using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

namespace MiniGames.Match3
{
	public class WaveManager : MonoBehaviour 
	{
		[Serializable]
		public class SpawnGroup
		{
			public Transform[] spawns;
		}
	
		public HealthBar phantomHealthBarPrefab;
		
		[Header("Phantom Prefabs")]
		public EnemyPhantom[] phantomPrefabs;
		public GameObject phantomDeathFX;
		
		[Header("Spawn Points")]
		public SpawnGroup[] spawnGroups;
		
		LevelInfo _currentLevel;
		int _currentWaveIndex;
	
		List<EnemyPhantom> _activePhantoms;
		
		Match3GameManager _game;
		
		void Start()
		{
			_game = Match3GameManager.instance;
		}
		
		public void Setup(LevelInfo inLevelInfo)
		{
			// Set the level info
			_currentLevel = inLevelInfo;
			// Reset our wave index;
			_currentWaveIndex = 0;

			SpawnPhantomWave();
		}
		
		/// <summary>
		/// The wave size chooses the spawn group, so spawnGroups needs an entry at size minus one
		/// with at least that many spawn points. Phantom types without a prefab are skipped.
		/// </summary>
		public void SpawnPhantomWave()
		{
			// Bail if there's no level setup
			if(_currentLevel == null)
			{
				return;
			}

			// Active phantoms will track all the phantoms for this wave
			_activePhantoms = new List<EnemyPhantom>();
			
			// Grab the current wave from the level
			WaveInfo wave = _currentLevel.waves[_currentWaveIndex];
			
			for(int i = 0, count = wave.phantoms.Length; i < count; ++i)
			{
				PhantomInfo phantomInfo = wave.phantoms[i];
				
				// Grab the correct phantom prefab...
				GameObject phantomPrefab = null;
				for(int j = 0; j < phantomPrefabs.Length; j++)
				{
					if(phantomPrefabs[j].phantomType == phantomInfo.type)
					{
						phantomPrefab = phantomPrefabs[j].gameObject;
						break;
					}
				}
				
				// Error checking...if no phantom prefab found, something went wrong!
				if(phantomPrefab == null)
				{
					continue;
				}
								
				// Spawn the phantom and store it
				GameObject phantomInstance = Instantiate(phantomPrefab);
				// Store it as a child of the spawn group matching the wave size
				phantomInstance.transform.parent = spawnGroups[count - 1].spawns[i];
				phantomInstance.transform.localPosition = Vector3.zero;
				phantomInstance.transform.localRotation = Quaternion.identity;
				phantomInstance.transform.localScale = Vector3.one;
				
				// Spawn a healthbar
				GameObject healthbarInstance = Instantiate(phantomHealthBarPrefab.gameObject);
				// Healthbar should be child of the HUD rather than the spawn
				healthbarInstance.transform.parent = _game.uiManager.transform;
				// Pos and scale are in normal HUD coordinates, so no need to adjust them there.
				// But they should face straight on, rather than inherit the phantom's spawn's rotation.
				healthbarInstance.transform.localScale = Vector3.one;
				// We also need to set a HudTracker with the healthbar.
				HudTracker hudTracker = healthbarInstance.GetComponent<HudTracker>();
				hudTracker.SetTarget(phantomInstance.transform);

				// Grab the phantom and healthbar components for ease of setup
				EnemyPhantom phantom = phantomInstance.GetComponent<EnemyPhantom>();
				HealthBar healthbar = healthbarInstance.GetComponent<HealthBar>();
				
				if(phantom)
				{
					// Setup the phantom info for attacking
					phantom.turnsPerAttack = phantomInfo.turnsToAttack;
					
					phantom.attackDamageBase = phantomInfo.attackDamageBase;
					phantom.attackDamageMaxBonus = phantomInfo.attackDamageMaxBonus;
				
					// Set the health and charge settings on our phantom.
					if(phantomInfo.useRandomRange)
					{
						// Random.Range with ints excludes the upper end, so the end values are
						// never chosen.
						phantom.startingHealth = UnityEngine.Random.Range(phantomInfo.health, phantomInfo.healthRangeEnd);
						phantom.SetupPhantom(healthbar, UnityEngine.Random.Range(phantomInfo.startingTurnCount, phantomInfo.startingTurnCountEnd));
					}
					else 
					{
						phantom.startingHealth = phantomInfo.health;
						// The fixed path adds one to the starting turn count; the random path does
						// not.
						phantom.SetupPhantom(healthbar, phantomInfo.startingTurnCount + 1);
					}
				}
				
				// Animate the phantoms walking in
				phantomInstance.transform.DOLocalMoveX(-4, 1).From().SetEase(Ease.OutQuad);
				
				// Add it to the active phantoms
				_activePhantoms.Add(phantom);
			}					
		}

		// Returns true if there's another wave, false otherwise.
		public bool SpawnNextWave()
		{
			// Advances the index before checking, so after the last wave it stays past the end.
			bool nextWave = false;
			
			_currentWaveIndex++;
			if(_currentWaveIndex < _currentLevel.waves.Length)
			{
				SpawnPhantomWave();
				nextWave = true;
			}
			
			return nextWave;
		}
		
		/// <summary>
		/// Total damage is split evenly: 90 damage over 3 phantoms deals 30 each. An empty list
		/// divides by zero.
		/// </summary>
		public void AttackWave(float inDamage, PlayerAttackType inAttackType)
		{
			// Deal damage to all the phantoms
			float finalDamage = inDamage / _activePhantoms.Count;
			StartCoroutine(AttackEachEnemy(finalDamage, inAttackType));
		}
		
		// Yields between damages, oof.
		IEnumerator AttackEachEnemy(float inDamage, PlayerAttackType inAttackType)
		{
			// Each enemy takes the damage
			for(int i = 0; i < _activePhantoms.Count; i++)
			{
				_activePhantoms[i].TakeDamage(inDamage, inAttackType);
			}
			
			// Wait a certain amount of time
			yield return new WaitForSeconds(1.5f);
			
			// Remove any that are dead
			for(int i = _activePhantoms.Count - 1; i >= 0; --i)
			{
				EnemyPhantom phantom = _activePhantoms[i];
				if(phantom.IsDead())
				{
					Vector3 position = phantom.transform.position;
					
					// If we have a death fx, spawn it
					if(phantomDeathFX)
					{
						GameObject fx = Instantiate(phantomDeathFX);
						fx.transform.position = position;
					}
					
					// Play the death sound
					Match3Audio.PlayPhantomDeath(phantom.phantomType);
					
					// Award some gems for the kill (50 for now)
					_game.AddEarnedGems(50, position);
					
					// Remove from the list of active phantoms.
					_activePhantoms.RemoveAt(i);
					
					// Cleanup the healthbar
					Destroy(phantom._healthBar.gameObject);
					
					// Cleanup the phantom
					Destroy(phantom.gameObject);
				}
			}
			
			_game.attackManager.OnAttackDone();
		}

		public void DoWaveAttack()
		{
			StartCoroutine(EnemiesTakeTurn());
		}
		
		
		List<EnemyPhantom> _chargedPhantoms;
		// Cooridinates each phantom doing its turn independently.
		IEnumerator EnemiesTakeTurn()
		{
			// Each phantom does its own turn
			if(_chargedPhantoms == null)
			{
				_chargedPhantoms = new List<EnemyPhantom>();
			}
			
			for(int i = 0; i < _activePhantoms.Count; i++)
			{
				EnemyPhantom phantom = _activePhantoms[i];
				
				if(phantom.IncrementTurnCount())
				{
					_chargedPhantoms.Add(phantom);
				}
			}
			
			// Wait for the phantoms to do their attacks
			yield return new WaitForSeconds(0.5f);
			
			float playerAttackedWait = 0;
			for(int i = 0; i < _chargedPhantoms.Count; i++)
			{
				_chargedPhantoms[i].Attack();
				playerAttackedWait = Mathf.Max(playerAttackedWait, _chargedPhantoms[i].playerAttackedWaitTime);
			}
			
			// Show the damaged player GUI
			// Check to see if anyone actually is charged.
			if(_chargedPhantoms.Count > 0)
			{
				yield return new WaitForSeconds(playerAttackedWait);
				_game.ShowPlayerAttacked();
			}
			else 
			{
				// No attack this turn. Check the phantoms for a board attack.
				for(int i = 0; i < _activePhantoms.Count; i++)
				{
					if(_activePhantoms[i].DoBoardAttack() == true)
					{
						// Wait for the board attack
						yield return new WaitForSeconds(1.75f);
						// Break out of this step, we don't want to play again.
						break;
					}
				}
				
			}
			
			// Update the healthbars
			for(int i = 0; i < _chargedPhantoms.Count; i++)
			{
				_chargedPhantoms[i].UpdateHealthBar();
			}
			
			_chargedPhantoms.Clear();
			
			_game.attackManager.OnCounterAttackDone();
		}
		
		public bool IsWaveFinished()
		{
			// This is so we can let the player attack any remainders after the attack is made
			if(_activePhantoms.Count <= 0)
			{
	            return true;
			}
	        
			return false;
		}
		
		/// <summary>
		/// Destroys every phantom and its health bar and nulls the list; SpawnPhantomWave must run
		/// before any attack or turn call uses it again.
		/// </summary>
		public void CleanUp()
		{
			// If there are a list of active phantoms, clear their resources.
			if(_activePhantoms != null)
			{
				foreach(EnemyPhantom phantom in _activePhantoms)
				{
					if(phantom._healthBar != null)
					{
						Destroy(phantom._healthBar.gameObject);
					}
					
					Destroy(phantom.gameObject);
				}
			}
			
			_activePhantoms = null;
		}
	}
}
