/*
 * Moves a SkeeBall ball through its flight states: launch up the lane, jump, flight, landing and
 * reset. Init caches the game manager, global gravity, the start position and the squared distance
 * to the gravity-enable trigger, and must run before any other member. LaunchBall sets speed and
 * jump values from the launcher's charge, while Update spins the ball and shrinks it as it nears
 * the trigger and LateUpdate keeps its speed from falling. Touching the trigger starts a coroutine
 * that raises the vertical velocity, then ramps global gravity up from zero while easing
 * Time.timeScale. A collision in flight marks landing, and any other trigger scores the ball once.
 */
using UnityEngine;
using System.Collections;

namespace MiniGames.SkeeBall
{
	public class SkeeBall_GameBall : MonoBehaviour
	{
		public enum EBallState
		{
			Aiming = 0,
			Launched = 1,
			Jumping = 2,
			InAir = 3,
			Landed = 4,
			Reseting = 5
		}

		public Rigidbody rBody;
		public MeshRenderer mRenderer;
		public Collider mCollider;

		/// <summary>
		/// The lighter mass is set at launch and the heavier one on landing.
		/// </summary>
		public float launchingMass = 0.8f;
		public float landingMass = 1f;
		public float launchSpeedMutiplier = 3f;

		/// <summary>
		/// Charge chooses the target vertical velocity between these values.
		/// </summary>
		public float maxJumpY = 12f;
		public float minJumpY = 5f;

		/// <summary>
		/// Stronger charge picks a shorter jump: full charge uses minJumpTime.
		/// </summary>
		public float maxJumpTime = 0.4f;
		public float minJumpTime = 0.2f;

		public float minimumLaunchVelocity = 2.5f;
		public float maximumLaunchVelocity = 6f;

		public float startScale = 1f;
		public float endScale = 0.7f;

		/// <summary>
		/// Halved at Init; with doCam and the default 0.5, the time scale eases from 1 to 0.75
		/// during the jump, then from 0.75 to 0.5 during the gravity ramp.
		/// </summary>
		public float slowMotionTime = 0.5f;

		/// <summary>
		/// Time scale reached during the gravity ramp when doCam is off.
		/// </summary>
		public float jumpTimeScale = 1.65f;

		public float launchDistanceScaler
		{
			get; set;
		}

		/// <summary>
		/// Global Physics.gravity saved at Init; the jump zeroes the global value and then restores
		/// it from here.
		/// </summary>
		public Vector3 gravityHolder
		{
			get; set;
		}

		public Transform mTransform
		{
			get; set;
		}

		public EBallState ballState
		{
			get; set;
		}

		float _adjustedLaunchVelocity;
		float _jumpTime;
		float _startJumpY;
		float _endJumpY;
		float _chargeScaler;
		float _launchDistance;
		float _launchVelocity;

		float _halfSlowMotionTime;

		Vector3 _startPosition;
		Vector3 _jumpPosition;
		Vector3 _jumpVelocity;

		SkeeBall_GameManager _gameManager;

		// Use this for initialization
		public void Init()
		{
			_gameManager = MiniGameBase<SkeeBall_GameManager, SkeeBall_ChartData>.instance;

			gravityHolder = Physics.gravity;
			rBody.isKinematic = true;
			mTransform = transform;

			_startPosition = mTransform.position;
			_jumpPosition = _gameManager.triggerGravityEnable.transform.position;
			// Kept squared so Update can compare it with the remaining squared distance without
			// square roots.
			_launchDistance = (_startPosition - _jumpPosition).sqrMagnitude;

			_halfSlowMotionTime = slowMotionTime / 2f;

		}

		// Update is called once per frame
		void Update()
		{
			if (_gameManager.gameState != SkeeBall_GameManager.EgameState.gameRunning)
			{
				return;
			}

			if (ballState == EBallState.Launched || ballState == EBallState.InAir || ballState == EBallState.Jumping)
			{
				// Spins the ball about its own centre on the axis perpendicular to its velocity
				// and up, by three times its speed each frame.
				mTransform.RotateAround(mTransform.position, Vector3.Cross(rBody.velocity.normalized, Vector3.up), -rBody.velocity.magnitude * 3f);
				if (ballState == EBallState.Launched)
				{
					// Example: a launch distance of 4 units gives 16; with 2 units left, (16 - 4)
					// / 16 = 0.75, and a scale of 1 to 0.7 gives 0.775. Lerp clamps the result, so
					// values outside 0 to 1 stay within the scale range.
					launchDistanceScaler = (_launchDistance - (_jumpPosition - mTransform.position).sqrMagnitude) / _launchDistance;
					mTransform.localScale = Mathf.Lerp(startScale, endScale, launchDistanceScaler) * Vector3.one;
				}
			}
			else if (ballState == EBallState.Landed)
			{
				// prevents the ball from stopping at the back of the field
				if (rBody.IsSleeping())
				{
					// The push runs along the ball's local right axis, with its sign taken from
					// the sign of the ball's x position.
					rBody.AddForce(mTransform.position.x > 0 ? mTransform.right : -mTransform.right);
				}
			}

		}

		void LateUpdate()
		{
			if (ballState == EBallState.Launched)
			{
				// While launched, speed is held at or above the adjusted launch speed and the
				// direction is kept.
				if (rBody.velocity.magnitude < _adjustedLaunchVelocity)
				{
					rBody.velocity = _adjustedLaunchVelocity * rBody.velocity.normalized;
				}
			}
		}

		public void Reset()
		{
			// Reactivates the ball and leaves it kinematic without gravity until the next
			// LaunchBall.
			this.gameObject.SetActive(true);

			mTransform.position = _startPosition;
			mTransform.rotation = Quaternion.identity;

			mTransform.localScale = Vector3.one * startScale;
			rBody.isKinematic = true;
			rBody.useGravity = false;
		}

		public void LaunchBall()
		{
			// Board collisions are ignored from launch until the end of the jump coroutine.
			Physics.IgnoreCollision(_gameManager.gameBoardCollider, mCollider);

			// Charge is treated as a 0 to 100 percentage. Example: 50 gives 0.5, so launch
			// velocity is 4.25, adjusted velocity 12.75, end jump Y 8.5 and jump time 0.3.
			_chargeScaler = _gameManager.launcher.chargeAmmount / 100f;

			rBody.isKinematic = false;
			rBody.mass = launchingMass;

			_launchVelocity = Mathf.Lerp(minimumLaunchVelocity, maximumLaunchVelocity, _chargeScaler);
			_adjustedLaunchVelocity = _launchVelocity * launchSpeedMutiplier;
			rBody.velocity = _adjustedLaunchVelocity * _gameManager.launcher.transform.forward;

			_endJumpY = Mathf.Lerp(minJumpY, maxJumpY, _chargeScaler);
			_jumpTime = Mathf.Lerp(maxJumpTime, minJumpTime, _chargeScaler);

			launchDistanceScaler = 0f;

			SkeeBall_Audio.PlayLaunch();
			SkeeBall_Audio.PlayRoll();


			ballState = EBallState.Launched;
		}

		void OnCollisionEnter(Collision other)
		{
			SkeeBall_Audio.PlayImp(other.collider);
			// Only the first collision while InAir counts as landing; it enables the 10-point
			// trigger and switches to the landing mass.
			if (ballState == EBallState.InAir)
			{
				ballState = EBallState.Landed;
				_gameManager.triggerPoints10.gameObject.SetActive(true);
				rBody.mass = landingMass;
			}

		}

		void OnTriggerEnter(Collider other)
		{
			if (other == _gameManager.triggerGravityEnable)
			{
				// The trigger is deactivated at once so the jump starts only once per pass.
				_gameManager.triggerGravityEnable.gameObject.SetActive(false);
				StartCoroutine(jump());
				SkeeBall_Audio.PlayImp(other);
			}
			else if (ballState != EBallState.Reseting)
			{
				// Reseting blocks further scoring, so only the first scoring trigger counts; the
				// flag tells ScoreIt whether the ball had not yet landed.
				SkeeBall_Audio.PlayHoleImp();

				_gameManager.ScoreIt(other, ballState == EBallState.InAir);
				ballState = EBallState.Reseting;
				
				// Restores normal speed after the jump's time-scale changes.
				Time.timeScale = 1f;
			}
			// Runs for every trigger, including the gravity trigger.
			SkeeBall_Audio.StopRoll();
		}

		IEnumerator jump()
		{
			ballState = EBallState.Jumping;

			SkeeBall_Audio.StopRoll();

			mTransform.localScale = endScale * Vector3.one;
			// Drops speed from the adjusted launch velocity back to the base launch velocity
			// before the jump.
			rBody.velocity = _launchVelocity * rBody.velocity.normalized;

			_jumpVelocity = rBody.velocity;
			_startJumpY = _jumpVelocity.y;
			float timer = 0f;
			// Timer grows by deltaTime over _jumpTime, so each phase lasts about _jumpTime of
			// scaled time; paused frames add nothing.
			while (timer < 1f)
			{
				if (_gameManager.gameState == SkeeBall_GameManager.EgameState.gameRunning)
				{
					// The vertical part rises toward _endJumpY while total speed climbs back
					// toward the adjusted launch velocity.
					_jumpVelocity.y = Mathf.Lerp(_startJumpY, _endJumpY, timer);
					rBody.velocity = _jumpVelocity.normalized * Mathf.Lerp(_launchVelocity, _adjustedLaunchVelocity, timer);

					if (_gameManager.doCam)
					{
						Time.timeScale = Mathf.Lerp(1f, 1f - _halfSlowMotionTime, timer);
					}
				}
				yield return null;
				timer += GetPausableDeltaTime() / _jumpTime;

			}

			_jumpVelocity.y = _endJumpY;
			rBody.velocity = _jumpVelocity;

			// Gravity is global, so zeroing and ramping it affects every rigidbody until the saved
			// value is restored.
			Physics.gravity = Vector3.zero;
			rBody.useGravity = true;

			timer = 0f;
			while (timer < 1f)
			{
				if (_gameManager.gameState == SkeeBall_GameManager.EgameState.gameRunning)
				{
					Physics.gravity = Vector3.Lerp(Vector3.zero, gravityHolder, timer);

					if (_gameManager.doCam)
					{
						Time.timeScale = Mathf.Lerp(1f - _halfSlowMotionTime, slowMotionTime, timer);
					}
					else
					{
						Time.timeScale = Mathf.Lerp(1f, jumpTimeScale, timer);
					}
				}
				yield return null;
				timer += GetPausableDeltaTime() / _jumpTime;
			}

			Physics.gravity = gravityHolder;
			// Collision with the board is switched back on and the ball is now in flight.
			Physics.IgnoreCollision(mCollider, _gameManager.gameBoardCollider, false);
			ballState = EBallState.InAir;
		}

		float GetPausableDeltaTime()
		{
			// Returns zero while paused so the jump coroutine's timers stop advancing.
			return (_gameManager.gameState == SkeeBall_GameManager.EgameState.gamePaused) ? 0f : Time.deltaTime;
		}
	}
}
