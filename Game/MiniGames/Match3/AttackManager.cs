/*
 * Runs the player's side of each turn as a four-state machine that Update drives only after
 * SetupAttackManager has run. In Idle it switches the avatar's attack-ready pose by chain length.
 * After OnChainCompleted, tiles handed in through AddTileToAttack and AddHeartTile fly toward the
 * avatar during BuildUp. Once OnChainConsumed has picked the attack type and started its
 * animation, and every tile has arrived, the state becomes Attack. Calls from the avatar's
 * animation then deal damage through OnPlayerAttack, directly or via the super and mega
 * coroutines, and OnAttackDone starts the counter-attack, which returns to Idle through
 * OnCounterAttackDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MiniGames.Match3
{
	public class AttackManager : MonoBehaviour
	{
		[Header("Jumpinator")]
		public Animation playerHeightAnimation;
		public AnimationCurve shakeCurve;
		[Header("Attack Effect Values")]
		public float shakeIntensityScale = 0.15f;
		public float shakeTime = 0.5f;
		public GameObject poundAttackBigFX;
		public GameObject poundAttackSmallFX;
		public GameObject lightningAttackFX;
		public GameObject superAttackBurst;
		public GameObject playerHitByStandardFX;
		public GameObject playerHitByHeavyFX;
		public GameObject playerHitBySpikyFX;
		public GameObject megaBoomseedFX;

		[Header("Player Attack Values")]
		public float baseDamagePerTile;
		public float megaMultiplier = 4.0f;
		public float minMegaAttackDamage = 100.0f;
		public float heartChanceBoostPerComboLevel = 0.03f;
		[System.Serializable]
		public class ComboValues
		{
			public int threshold;
			public float multiplier;
		}
		/// <summary>
		/// Thresholds are read in array order, and the last entry whose threshold is met wins for
		/// both the multiplier and the combo level. For example, thresholds 5, 8 and 12 give 9
		/// tiles combo level 2 and the second entry's multiplier.
		/// </summary>
		public ComboValues[] comboValues;

		private Match3GameManager _game;
		private bool _setup;

		public enum AttackState
		{
			Idle,
			BuildUp,
			Attack,
			CounterAttack,
		}
		/// <summary>
		/// Only OnCounterAttackDone and CleanUp put the state back to Idle.
		/// </summary>
		private AttackState _attackState;

		private Chainer _chain;
		private ActorBase _playerAvatar;
		private WaveManager _waveManager;
		private List<BoardTile> tiles;
		private BoardTile heartTile;
		private bool _chainCosumed;
		private Animator _avatarAnimator;

		private float _attackIntensity;
		/// <summary>
		/// -1 matches no real count, so the next Idle frame always reapplies the Idle_Attack flag.
		/// </summary>
		private int _lastChainLength;

		private PlayerAttackType _currentAttackType;

		private void Start()
		{
			_setup = false;
			_attackState = AttackState.Idle;
			_lastChainLength = -1;
			tiles = new List<BoardTile>();
		}

		private void Update()
		{
			if(!_setup)
			{
				return;
			}

			switch(_attackState)
			{
				case AttackState.Idle:
					UpdateIdle();
				break;

				case AttackState.BuildUp:
					UpdateBuildUp();
				break;

				case AttackState.Attack:
					UpdateAttack();
				break;

				case AttackState.CounterAttack:
					UpdateCounterAttack();
				break;
			}
		}

		/// <summary>
		/// Sets Idle_Attack only on frames where the live chain length changes; chains of 3 or more
		/// tiles turn the pose on.
		/// </summary>
		private void UpdateIdle()
		{
			int currentCount = _game.chainer.chain.Count;
			if(currentCount != _lastChainLength)
			{
				bool on = false;
				if(_game.chainer.chain.Count > 2)
				{
					on = true;
				}
				if(_avatarAnimator)				{
					_avatarAnimator.SetBool("Idle_Attack", on);
				}
			}
			_lastChainLength = currentCount;
		}

		/// <summary>
		/// MoveTowards returns true while a tile is still travelling. Each tile is deactivated as
		/// it arrives, and the activeSelf check lets its collect sound play on the first arrival
		/// frame only. The attack waits until every tile has arrived, OnChainConsumed has set
		/// _chainCosumed, and the heart tile has been collected and cleared.
		/// </summary>
		private void UpdateBuildUp()
		{
			Vector3 target = _game.AvatarAttractPoint.position;
			bool doAttack = true;
			for(int i = 0; i < tiles.Count; ++i)
			{
				if(tiles[i].MoveTowards(target, 30.0f, 2.5f))
				{
					doAttack = false;
				}
				else
				{
					// Only play sfx if gameobject is not already inactive
					if (tiles[i].gameObject.activeSelf)
					{
						if (tiles[i].IsPowerUpType())
						{
							Match3Audio.PlayTilePowerupCollected();
						}
						else
						{
							Match3Audio.PlayTileCollected();
						}								
					}

					tiles[i].gameObject.SetActive(false);
				}
			}
			if(heartTile != null)
			{
				if(heartTile.MoveTowards(target, 30.0f, 2.5f))
				{
					doAttack = false;
				}
				else
				{
					_game.OnHeartCollected();
					Match3Audio.PlayTilePowerupCollected();
					Destroy(heartTile.gameObject);
					heartTile = null;
				}
			}
			if(doAttack && _chainCosumed && heartTile == null)
			{
				DoAttack();
			}
		}

		private void DoAttack()
		{
			_attackState = AttackState.Attack;

			HidePlayerHitFX();
		}

		private void UpdateAttack()
		{
			
		}

		//////////////////////////USED BY PLAYER ACTOR ANIM///////////////////////////////////
		public void OnPlayerAttack()
		{
			// The count is read before the tiles are destroyed, because the damage depends on it.
			int count = tiles.Count;
			float damage = CalculateDamage(count);
			if(_waveManager)
			{
				_waveManager.AttackWave(damage, _currentAttackType);
			}
			for(int i = 0; i < tiles.Count; ++i)
			{
				Destroy(tiles[i].gameObject);
			}
			tiles.Clear();
			if(_avatarAnimator)
			{
				_avatarAnimator.SetBool("Idle_Attack", false);
			}
			// The meter is cleared only after CalculateDamage has read PlayerPoweredUp for the
			// mega bonus.
			if(_game.PlayerPoweredUp)
			{
				_game.ClearPowerUpMeter();
			}
		}

		//////////////////////////USED BY PLAYER ACTOR ANIM///////////////////////////////////
		public void OnPlayerAttackSuper()
		{
			StartCoroutine(SuperAttackFXSequence());
		}

		//////////////////////////USED BY PLAYER ACTOR ANIM///////////////////////////////////
		public void OnPlayerAttackMega()
		{
			StartCoroutine(MegaAttackFXSequence());
		}

		private IEnumerator SuperAttackFXSequence()
		{
			// Switching the object off and on again gives it a fresh activation even if it is
			// still active from an earlier attack.
			superAttackBurst.SetActive(false);
			superAttackBurst.SetActive(true);

			Match3Audio.PlayPlayerAttackSuperWindBlast();

			// The two waits put the damage about 0.28 seconds after the animation call.
			yield return new WaitForSeconds(0.08f);

			Match3AttackSuperSMB superAttack = _game.avatarAnimator.GetBehaviour<Match3AttackSuperSMB>();
			if(superAttack != null)
			{
				superAttack.DisableTrails();
			}

			yield return new WaitForSeconds(0.2f);

			OnPlayerAttack();
		}

		private IEnumerator MegaAttackFXSequence()
		{
			if(megaBoomseedFX)
			{
				megaBoomseedFX.SetActive(true);
			}
			if(_avatarAnimator)
			{
				_avatarAnimator.SetBool("Idle_Attack", false);
			}
			// Damage lands 1.25 seconds in, and the boomseed effect stays visible for 2 more
			// seconds.
			yield return new WaitForSeconds(1.25f);
			OnPlayerAttack();
			yield return new WaitForSeconds(2.0f);
			if(megaBoomseedFX)
			{
				megaBoomseedFX.SetActive(false);
			}
		}

		//////////////////////////USED BY PLAYER ACTOR ANIM///////////////////////////////////
		public void OnAttackDone()
		{
			_currentAttackType = PlayerAttackType.None;
			DoCounterAttack();
		}
		/////////////////////////////////////////////////////////////////////////////////////

		public void PlayerHit()
		{
			if(_avatarAnimator)
			{
				_avatarAnimator.SetTrigger("Hurt");
			}
		} 

		private void DoCounterAttack()
		{
			_attackState = AttackState.CounterAttack;

			// If the wave is cleared and another one spawns, the player gets the next turn at
			// once. If no wave spawns, the game is told the phantoms are defeated and the state
			// stays CounterAttack. Otherwise the wave attacks, and OnCounterAttackDone is expected
			// later.
			if(_waveManager.IsWaveFinished())
			{
				if(_waveManager.SpawnNextWave())
				{
					OnCounterAttackDone();
				}
				else
				{
					_game.OnPhantomsDefeated();
				}
			}
			else
			{
				_waveManager.DoWaveAttack();
			}
		}

		private void UpdateCounterAttack()
		{

		}

		//////////////////////////USED BY PLAYER ACTOR ANIM///////////////////////////////////
		public void OnCounterAttackDone()
		{
			_attackState = AttackState.Idle;
			_game.gameBoard.OnAttacksDone();
		}
		/////////////////////////////////////////////////////////////////////////////////////

		public PlayerAttackType GetPlayerAttackTypeFromComboLevel(int inTileCount)
		{
			PlayerAttackType attackType = PlayerAttackType.Basic;

			// Super needs the combo level to reach comboValues.Length, which means the last
			// threshold entry is met. A powered-up player always gets Mega, whatever the combo.
			int comboLevel = GetComboLevel(inTileCount);

			if(comboLevel >= comboValues.Length)
			{
				attackType = PlayerAttackType.Super;
			}

			if(_game.PlayerPoweredUp)
			{
				attackType = PlayerAttackType.Mega;
			}

			return attackType;
		}

		private void PlayAttackAnimation(PlayerAttackType inAttackType)
		{
			// A Basic attack picks its jump height from the combo level: 1 is medium, 2 is
			// highest, and any other level keeps the lowest jump. Super and Mega play no height
			// animation.
			int comboLevel = GetComboLevel(tiles.Count);

			string triggerName = "Basic Attack";
			string heightAnimationName = "Match3_Lowest_Jump";

			if(inAttackType == PlayerAttackType.Basic)
			{
				if(comboLevel == 1)
				{
					heightAnimationName = "Match3_Medium_Jump";
				}
				else if(comboLevel == 2)
				{
					heightAnimationName = "Match3_Highest_Jump";
				}

				Match3Audio.PlayPlayerAttackBasicJump();
			}
			else if(inAttackType == PlayerAttackType.Super)
			{
				triggerName = "Super Attack";
				heightAnimationName = null;

				Match3Audio.PlayPlayerAttackSuperJump();
			}
			else if(inAttackType == PlayerAttackType.Mega)
			{
				triggerName = "Mega Attack";
				heightAnimationName = null;

				Match3Audio.PlayMegaAttackForAvatar(_game.Avatar.info.defID);
			}

			// Combo level 2 gives intensity 3; GetAttackIntensity exposes this value to other
			// code.
			_attackIntensity = comboLevel + 1;
			_avatarAnimator.SetTrigger(triggerName);
			_lastChainLength = -1;

			if(heightAnimationName != null)
			{
				playerHeightAnimation.Play(heightAnimationName);
			}
		}

		public void PlayCelebrateAnimation()
		{
			if(_avatarAnimator)
			{
				_avatarAnimator.SetTrigger("Celebrate");
			}
		}

		public void PlayDeathAnimation()
		{
			if(_avatarAnimator)
			{
				_avatarAnimator.SetTrigger("Death");
			}
		}

		/// <summary>
		/// Example: 9 tiles, base 10, multiplier 2 gives 180. When powered up this becomes
		/// max(minMegaAttackDamage, 720), so 720 with the default settings. With no threshold met,
		/// the multiplier stays at 1.
		/// </summary>
		private float CalculateDamage(int inTileCount)
		{
			float multiplier = 1.0f;
			for(int i = 0; i < comboValues.Length; ++i)
			{
				if(inTileCount >= comboValues[i].threshold)
				{
					multiplier = comboValues[i].multiplier;
				}
			}

			float damage = inTileCount * baseDamagePerTile * multiplier;

			if(_game.PlayerPoweredUp)
			{
				// Make sure the mega attack at least has a minimum base damage
				// regardless of how many tiles matched
				damage = Mathf.Max(minMegaAttackDamage, damage * megaMultiplier);
			}

			return damage;
		}

		private int GetComboLevel(int inTileCount)
		{
			int comboLevel = 0;
			for(int i = 0; i < comboValues.Length; ++i)
			{
				if(inTileCount >= comboValues[i].threshold)
				{
					comboLevel = i + 1;
				}
			}

			return comboLevel;
		}

		public void SetupAttackManager()
		{
			// If the game instance is missing, the wave manager and animator stay unset, but
			// _setup is still turned on.
			_game = MiniGameBase<Match3GameManager, Match3Data>.instance;
			if(_game)
			{
				_waveManager = _game.waveManager;
				_avatarAnimator = _game.avatarAnimator;
			}
			_setup = true;
		}

		public void AddTileToAttack(BoardTile inTile)
		{
			// The tile is switched off board before UnChained, so it plays the detached sound
			// instead of the deselect sound.
			inTile.SwitchToOffBoardTile();
			inTile.UnChained();

			_game.gameBoard.OnTileUnChained(inTile);
			if(inTile.TileType == _game.PowerUpType)
			{
				_game.OnPlayerPowerUp(1);
			}

			// Awards 25 gems once, on the tile that lifts the combo into the top level. With
			// thresholds 5, 8 and 12, that is the 12th tile.
			int myComboLevel = GetComboLevel(tiles.Count);
			int myComboLevelAfter = GetComboLevel(tiles.Count + 1);

			if(myComboLevelAfter > myComboLevel)
			{
				if(myComboLevelAfter == comboValues.Length)
				{
					_game.AddEarnedGems(25, inTile.transform.position);
				}
			}

			tiles.Add(inTile);
		}

		public void AddHeartTile(BoardTile inTile)
		{
			if(heartTile != null)
			{
			}
			// Only PinkHeart tiles are accepted. The heart is kept apart from tiles, so it adds
			// neither damage nor combo level.
			if(inTile.TileType != BoardTileType.PinkHeart)
			{
				return;
			}

			inTile.SwitchToOffBoardTile();
			inTile.UnChained();

			_game.gameBoard.OnTileUnChained(inTile);

			heartTile = inTile;
		}

		public void OnChainCompleted()
		{
			_attackState = AttackState.BuildUp;
			_chainCosumed = false;
		}

		public void OnChainConsumed()
		{
			// Each combo level adds heartChanceBoostPerComboLevel; for example, level 2 at 0.03
			// gives a boost of 0.06. The attack type is chosen before the animation is triggered,
			// because PlayAttackAnimation switches on it.
			_game.gameBoard.HeartChanceBoost = GetComboLevel(tiles.Count) * heartChanceBoostPerComboLevel;
			_currentAttackType = GetPlayerAttackTypeFromComboLevel(tiles.Count);
			PlayAttackAnimation(_currentAttackType);
			_chainCosumed = true;
		}

		public float GetAttackIntensity()
		{
			return _attackIntensity;
		}

		/// <summary>
		/// Stops all state updates until SetupAttackManager runs again.
		/// </summary>
		public void CleanUp()
		{
			_setup = false;
			_attackState = AttackState.Idle;
			if(_avatarAnimator)
			{
				_avatarAnimator.SetTrigger("Reset");
			}
		}

		public void ShowPlayerHitFX(PhantomType inAttackPhantomType)
		{
			if(inAttackPhantomType == PhantomType.Standard)
			{
				if(playerHitByStandardFX)
				{
					playerHitByStandardFX.SetActive(true);
				}

				Match3Audio.PlayAvatarHitByStandard();
			}
			else if(inAttackPhantomType == PhantomType.Spiky)
			{
				if(playerHitBySpikyFX)
				{
					playerHitBySpikyFX.SetActive(true);
				}	
			}
			else if(inAttackPhantomType == PhantomType.Heavy)
			{
				if(playerHitByHeavyFX)
				{
					playerHitByHeavyFX.SetActive(true);
				}

				Match3Audio.PlayAvatarHitByHeavy();
			}
		}

		public void HidePlayerHitFX()
		{
			if(playerHitByStandardFX)
			{
				playerHitByStandardFX.SetActive(false);
			}
			if(playerHitBySpikyFX)
			{
				playerHitBySpikyFX.SetActive(false);
			}
			if(playerHitByHeavyFX)
			{
				playerHitByHeavyFX.SetActive(false);
			}
		}
	}
}
