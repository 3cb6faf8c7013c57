/*
 * Drives one phantom enemy. SetupEnemy fills a queue of gestures that must be performed to defeat
 * it. PickSpawnPoint places the enemy and may hand it to a spawn path. Each Update moves it toward
 * its target and turns its graphics against the camera's forward. Touching an EnemyActivator
 * trigger enables physics and shows its icons, and only then does Attacked accept gestures. A
 * matched gesture removes the front of the queue and knocks the enemy back by setting a negative
 * speed, which acceleration climbs back from.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
	public class Enemy : MonoBehaviour
	{
		public EnemyType type;
		public Transform iconContainer;
		public Transform phantomGfx;
		public Transform deathFxPosition;
		public GameObject explosionFxPrefab;

		public GestureTypes[] gestures;
		public int minGestures;
		public int maxGestures;

		// exposed private because it's impossible to debug without this
		[SerializeField]
		private List<GestureTypes> _attackGestures;
		
		public float maxSpeed = 4;
		public float acceleration = 12;
		public float knockBackSpeed = -2f;
		public float knockBackAfterHittingPlayer = -4.5f;

		private Rigidbody _rb;
		private SphereCollider _collider;
		protected Animator _animator;

		protected Transform _target;

		private float totalSpriteWidth;

		private GestureManager gestureManager;
		private bool _activated;
		private float _currentSpeed;
		protected Transform _lookAtTarget;

		private bool _followingPath;

		/// <summary>
		/// Health is not a separate counter; it reaches zero once every queued gesture has been
		/// matched.
		/// </summary>
		public int Health { get { return _attackGestures.Count; } }
		public EnemyGestureUI gestureUI { get; set; }
		public bool Activated { get { return _activated; } }

		public Transform Target { get { return _target; } set { _target = value; } }
		/// <summary>
		/// _collider is only assigned here, on first read, so this works even before Start has run.
		/// </summary>
		public float Radius { get { if(_collider == null) { _collider = GetComponentInChildren<SphereCollider>(); } return _collider.radius; } }

		public List<GestureTypes> AttackGestures { get { return _attackGestures; } }

		protected virtual void Start ()
		{
			_rb = GetComponent<Rigidbody>();
			_animator = GetComponentInChildren<Animator>();
		}
		
		protected virtual void Update ()
		{
			MoveTowardsTarget();

			if(_lookAtTarget)
				phantomGfx.forward = -_lookAtTarget.forward;
		}

		private void OnDestroy()
		{
			PhrenzyAudio.StopPhntmFloat(transform);

			if(gestureUI)
				Destroy(gestureUI.gameObject);
		}
		
		protected void MoveTowardsTarget()
		{
			// Nothing moves while the tutorial is showing.
			if(MiniGameBase<PhrenzyGame, PhrenzyData>.instance.IsShowingTutorial) return;

			// While a spawn path is being followed, movement is left to the path.
			if(!_followingPath && _target != null)
			{
				// make sure we're not moving
				_rb.velocity = Vector3.zero;
				// A negative speed from a knockback makes MoveTowards step away from the target.
				// For example, after KnockBack sets -2, acceleration 12 brings the speed back to 0
				// in about 1/6 s, and it caps at 4 about 1/3 s later.
				_currentSpeed += acceleration * Time.deltaTime;
				_currentSpeed = Mathf.Min(_currentSpeed, maxSpeed);
				var pos = Vector3.MoveTowards(_rb.position, _target.position, _currentSpeed * Time.deltaTime);
				_rb.MovePosition(pos);
				transform.position = _rb.position;
			}
		}

		private void OnTriggerEnter (Collider other)
		{
			// if it was an activator trigger
			var a = other.gameObject.GetComponent<EnemyActivator>();
			if(a)
			{
				Activate();

			}
		}

		public void Activate()
		{
			// Turning off kinematic lets physics act on the body; the icons stay hidden until this
			// runs.
			_rb.isKinematic = false;
			iconContainer.gameObject.SetActive(true);
			_activated = true;
		}

		public virtual bool Attacked(GestureTypes inGesture)
		{
			var attacked = false;
			// Gestures must be matched strictly in order, so a wrong gesture changes nothing and
			// returns false.
			if(_activated && Health > 0)
			{
				if(_attackGestures[0] == inGesture)
				{
					_attackGestures.RemoveAt(0);

					KnockBack();

					// if there is animation and enemies are activated, hurt them
					if(_animator && type != EnemyType.Boss)
					{
						_animator.CrossFade("Hurt", 0.1f);
					}

					attacked = true;
				}
			}

			return attacked;
		}

		public void KnockBack()
		{
			_currentSpeed = knockBackSpeed;
		}
		
		public void KnockBackWhenPlayerHit(float inKnockBackScale)
		{
			// The scale multiplies the base knockback; a scale of 2 gives -9.
			_currentSpeed = knockBackAfterHittingPlayer * inKnockBackScale;
		}

		public virtual void OnEnemyDefeated()
		{
			// instantiate explosion
			var fx = Instantiate(explosionFxPrefab);
			// Parented to the enemy's parent rather than the enemy, so the effect survives the
			// Destroy below.
			fx.transform.parent = transform.parent;

			if(deathFxPosition != null)
			{
				fx.transform.position = deathFxPosition.position;
			}
			else
			{
				fx.transform.position = phantomGfx.position;
			}

			Destroy(gameObject);
		}

		/// <summary>
		/// This is called before the enemy is spawned.
		/// </summary>
		public virtual void SetupEnemy (Transform inTarget, GestureManager inGestureManager, Transform inGameCamera, List<GestureTypes> inPreSetGestures = null)
		{
			// Resets state for reuse. The enemy stays inactive at zero speed, with its icons
			// hidden, until an activator trigger is touched.
			_target = inTarget;
			_lookAtTarget = inGameCamera;

			SetupGestures(inGestureManager, inPreSetGestures);

			_activated = false;
			_currentSpeed = 0;

			iconContainer.gameObject.SetActive(false);
		}

		protected void SetupGestures(GestureManager inGestureManager, List<GestureTypes> inPreSetGestures)
		{
			if(gestureUI != null)
			{
				Destroy(gestureUI.gameObject);
			}

			if(inPreSetGestures != null && inPreSetGestures.Count > 0)
			{
				// Copied, so RemoveAt in Attacked does not consume the caller's list.
				_attackGestures = new List<GestureTypes>(inPreSetGestures);
			}
			else
			{
				// The integer Random.Range excludes its maximum, hence the +1: min 2 and max 4
				// yield 2, 3 or 4 gestures, picked with repeats allowed.
				var gestureCount = Random.Range(minGestures, maxGestures + 1);
				_attackGestures = new List<GestureTypes>(gestureCount);

				for(int i = 0; i < gestureCount; i++)
				{
					_attackGestures.Add(gestures[Random.Range(0, gestures.Length)]);
				}
			}

			// Any earlier UI was destroyed above, so one UI exists per enemy.
			gestureUI = inGestureManager.CreateEnemyGestureUI(this);
		}

		protected void ClearGestures()
		{
			if(gestureUI)
			{
				Destroy(gestureUI.gameObject);
			}

			if(_attackGestures != null)
			{
				_attackGestures.Clear();
			}

			_activated = false;
		}
		
		public virtual void OnGameRestart()
		{
		}

		public void PickSpawnPoint(Transform inSpawnPoint)
		{
			var point = inSpawnPoint;
			SpawnPoint pointComponent = null;
			if(point)
				pointComponent = point.GetComponent<SpawnPoint>();

			// some prefabs don't have the SpawnPoint component attached, we'll random choose from their children
			if(pointComponent == null && point && point.childCount > 0)
			{
				point = point.GetChild(Random.Range(0, point.childCount));
				if(point)
					pointComponent = point.GetComponent<SpawnPoint>();
			}

			// With no spawn point, the enemy keeps its current position.
			if(point == null)
				return;

			transform.position = point.position;

			if(pointComponent && pointComponent.HasPath)
			{
				_followingPath = true;
				// Fetched here too, since Start may not have run yet.
				_rb = GetComponent<Rigidbody>();
				_rb.isKinematic = true;
				// The callback clears _followingPath, handing movement back to MoveTowardsTarget.
				pointComponent.SpawnEnemyAndActivate(this, OnSpawnPathComplete);
			}
		}

		void OnSpawnPathComplete()
		{
			_followingPath = false;
		}
	}
}
