/*
 * Controls the player ball's rigidbody and its ground effects. FixedUpdate clamps speed, keeps the
 * body awake and clears the grounded flag, which collision-stay callbacks then set again for the
 * step. Those callbacks also collect ground collisions. Update consumes them once per frame to
 * move the environment particle effect and switch its emission. Touching a Finish-tagged trigger
 * raises onLevelFinish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.PhantomBlast {
	public class PlayerBall : MonoBehaviour {
		private Rigidbody             rb;
		private List<Collision>       _groundCollisions;
		private bool                  _grounded;
		private List<ContactPoint>    contacts;

		public Transform fxTransform;
		[EnumList(typeof(EnvironmentType), 0.35f)]
		public ParticleSystem[] environmentFX;
		public UnityEvent onLevelFinish;

		public float maxSpeed = 50;
		public float maxAngularVelocity = 1000;
		public float Speed { get { if (rb) { return rb.velocity.magnitude; } return 0; } }
		public bool  Grounded { get { return _grounded; } }

		public float GroundedSpeed { get { return _grounded ? Speed : 0; } }
		/// <summary>
		/// Position one frame ahead at the current velocity; for example, velocity (10,0,0) at
		/// deltaTime 0.02 leads by 0.2 units. PlayerGemCollector steers gems towards this point.
		/// </summary>
		public Vector3 LeadTarget {
			get {
				if (rb) {
					return rb.position + rb.velocity * Time.deltaTime;
				}

				return transform.position;
			}
		}

		/// <summary>
		/// First active effect in environmentFX, or null if none is active; SetEnvironmentFX
		/// activates just one.
		/// </summary>
		public ParticleSystem currentFX {
			get {
				foreach (ParticleSystem fx in environmentFX) {
					if (fx.gameObject.activeSelf) {
						return fx;
					}
				}

				return null;
			}
		}

		// Use this for initialization
		void Start () {
			rb = GetComponent<Rigidbody>();
			_groundCollisions = new List<Collision>();
		}
	
		void FixedUpdate () {
			// Cleared before each physics step; OnCollisionStay sets it again if any contact
			// remains, whatever its tag.
			_grounded = false;

			if (rb) {
				// Compares squared magnitudes to avoid a square root; with maxSpeed 50 the
				// threshold is 2500.
				if (rb.velocity.sqrMagnitude > (maxSpeed * maxSpeed)) {
					rb.velocity = rb.velocity.normalized * maxSpeed;
				}

				if (rb.IsSleeping()) {
					rb.WakeUp();
				}
			}
		}

		void Update() {
			if (_groundCollisions.Count > 0) {
				// Uses only the first contact of the first ground collision. Emission is off when
				// the effect anchor is more than 1.5 units from that point, and on otherwise.
				Vector3 collisionPoint = _groundCollisions[0].contacts[0].point;
				float distToColPoint = Vector3.Distance(fxTransform.position, collisionPoint);
				if (distToColPoint > 1.5f && currentFX != null) {
					currentFX.SetEmissionEnabled(false);
				} else if (currentFX != null) {
					currentFX.SetEmissionEnabled(true);
				}

				fxTransform.position = collisionPoint;
				// Cleared so the next frame sees only collisions reported after this one.
				_groundCollisions.Clear();
			}

			if (GroundedSpeed > 0) {
				PhantomBlastAudio.HandlePlayerMovement();
			}
		}

		/// <summary>
		/// Turning kinematic off also gives the ball a speed of 2 along its forward direction.
		/// </summary>
		public void SetKinematic(bool inKinematic) {
			if (rb) {
				rb.isKinematic = inKinematic;

				if (inKinematic == false) {
					rb.maxAngularVelocity = 1000;
					rb.velocity = rb.transform.forward * 2;
				}
			}
		}

		public void OnTriggerEnter(Collider other) {
			if (other.gameObject.CompareTag("Finish")) {
				onLevelFinish.Invoke();
			}
		}

		public void OnCollisionEnter(Collision collision) {
			PhantomBlastAudio.PlayPlayerCollision();
		}

		public void OnCollisionStay(Collision collision) {
			if (collision.collider.gameObject.CompareTag("Ground")) {
				if (!_groundCollisions.Contains(collision)) {
					_groundCollisions.Add(collision);
				}
			}
			_grounded = true;
		}

		public void OnCollisionExit(Collision collision) {

		}

		/// <summary>
		/// An index outside the array leaves every effect unchanged; otherwise only the matching
		/// effect stays active.
		/// </summary>
		public void SetEnvironmentFX(EnvironmentType inEnvironmentType) {
			int typeIndex = EnumListAttribute.EnumValueToIndex(inEnvironmentType);

			if (typeIndex >= 0 && typeIndex < environmentFX.Length) {
				for (int i = 0; i < environmentFX.Length; ++i) {
					environmentFX[i].gameObject.SetActive(i == typeIndex);
				}
			}
		}
	}
}
