using System;
using UnityEngine;

namespace MiniGames.Match3
{
	/// <summary>
	/// One enemy of a Match3 wave. WaveManager sets its attack settings and health from the
	/// wave's PhantomInfo, then SetupPhantom. Each player turn IncrementTurnCount counts down to
	/// its next attack; a charged phantom Attacks (the damage is summed on the game and applied
	/// by ShowPlayerAttacked); an uncharged one may throw a tile modifier on the board instead.
	/// </summary>
	public class EnemyPhantom : MonoBehaviour
	{
		public PhantomType phantomType;
		public Animator phantomAnimator;
		/// <summary>Seconds the wave waits for this phantom's attack animation before the hit shows.</summary>
		public float playerAttackedWaitTime = 1f;
		/// <summary>What this phantom throws on the board when it is not attacking; None for no board attack.</summary>
		public TileModifierType boardAttackModifier = TileModifierType.None;
		public float boardAttackChance = 0.25f;

		[NonSerialized] public int turnsPerAttack;
		[NonSerialized] public float attackDamageBase;
		[NonSerialized] public float attackDamageMaxBonus;
		[NonSerialized] public float startingHealth;
		[NonSerialized] public HealthBar _healthBar;

		private float _health;
		private int _turnsLeft;

		public float Health => _health;
		public int TurnsUntilAttack => _turnsLeft;

		/// <summary>
		/// Full health; the first attack comes after inStartingTurnCount turns of delay plus its
		/// normal turnsPerAttack.
		/// </summary>
		public void SetupPhantom(HealthBar inHealthBar, int inStartingTurnCount)
		{
			_healthBar = inHealthBar;
			_health = startingHealth;
			_turnsLeft = Mathf.Max(0, inStartingTurnCount) + Mathf.Max(1, turnsPerAttack);

			PhantomStandardFX standardFX = GetComponentInChildren<PhantomStandardFX>();
			if (standardFX != null)
				standardFX.SetupEffects(this);
			PhantomSpikyFX spikyFX = GetComponentInChildren<PhantomSpikyFX>();
			if (spikyFX != null)
				spikyFX.SetupEffects(this);
			PhantomHeavyFX heavyFX = GetComponentInChildren<PhantomHeavyFX>();
			if (heavyFX != null)
				heavyFX.SetupEffects(this);

			UpdateHealthBar();
		}

		public bool IsDead()
		{
			return _health <= 0f;
		}

		public void TakeDamage(float inDamage, PlayerAttackType inAttackType)
		{
			_health = Mathf.Max(0f, _health - inDamage);
			if (phantomAnimator != null)
				phantomAnimator.SetTrigger(IsDead() ? "Death" : "Hurt");
			UpdateHealthBar();
		}

		/// <summary>
		/// Counts one player turn; true when this phantom is charged and attacks this turn (its
		/// count then starts again from turnsPerAttack).
		/// </summary>
		public bool IncrementTurnCount()
		{
			if (IsDead())
				return false;
			_turnsLeft--;
			if (_turnsLeft > 0)
				return false;
			_turnsLeft = Mathf.Max(1, turnsPerAttack);
			return true;
		}

		/// <summary>
		/// Hits the player for the base damage plus up to the max bonus (the attack animation's
		/// events show the hit).
		/// </summary>
		public void Attack()
		{
			float damage = attackDamageBase + UnityEngine.Random.Range(0f, attackDamageMaxBonus);
			if (phantomAnimator != null)
				phantomAnimator.SetTrigger("Attack");
			Match3GameManager game = MiniGameBase<Match3GameManager, Match3Data>.instance;
			if (game != null)
				game.PlayerAccumulateDamage(damage);
		}

		/// <summary>
		/// An uncharged phantom may throw its tile modifier on the board; true when it did.
		/// </summary>
		public bool DoBoardAttack()
		{
			if (IsDead() || boardAttackModifier == TileModifierType.None || UnityEngine.Random.value >= boardAttackChance)
				return false;
			if (phantomAnimator != null)
				phantomAnimator.SetTrigger("AttackBoard");
			Match3GameManager game = MiniGameBase<Match3GameManager, Match3Data>.instance;
			if (game != null)
				game.OnBoardAttack(boardAttackModifier);
			return true;
		}

		/// <summary>
		/// Health as a fraction of the starting health, and the charge towards the next attack.
		/// </summary>
		public void UpdateHealthBar()
		{
			if (_healthBar == null)
				return;
			_healthBar.SetHealth(startingHealth > 0f ? _health / startingHealth : 0f);
			int total = Mathf.Max(1, turnsPerAttack);
			int charge = Mathf.Clamp(total - _turnsLeft, 0, total);
			_healthBar.SetPowerBar(charge, total, charge == total - 1);
		}
	}
}
