/*
 * Drives a rope bridge that the player cuts down with a mouse drag. As the runner comes within
 * range, the bridge lowers and rope cutting is allowed. A drag across the rope then drops the
 * bridge, swaps the blocking collider for a walkable one, and plays the squid's bridge grab,
 * effects and sounds. If the player runs past before cutting, the bridge raises and the squid
 * grabs instead. Update keeps this order through _canCutRope and _ropeCut, and once the rope is
 * cut no further checks run.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
	public class Bridge : MonoBehaviour
	{
		[Header("Colliders")]
		public Collider bridgeWalkCollider;
		public Collider bridgeHitCollider;
		
		[Header("Rope")]
		public Transform ropeStartTransform;
		public float ropeHeight;
		public GameObject ropeCutFX;
		
		[Header("Bridge")]
		public Animation bridgeAnimation;
		public GameObject bridgeDropFX;
		public float bridgeFXDespawnTimer;
		
		[Header("Phantom Squid")]
		public Animation phantomSquidAnim;
		public AnimationClip phantomSquidIdle;
		public AnimationClip phantomSquidGrab;
		public AnimationClip phantomSquidBridgeGrab;

		public CoreAudioSource phntmEyeBridgeLp;
		public CoreAudioSource phntmEyeGrabLp;

		private GameObject _activeRopeCutFX;
		private GameObject _activeBridgeDropFX;

		public float lowerDistance = 16.0f;
		public float raiseDistance = 3.0f;

		public float baseScreenAspect = 16.0f / 9.0f;
		public bool bridgeDown;
		
		/// <summary>
		/// Screen aspect divided by the base 16:9 aspect, taken on enable; on a 4:3 screen it is
		/// about 0.75, which shortens how far ahead the bridge lowers.
		/// </summary>
		float _aspectScalar;
		
		bool _canCutRope = false;
		bool _ropeCut = false;
		
		Vector3 _lastLocalPos;
		Vector3 _lastScreenPos;
		
		PhantomRunGameManager _game;
		
		
		#region gamobj state functions
		
		private void OnEnable()
		{
			_canCutRope = false;
			_ropeCut = false;
			_lastLocalPos = Vector3.zero;

			_aspectScalar = (float)Screen.width / (float)Screen.height / baseScreenAspect;
			
			bridgeWalkCollider.enabled = false;
			bridgeHitCollider.enabled = true;

			if (bridgeAnimation)
			{
				bridgeAnimation.Play();
			}
			if (phantomSquidAnim != null && phantomSquidIdle != null)
			{
				phantomSquidAnim.Play (phantomSquidIdle.name);
			}

			bridgeDown = false;
		}
		
		private void Start()
		{
			_game = MiniGameBase<PhantomRunGameManager, PhantomRunData>.instance;
		}
		
		private void Update()
		{
			// While cutting is open, swipes and the raise check are processed only with input
			// enabled and the game not paused.
			if (_canCutRope)
			{
				if (_game.input.enabled == false || _game.IsPaused())
				{
					return;
				}
				
				CheckForSwipe();
				if (!_ropeCut)
				{
					CheckToRaiseBridge();
				}
			}
			else
			{
				// Raising clears _canCutRope without setting _ropeCut, so after a raise this
				// branch runs the lower check again.
				if (!_ropeCut)
				{
					CheckToLowerBridge();
				}
			}
		}
		
		#endregion
		
		#region swiping functions
		
		private void CheckForSwipe()
		{
			bool rayCast = false;
			
			Vector3 hitPos = Vector3.zero;
			Vector3 screenPos = Input.mousePosition;
			
			bool mouseButtonHit = false;
			Vector3 mousePos = Vector3.zero;
			
		    if (Input.GetMouseButtonDown(0))
			{
				_lastScreenPos = screenPos;
			}
			
			if (Input.GetMouseButton(0))
			{				
				//  Compute a plane at the rope start, facing forward.
				Vector3 camPos = Vector3.forward;
				// The plane faces world forward through the rope start, so the mouse ray is
				// projected onto the rope's depth.
				Plane plane = new Plane(camPos, ropeStartTransform.position);
			    
				//  Create a ray from the mouse click position
				Camera gameCam = _game.gameCamera.GetComponent<Camera>();
				Ray ray = gameCam.ScreenPointToRay(screenPos);
				float enter;
				if (plane.Raycast(ray, out enter))
				{
					mousePos = ray.GetPoint(enter);
					mouseButtonHit = true;
				}
			}

			if (mouseButtonHit)
			{
			    //convert the point in world space to the local space of the object
			    Vector3 localPos = ropeStartTransform.InverseTransformPoint( mousePos );
			    
			    float x0 = 0.0f;
			    float y0 = 0.0f;
			    float y1 = ropeHeight;
			    
			    // On a new press the previous sample is set to the current one, so a press on its
			    // own can't count as a crossing.
			    if (Input.GetMouseButtonDown(0))
			    {
				    _lastLocalPos = localPos;
			    }
			    
			    // The rope is the local segment x = 0 from y = 0 to ropeHeight; a cut needs the
			    // local x to change side between two samples, with both samples inside that
			    // height. Example: with ropeHeight 5, a last sample of (-0.4, 2) and a current one
			    // of (0.3, 2.5), the rope is cut at local (0, 2.5, 0).
			    if ((_lastLocalPos.x < x0 && localPos.x >= x0) ||
			        (_lastLocalPos.x > x0 && localPos.x <= x0))
			    {
				    if ((_lastLocalPos.y >= y0 && _lastLocalPos.y <= y1) &&
					    (localPos.y >= y0 && localPos.y <= y1))
				    {
					    Vector3 mouseDelta = screenPos - _lastScreenPos;
					    float speed = mouseDelta.magnitude / Time.smoothDeltaTime;
					    if (speed >= 0)
					    {
						    rayCast = true;
						    hitPos = ropeStartTransform.TransformPoint(new Vector3(x0,localPos.y,0));
					    }
				    }
			    }
			    _lastLocalPos = localPos;
			}
			_lastScreenPos = screenPos;
			
			if (rayCast)
			{
				OnRopeCut(hitPos);
			}
		}
		

	    #endregion
		#region bridge control functions
		
		void CheckToLowerBridge()
		{
			bool lower = false;
			
			// The runner's speed widens both edges of the lowering window. Example: speed 10 adds
			// 1.7, so raiseDistance 3 and lowerDistance 16 become 4.7 and 17.7; with the bridge at
			// x 100 and _aspectScalar 1, it lowers for a mover x in [82.3, 95.3).
			float gameMoverSpeed = _game.gameMover.speed * 0.17f;
			float raiseDist = raiseDistance + gameMoverSpeed;
			float lowerDist = lowerDistance + gameMoverSpeed;
			float leftScreenX = transform.position.x - lowerDist * _aspectScalar;
			float rightScreenX = transform.position.x - raiseDist;
			float playerX = _game.gameMover.transform.position.x;
			if (playerX >= leftScreenX && playerX < rightScreenX)
			{
				lower = true;
			}
			
			if (lower)
			{
				LowerBridge();
			}
		}
		
		void CheckToRaiseBridge()
		{
			bool raise = false;
			
			float gameMoverSpeed = _game.gameMover.speed * 0.17f;
			float raiseDist = raiseDistance + gameMoverSpeed;
			float rightScreenX = transform.position.x - raiseDist;
			// Raising is tested against the player's position, while lowering uses the game
			// mover's position.
			float playerX = _game.player.transform.position.x;
			if (playerX >= rightScreenX)
			{
				raise = true;
			}
			
			if (raise)
			{
				RaiseBridge();
			}
		}
		
		
		void OnRopeCut(Vector3 inCutPos)
		{
			// Clearing _canCutRope and setting _ropeCut ends all Update checks for this bridge
			// until it is enabled again.
			_canCutRope = false;
			_ropeCut = true;
			
			bridgeWalkCollider.enabled = true;
			bridgeHitCollider.enabled = false;
			
			// play bridge animation
			if (bridgeAnimation)
			{
				bridgeAnimation.CrossFade("Bridge_Drop", 0.1f);
			}

			if (phantomSquidAnim != null && phantomSquidBridgeGrab != null)
			{
				phantomSquidAnim.CrossFade(phantomSquidBridgeGrab.name, 0.15f);
				StartPhantomSquidBridgeLoop();
			}

			// spawn FX
			if (ropeCutFX)
			{
				_activeRopeCutFX = _game.poolManager.Spawn(ropeCutFX, inCutPos, Quaternion.identity);
			}
			if (bridgeDropFX)
			{
				_activeBridgeDropFX = _game.poolManager.Spawn(bridgeDropFX, transform.parent.position, Quaternion.identity);
			}			
			// Scheduled even when neither effect spawned; EndBridgeFX skips the missing ones.
			Invoke ("EndBridgeFX", bridgeFXDespawnTimer);

			// SFX
			PhantomRunAudio.PlayBridgeDropped();
			PhantomRunAudio.PlayBridgeRopeCut();

			bridgeDown = true;
		}
		
		void EndBridgeFX()
		{
			if (_activeRopeCutFX != null)
			{
				_game.poolManager.Despawn(_activeRopeCutFX);
			}
			if (_activeBridgeDropFX != null)
			{
				_game.poolManager.Despawn(_activeBridgeDropFX);
			}
		}
		
		void    LowerBridge()
		{
			_canCutRope = true;
			
			// play bridge animation
			if (bridgeAnimation)
			{
				bridgeAnimation.Play ("Bridge_Enter");
				bridgeAnimation.CrossFadeQueued("Bridge_Loop", 0.2f);
			}

			PhantomRunAudio.PlayBridgeLowered();
		}
		
		void    RaiseBridge()
		{
			_canCutRope = false;
			
			if (bridgeAnimation)
			{
				bridgeAnimation.CrossFade ("Bridge_Exit", 0.2f);
			}

			if (phantomSquidAnim && phantomSquidGrab != null)
			{
				phantomSquidAnim.CrossFade(phantomSquidGrab.name, 0.3f);
				StartPhantomSquidGrabLoop();
			}

			PhantomRunAudio.PlayBridgeRaised();
		}

		public	void	OnPlayerHit()
		{
			if (phantomSquidAnim)
			{
				PhantomRunAudio.PlayWaterEnter();
			}
			else
			{
				PhantomRunAudio.PlaySludgeEnter();
			}
		}

		private void StartPhantomSquidBridgeLoop()
		{
			PlaySound(phntmEyeBridgeLp);
		}
		
		private void StartPhantomSquidGrabLoop()
		{
			PlaySound(phntmEyeGrabLp);
		}

		private void PlaySound( CoreAudioSource src, float delay = 0.0f)
		{
			if (src != null)
				src.Play (delay);
		}
		

		#endregion
	}
}
