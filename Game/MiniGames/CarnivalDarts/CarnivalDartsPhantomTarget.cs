/*
 * Phantom target that may attack: each spawn picks a random x in _attackXRange, and the first time
 * the phantom passes within 0.25 of it while the manager allows attacks, one roll against
 * phantomAttackProbability decides whether it attacks. An attack detaches it from its spawner and
 * parent and flies it along a fixed path; reaching the end reports it to the manager and despawns
 * it. If gameplay ends mid-flight it stops and idles, and then despawns on the next gameplay
 * reset. Hits award regPhantomValue points and despawn it after one second.
 */
namespace MiniGames.CarnivalDarts
{
	using UnityEngine;

	using DG.Tweening;

	public class CarnivalDartsPhantomTarget : CarnivalDartsSpawnedTarget
	{
        private const string ANIMCONTROLLER_TRIGGER_IDLE = "Idle";
		private const string ANIMCONTROLLER_TRIGGER_ATTACK = "Attack";

		[SerializeField]
		private Transform _phantomBody;
		[SerializeField]
		private GameObject _fxObject;
		[SerializeField]
		private UILabel _pointLabel;
		[SerializeField]
		private Vector2 _attackXRange;
		[SerializeField]
		private Animator _animator;

		/// <summary>
		/// Allows one attack attempt per spawn; cleared after the roll or on despawn.
		/// </summary>
		private bool _willTryAttack;
		private bool _isAttacking;
		/// <summary>
		/// World x position where the single attack roll happens, chosen anew in each Init.
		/// </summary>
		private float _tryAttackXPos;
		
		private int _pointValue;

		public override void Init(CarnivalDartsTargetSpawner inSpawner) {
			base.Init(inSpawner);

			_animator.SetTrigger(ANIMCONTROLLER_TRIGGER_IDLE);

			_fxObject.SetActive(false);
			_phantomBody.localScale = Vector3.one;
            _pointValue = MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.regPhantomValue;
            _pointLabel.text = "+ " + _pointValue.ToString();

			_isAttacking = false;

			_willTryAttack = true;
			_tryAttackXPos = Random.Range(_attackXRange.x, _attackXRange.y);
		}
		
		public override void OnHit(Vector3 inHitPos) {
			_fxObject.SetActive(true);
			_phantomBody.DOScale(0f, 0.15f);
			
			_actualDespawnDelay = 1f;
			
			CarnivalDartsAudio.PlayPopPhantom();

			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPointsEarned(_pointValue);
			
			base.OnHit(inHitPos);
		}

		public override void Despawn() {
			// Kills any running attack path tween so that a despawned instance stops moving.
			transform.DOKill();
			
			_willTryAttack = false;
			
			base.Despawn();
			
			// Only an attacking phantom has subscribed to OnGameplayEnded and been reported
			// through ReportPhantomAttacking, so only it unsubscribes and reports here.
			if (_isAttacking) {
				MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayEnded -= OnGameplayEnded;
				MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportAttackingPhantomDespawned();
			}
		}

		private void Update() {
			if (_willTryAttack) {
				// Example: with a target x of 2.0, the check passes once x is between 1.75 and
				// 2.25. While PhantomCanAttack is false the attempt is not used up and is retried
				// each frame.
				if (Mathf.Abs(transform.position.x - _tryAttackXPos) <= 0.25f 
					&& MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.PhantomCanAttack)
				{
					// Random.value lies in [0, 1], so a probability of 0.3 attacks about 30% of
					// the time. A failed roll still ends the attempt below.
					if (Random.value <= MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.data.phantomAttackProbability) {
						CarnivalDartsAudio.PlayPhantomDescends();
						Attack();
					}
					
					_willTryAttack = false;
				}
			}
		}

		private void Attack() {
			_isAttacking = true;
			
			_animator.SetTrigger(ANIMCONTROLLER_TRIGGER_ATTACK);
			
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPhantomAttacking();
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayEnded += OnGameplayEnded;
			
			// Passing true also unparents, so the world-space path below is not carried along by
			// the old parent.
			DisconnectFromSpawner(true);
			
			// SetSpeedBased turns 2.5 into a speed in units per second, so the flight time grows
			// with path length.
			transform.DOPath(CreateAttackPath(), 2.5f, PathType.CatmullRom, PathMode.Full3D)
				.SetSpeedBased()
				.SetEase(Ease.Linear)
				.OnComplete(delegate () { OnReachedPlayer(); });
		}

		/// <summary>
		/// The attack is frozen instead of finished; the subscription to OnGameplayReset makes the
		/// phantom despawn when gameplay is reset.
		/// </summary>
		private void OnGameplayEnded() {
			transform.DOKill();
            _animator.SetTrigger(ANIMCONTROLLER_TRIGGER_IDLE);
            MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayEnded -= OnGameplayEnded;
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset += OnGameplayReset;
		}

		private void OnGameplayReset() {
			Despawn();
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayReset -= OnGameplayReset;
		}

		private void OnReachedPlayer() {
			CarnivalDartsAudio.PlayPhantomEat();
			CarnivalDartsAudio.PlayEatGrowl();
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.OnGameplayEnded -= OnGameplayEnded;
			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ReportPhantomReachedPlayer();

			Despawn();
		}

		/// <summary>
		/// Builds ten Catmull-Rom points at the current x: starting at the current position, the
		/// path alternates between the current height and y = 7.5 while z runs from -18.1 to -5,
		/// and it ends at (x, 6, 5.25).
		/// </summary>
		private Vector3[] CreateAttackPath() {
			Vector3[] outPath = new Vector3[10];

			float x = transform.position.x;
			float y = transform.position.y;
			float y2 = 7.5f;

			outPath[0] = transform.position;
			outPath[1] = new Vector3(x, y, -18.1f);
			outPath[2] = new Vector3(x, y2, -16.75f);
			outPath[3] = new Vector3(x, y2, -14.35f);
			outPath[4] = new Vector3(x, y, -13.6f);
			outPath[5] = new Vector3(x, y, -9.7f);
			outPath[6] = new Vector3(x, y2, -8.9f);
			outPath[7] = new Vector3(x, y2, -6.2f);
			outPath[8] = new Vector3(x, y, -5f);
			outPath[9] = new Vector3(x, 6f, 5.25f);

			return outPath;
		}
	}
}
