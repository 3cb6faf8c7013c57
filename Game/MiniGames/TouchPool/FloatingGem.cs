using UnityEngine;
using System.Collections;

namespace MiniGames.TouchPool
{
	/// <summary>
	/// Selecting any child in the scene view picks this root, which holds the Rigidbody the
	/// buoyancy code drives.
	/// </summary>
	[SelectionBase]
	public class FloatingGem : MonoBehaviour
	{
		public GameObject gemGfx = null;
		public ParticleSystem rippleFx = null;
		public ParticleSystem rippleDistortionFx = null;
		public DOTweenAnimator fadeTween = null;
		public Material[] colors;
		
		[Header("Buoyancy Values")]
		public float waterHeight;
		public float buoyancyForceScale;
		public float gemRadius;

		public float minRippleSize = 1.0f;
		public float maxRippleSize = 2.0f;
		public float rippleTimeout = 0.4f;
		public float pickUpDelay = 0.33f;
		public float onScreenTimer = 10.0f;

		public float underWaterDrag = 1.0f;
		
		/// <summary>
		/// False for the first pickUpDelay seconds after Start, so a gem cannot be collected the
		/// moment it bursts out.
		/// </summary>
		public bool CanPickUp { get { return _readyToPickUp; }}

		Rigidbody _rb = null; // cache on Start
		bool _gemInWater = false; // is the gem currently resting under the water surface? Used to determine whether or not to spawn a ripple effect
		bool _readyToPickUp = false;
		Vector3[] _localForcePoints; // quickly reference these points for all gems so we don't have to newing them up each frame
		
		// Used to manage the frequency of ripples being created
		float _rippleTimer = 0.0f;

		// track the vert velocity of the gem. We can detect when it changes from down to up while it's in the water and create a ripple effect
		float _bobDir = 0.0f;
		float _onScreenTime = 0.0f;
		bool _showRipples = false;

		void Start ()
		{
			// cache rigidbody on start
			_rb = GetComponent<Rigidbody>();

			// setup the local buoyancy points
			// Assume 4 points equally spaced around the origin of the local space
			_localForcePoints = new Vector3[4];
			_localForcePoints[0] = Vector3.zero;
			// Three rim points spaced 120 degrees apart in the local XY plane plus the centre; the
			// angles are 2*pi/3 and 4*pi/3 radians.
			_localForcePoints[1] = new Vector3(Mathf.Cos(0.0f), Mathf.Sin(0.0f), 0.0f) * gemRadius;
			_localForcePoints[2] = new Vector3(Mathf.Cos(2.0943951023931953f), Mathf.Sin(2.0943951023931953f), 0.0f) * gemRadius;
			_localForcePoints[3] = new Vector3(Mathf.Cos(4.1887902047863905f), Mathf.Sin(4.1887902047863905f), 0.0f) * gemRadius;

			// For style's sake, randomize our color so not every gem is the same color
			Renderer rend = GetComponentInChildren<Renderer>();
			if(rend)
			{
				// colors must hold at least one material when a child Renderer exists, or this
				// index throws.
				rend.material = colors[ Random.Range(0, colors.Length) ];
			}

			// randomize the fade delay
			_readyToPickUp = false;

            if (fadeTween) {
				// Gives a delay of 0.0 to 1.4 seconds in steps of 0.1, so gems spawned together do
				// not all fade at once.
				fadeTween.delay = Random.Range(0, 15) * 0.1f;
            }

			_showRipples = true;
			StartCoroutine(PickUpDelay());
		}

		void FixedUpdate ()
		{
			if (_rb)
			{
                // did the gem change state between in or out of the water? 
				if (_showRipples) {
					// while the gem is floating on water, we consider this "ground contact" and spawn a ripple
					bool prevGemInWaterState = _gemInWater;

					// decide if we're in the water
					float waterY = waterHeight - transform.position.y;
					// Only the gem's origin decides the in-water state; the four force points are
					// tested separately below.
					if (waterY >= 0.0f)
					{
						// throttle the velocity as we plow through the water to simulate water resistance
						if (!prevGemInWaterState)
						{
							// Halves speed once, on the step the gem first drops below the
							// surface.
							_rb.velocity = _rb.velocity * 0.5f;
						}
						_gemInWater = true;
					}
					else
					{
						_gemInWater = false;
					}

					// if we're newly in the water from a prev state, spawn some sfx
					if (!prevGemInWaterState && _gemInWater)
					{
						// Only a fast downward entry plays the collision sound, so slow bobbing
						// stays quiet.
						if (_rb.velocity.y < -2.0f)
						{
							TouchPoolAudio.PlayGemCollision(transform.position);
						}
					}

					// if we could be in the water, calc bounce direction changes
					float prevBob = _bobDir;
					_bobDir = Vector3.Dot(_rb.velocity, Vector3.up);

					// sliding bounce check
					bool stillBobbing = _gemInWater && prevBob >= 0.0f && _bobDir < 0.0f;

					if (prevGemInWaterState != _gemInWater || stillBobbing)
					{
						if (rippleFx != null && _rippleTimer <= 0.0f)
						{
							// Speed is mapped from 0 to 3 onto 0 to 1; for example a speed of 1.5
							// gives a ripple halfway between min and max size.
							float blend = Mathf.Clamp01(Mathf.InverseLerp(0.0f, 3.0f, _rb.velocity.magnitude));

							// set the size of the emit cone under the gem
							float rippleSize = Mathf.Lerp(minRippleSize, maxRippleSize, blend);
							var main = rippleFx.main;
							main.startSize = rippleSize;

							// rippleDistortionFx is used without a null check, so it must be set
							// whenever rippleFx is.
							main = rippleDistortionFx.main;
							main.startSize = rippleSize;
							rippleDistortionFx.Emit(1);
							
							// spawn the burst
							StartCoroutine(rippleFx.EmitBurstCycle());

							// Blocks further ripples until Update counts this timer back down to
							// zero.
							_rippleTimer = rippleTimeout;
						}
					}
				}

				// setup fake drag
				if (_gemInWater)
				{
					_rb.drag = underWaterDrag;
				}
				else
				{
					_rb.drag = 0.0f;
				}

				// push the gem up as it gets near/into the water
				Vector3[] forces = new Vector3[4];
				Vector3[] forcePoints = new Vector3[4];
				float waterColls = 0;

				for (int i = 0; i < 4; ++i)
				{
					// determine the height off the current force point has against the water
					forcePoints[i] = transform.TransformPoint(_localForcePoints[i]);
					float forcePointWaterHeight = waterHeight - forcePoints[i].y;
					if (forcePointWaterHeight >= 0.0f)
					{
						// Each submerged point carries a quarter of the weight-cancelling force
						// plus extra lift that grows with depth.
						forces[i] = ((-Physics.gravity * forcePointWaterHeight * buoyancyForceScale) + -Physics.gravity) * 0.25f;
						waterColls += 1;
					}
					else
					{
						forces[i] = Vector3.zero;
					}
				}

				// scale the forces by the fraction of points that are in the water
				float waterCollLerp = waterColls / 4.0f;
				for (int i = 0; i < 4; ++i)
				{
					_rb.AddForceAtPosition(forces[i] * waterCollLerp, forcePoints[i]);
				}
			}
		}

		void Update ()
		{
			if (_rippleTimer > 0.0f)
			{
				_rippleTimer -= Time.deltaTime;
			}

			if (_readyToPickUp)
			{
				float prevTime = _onScreenTime;
				_onScreenTime -= Time.deltaTime;

				// If the remaining time crossed under the fade threshold, kick off fade us out
				float fadeOutTimer = fadeTween.duration - fadeTween.delay;
				// Starts the fade once, on the frame the remaining time first crosses duration
				// minus delay.
				if (_onScreenTime <= fadeOutTimer && prevTime > fadeOutTimer)
				{
					fadeTween.PlayTween();
					_showRipples = false;
				}

				// Destroy gem object when finished
				if (_onScreenTime <= -fadeTween.delay) {
					Destroy(this.gameObject);
				}
			}
		}

		void LateUpdate()
		{
			if (gemGfx)
			{
				// Keeps a scale tween that overshoots below zero from mirroring the graphics.
				if (gemGfx.transform.localScale.x < 0.0f)
					gemGfx.transform.localScale = Vector3.zero;
			}
		}

		private IEnumerator PickUpDelay()
		{
			yield return new WaitForSeconds(pickUpDelay);

			// Internally signify we can pick up this gem
			_readyToPickUp = true;
			// The on-screen countdown only starts after the pickup delay, so the full lifetime
			// follows it.
			_onScreenTime = onScreenTimer;
		}
	}
}
