/*
 * Runs the main hall boss as a small state machine. SetupEnemy moves it to its spawn parent and
 * starts DropInAndAttack, which plays the entry and landing impact before switching to Attacking.
 * While attacking, Update walks it toward the target and, within attackDistance, starts
 * AttackThenReset: hit the player, hop to a random position, then resume. Each OnEnemyDefeated
 * costs one of bossHealth lives, and the boss retreats until the last one, when it disables
 * itself. The coroutines re-check _state after each wait, so a hit in between cancels the
 * remaining steps.
 */
namespace MiniGames.PhantomPhrenzy
{
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine;

	public class MainHallBoss : Enemy
	{
		public enum MainHallBossState
		{
			Idle,
			DroppingIn,
			Attacking,
			AttackReset,
			Retreating
		}

		public int bossHealth;
		public Transform _startPos;
		public Transform _spawnParent;
		public List<Transform> hopToPositions;

		public GameObject groundImpactLargeFx;
		public GameObject groundImpactSmallFx;

		public float attackDistance = 1.5f;
		public float shakeDuration = 2f;
		public float shakeLargeIntensity = 0.1f;
		public float shakeSmallIntensity = 0.03f;
		public AnimationCurve shakeCurve;

		private MainHallBossState _state;

		/// <summary>
		/// Counts lives separately from the base Health that EnemyManager checks.
		/// </summary>
		private int _currentHealth;
		/// <summary>
		/// Captured in Start so that speed bonuses added at each spawn can be undone on retreat and
		/// restart.
		/// </summary>
		private float _savedMaxSpeed;

		private Transform _hopToTarget;
		private Transform _savedTarget;

		private bool _inAttackMotion;

		public override void OnGameRestart()
		{
			// Kills any hop tween still moving the boss.
			this.transform.DOKill(false);
			_inAttackMotion = false;
			this.gameObject.SetActive(true);
			_animator.SetTrigger("Reset");
			_currentHealth = bossHealth;
			_state = MainHallBossState.Idle;
			this.transform.localPosition = _startPos.position;
			maxSpeed = _savedMaxSpeed;
			ClearGestures();
		}

		protected override void Start()
		{
			base.Start();

			_savedMaxSpeed = maxSpeed;
			_state = MainHallBossState.Idle;

			_currentHealth = bossHealth;
		}

		protected override void Update()
		{
			Vector3 faceTo = Vector3.back;
			if (_state == MainHallBossState.Attacking)
			{
				// _inAttackMotion stops movement and stops a new AttackThenReset from starting
				// every frame while a swing is under way.
				if (!_inAttackMotion)
				{
					MoveTowardsTarget();

					if (Vector3.Distance(transform.position, Target.position) <= attackDistance)
					{
						StartCoroutine(AttackThenReset());
					}
				}

				faceTo = Target.position - transform.position;
				faceTo.y = 0f;
			}
			else if (_state == MainHallBossState.AttackReset)
			{
				faceTo = Target.position - transform.position;
				faceTo.y = 0f;
			}

			if (_lookAtTarget)
			{
				// work around mirrored gfx forward
				phantomGfx.forward = -_lookAtTarget.forward;
			}
		}

		public override void SetupEnemy(Transform inTarget, GestureManager inGestureManager, Transform inGameCamera, List<GestureTypes> inPreSetGestures = null)
		{
			base.SetupEnemy(inTarget, inGestureManager, inGameCamera, inPreSetGestures);
			PickSpawnPoint(_spawnParent);

			StartCoroutine(DropInAndAttack());
		}

		void SetAttacking()
		{
			// left or right
			float side = this.transform.position.x > _target.position.x ? 0f : 1f;
			_animator.SetFloat("Side", side);

			// Check that player is not dead (Tutorial has enemies walking but not a lot of tweens run)
			if (_target != null)
			{
				// Walking audio plays only while the player still has health.
				PhrenzyPlayer player = _target.GetComponentInParent<PhrenzyPlayer>();
				if (player.Health > 0)
				{
					// Play walking
					PhrenzyAudio.PlayMinibossWalk();
				}
			}
			
			_state = MainHallBossState.Attacking;
		}

		IEnumerator DropInAndAttack()
		{
			_state = MainHallBossState.Idle;
			// Waits one frame before the entry animation begins.
			yield return null;

			// Play entering sound 
			PhrenzyAudio.PlayMinibossEnter();

			_animator.SetTrigger("Enter");
			_state = MainHallBossState.DroppingIn;

			// The Enter trigger, the landing impact and the switch to attacking are spaced over
			// 0.425 s plus 0.575 s, 1.0 s in total. Activate is only called once the boss starts
			// attacking.
			float dropInTime = 0.425f;
			yield return new WaitForSeconds(dropInTime);

			GroundImpactLarge();

			float impactTime = 0.575f;
			yield return new WaitForSeconds(impactTime);

			SetAttacking();
			Activate();
		}

		IEnumerator AttackThenReset()
		{
			_animator.SetTrigger("HitPlayer");
			_inAttackMotion = true;

			float hitTime = 0.45f;
			yield return new WaitForSeconds(hitTime);

			// If a hit arrived during the 0.45 s swing, the state is now Retreating, and the
			// damage and hop are skipped.
			if (_state == MainHallBossState.Attacking)
			{
				PhrenzyPlayer player = _target.GetComponentInParent<PhrenzyPlayer>();
				if (player)
				{
					player.HitByEnemy(this);
				}

				// Stop playing walking sounds
				PhrenzyAudio.StopMinibossWalk();

				// Play hitting player for miniboss
				PhrenzyAudio.PlayMinibossAttack();

				_inAttackMotion = false;
				_state = MainHallBossState.AttackReset;

				float resetTime = 0.4f;
				yield return new WaitForSeconds(resetTime);

				if (_state == MainHallBossState.AttackReset)
				{
					// Play jumping
					PhrenzyAudio.PlayMinibossJump();

					// hopToPositions must be non-empty.
					_hopToTarget = hopToPositions[Random.Range(0, hopToPositions.Count)];
					transform.DOMove(_hopToTarget.position, 0.7f);

					// The impact fires at 0.675 s, just before the 0.7 s DOMove tween ends, and
					// attacking resumes 0.225 s later.
					float hopTime = 0.675f;
					yield return new WaitForSeconds(hopTime);

					GroundImpactSmall();

					float impactTime = 0.225f;
					yield return new WaitForSeconds(impactTime);

					if (_state == MainHallBossState.AttackReset)
					{
						SetAttacking();
					}
				}
			}
		}

		IEnumerator HitThenRetreat()
		{
			_inAttackMotion = false;
			_animator.SetTrigger("Hit");
			// Leaving Attacking stops movement in Update, and any pending AttackThenReset fails
			// its state checks.
			_state = MainHallBossState.Retreating;

			// Stop playing walking sounds
			PhrenzyAudio.StopMinibossWalk();

			yield return new WaitForSeconds(1.5f);

			_state = MainHallBossState.Idle;
			// After 1.5 s the boss returns to its start position with its saved speed and stays
			// Idle until SetupEnemy is called again.
			transform.localPosition = _startPos.position;
			maxSpeed = _savedMaxSpeed;
		}


		public override void OnEnemyDefeated()
		{
			// Example with bossHealth 3: the first two defeats retreat, and the third calls Death.
			_currentHealth--;
			if (_currentHealth <= 0)
			{
				Death();
			}
			else
			{
				// Play exit - same as death without a lot of flower fx and special sounds
				PhrenzyAudio.PlayMinibossExit();

				Hit();
			}
		}

		private void Hit()
		{
			StartCoroutine(HitThenRetreat());
		}

		private void Death()
		{
			// Stop playing walking sounds
			PhrenzyAudio.StopMinibossWalk();

			GameObject fx = Instantiate(explosionFxPrefab);
			// Parented to the boss's parent, so the effect stays visible after the boss object is
			// deactivated.
			fx.transform.parent = this.transform.parent;
			if (deathFxPosition != null)
            {
				fx.transform.position = deathFxPosition.position;
            }
            else
            {
				fx.transform.position = phantomGfx.position;
			}

			ClearGestures();
			this.gameObject.SetActive(false);
		}

		private void GroundImpactLarge()
		{
			// Turning the effect off and back on at the new position restarts it.
			groundImpactLargeFx.SetActive(false);
			groundImpactLargeFx.transform.position = transform.position;

			GameObject cameraObject = MiniGameBase<PhrenzyGame, PhrenzyData>.instance.gameCam.gameObject;
			ObjectShaker.Shake(cameraObject, shakeDuration, shakeLargeIntensity, Vector3.zero, shakeCurve);
			groundImpactLargeFx.SetActive(true);
		}

		private void GroundImpactSmall()
		{
			// Same restart as the large impact, with the smaller shake intensity.
			groundImpactSmallFx.SetActive(false);
			groundImpactSmallFx.transform.position = transform.position;

			GameObject cameraObject = MiniGameBase<PhrenzyGame, PhrenzyData>.instance.gameCam.gameObject;
			ObjectShaker.Shake(cameraObject, shakeDuration, shakeSmallIntensity, Vector3.zero, shakeCurve);
			groundImpactSmallFx.SetActive(true);
		}
	}
}
