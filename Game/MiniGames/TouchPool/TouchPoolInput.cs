/*
 * Turns mouse or device input into TouchInfo records. Each frame they are matched by finger id,
 * projected onto a plane to get world positions and speeds, and handled by phase. A new touch
 * makes a burst ripple. A held touch hovers a creature until its capture time passes, picks up
 * ready gems, makes ripples as it moves and pans the camera near screen edges. LateUpdate clamps
 * the camera into cameraBounds and reports its relative position to the minimap, and distortion
 * rendering can be switched off by settings or after sustained slow frames.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.TouchPool
{
	public class TouchPoolInput : MonoBehaviour
	{
		public bool DoPerformanceCheck { get; set; }
		/// <summary>
		/// These are fractions of screen height. Panning starts within inputInnerEdge of an edge
		/// and reaches full speed within inputOuterEdge.
		/// </summary>
		public float inputInnerEdge = 0.15f;
		public float inputOuterEdge = 0.03f;
		public float maxPanSpeed = 4.0f;
		public float rippleDisturbRadius = 1.0f;
		public float rippleDisturbSpeed = 5.0f;
		/// <summary>
		/// A new ripple needs both more than rippleCooldownTime seconds and more than
		/// rippleMinDistance world units since the last one.
		/// </summary>
		public float rippleMinDistance = 0.5f;
		public float rippleCooldownTime = 0.25f;
		public LayerMask interactLayerMask;
		/// <summary>
		/// Half extents of the camera's allowed local x range (width) and z range (height); Start
		/// narrows the width on screens wider than 4:3.
		/// </summary>
		public Rect cameraBounds;
		/// <summary>
		/// This plane defines touchPlane, which every screen touch is projected onto to get its
		/// world position.
		/// </summary>
		public Vector3 touchPlaneNormal;
		public float touchPlaneDistance;
		
		[Header("Events")]
		public OnTouchEvent onCreatureCaptured;
		public OnGemPickUpEvent onGemPickUp;
		
		[Header("Distortion Fx")]
		public Transform rippleContainer;
		public ParticleSystem rippleFx;
		public GameObject rippleDistortion;
		public GameObject rippleDirectionDistortion;
		public Renderer distortionOverlay;
		public UnityEngine.UI.RawImage distortionOverlayImage;
		public Camera distortionCamera;
		private Camera _gameCam;
		private TouchPoolUI _uiManager;
		private Plane _touchPlane;
		/// <summary>
		/// The active touches, looked up by fingerId. The mouse uses ids -1 (left button) and -2
		/// (right button).
		/// </summary>
		private List<TouchInfo> _currentTouches;
		/// <summary>
		/// Spawned distortion ripples; Update destroys each one once it has deactivated itself.
		/// </summary>
		private List<GameObject> _ripples;
		private RenderTexture _distortionRT;
		private bool distortionEnabled;
        /// <summary>
        /// Distortion is switched off after frames with a smoothed time above 1/15 s persist for 2
        /// seconds in a row.
        /// </summary>
        private const float cLowQualityMaxTime = 2.0f;
        private const float cLowQualityThreshold = 1.0f / 15.0f;
        private float lowQualityTimer;                                             // Used for checking quality.

        void Start()
		{
			_gameCam = GetComponent<Camera>();
			if (TouchPoolGame.instance) {
				_uiManager = TouchPoolGame.instance.uiManager;
			}
			_touchPlane = new Plane(touchPlaneNormal, touchPlaneDistance);
			_currentTouches = new List<TouchInfo>(10);
			AdjustCameraBoundsWidth();
			// A scaler of 2 halves the distortion texture on each axis, so a 1920x1080 screen
			// gives 960x540.
			int scaler = 2;
			float bumpQuality = TouchPoolGame.data.distortionBumpQuality;
			bool distortionsDisabled = !TouchPoolGame.data.distortionEnabled;
			if (distortionsDisabled) {
				DisableDistortionEffects();
				distortionEnabled = false;
			} else {
				_distortionRT = new RenderTexture(Screen.width / scaler, Screen.height/ scaler, 0, RenderTextureFormat.Default);
				if (distortionCamera) {
					distortionCamera.targetTexture = _distortionRT;
				}
				if (distortionOverlay) {
					distortionOverlay.material.SetTexture("_BumpMap", _distortionRT);
				}
				if (distortionOverlayImage) {
					// Assigning a copy means the bump map, queue and amount change only this
					// image's material, not the shared one.
					distortionOverlayImage.material = new Material(distortionOverlayImage.material);
					distortionOverlayImage.material.SetTexture("_BumpMap", _distortionRT);
					// A queue of 4100 is later than Unity's Overlay queue (4000), so the overlay
					// draws after that queue.
					distortionOverlayImage.material.renderQueue = 4100;
					distortionOverlayImage.material.SetFloat("_BumpAmt", bumpQuality);
				}
				distortionEnabled = true;
			}
			
			_ripples = new List<GameObject>(50);
		}
		
		/// <summary>
		/// Takes the visible height at the camera's local y, then subtracts half the extra width
		/// beyond 4:3. For example, a height of 10 at 16:9 gives 17.78 against 13.33, so the bound
		/// shrinks by 2.22. A screen narrower than 4:3 widens it.
		/// </summary>
		void AdjustCameraBoundsWidth()
		{
			float aspect = _gameCam.aspect;
			float fov = _gameCam.fieldOfView;
			float halfFov = fov / 2.0f;
			float height = Mathf.Tan(halfFov * Mathf.Deg2Rad) * _gameCam.transform.localPosition.y * 2.0f;
			float width = height * (4.0f / 3.0f);
			float scaledWidth = height * aspect;
			cameraBounds.width = cameraBounds.width - (scaledWidth - width) / 2.0f;
		}
		
        void Update()
        {
            // While paused, touches are neither updated nor handled, and finished ripples are not
            // cleaned up.
            if (TouchPoolGame.instance.IsPaused())
            {
                return;
            }
            UpdateTouches();
			if (_currentTouches.Count > 0) {
				foreach (TouchInfo touch in _currentTouches) {
					HandleTouch(touch);
				}
			}
			// Walking backwards keeps RemoveAt from skipping the element after a removed one.
			for (int i = _ripples.Count - 1; i >= 0; i--) {
				GameObject ripple = _ripples[i];
				if (!ripple.activeSelf) {
					_ripples.RemoveAt(i);
					Destroy(ripple);
				}
			}
			
			// The game turns DoPerformanceCheck on when it starts, so no checking happens before
			// then.
			if (DoPerformanceCheck) {
				DetectLowQuality();
			}
        }
		
		void LateUpdate()
		{
			// Runs after the frame's panning, so any edge-pan overshoot is clamped before the
			// frame renders.
			Vector3 pos = _gameCam.transform.localPosition;
			pos.x = Mathf.Clamp(pos.x, -cameraBounds.width, cameraBounds.width);
			pos.z = Mathf.Clamp(pos.z, -cameraBounds.height, cameraBounds.height);
			_gameCam.transform.localPosition = pos;
			
			// These map to 0..1 across the bounds; for example, x = -width gives 0 and the centre
			// gives 0.5.
			float relativePosX = Mathf.InverseLerp(-cameraBounds.width, cameraBounds.width, pos.x);
			float relativePosY = Mathf.InverseLerp(-cameraBounds.height, cameraBounds.height, pos.z);
			_uiManager.UpdateMiniMap(relativePosX, relativePosY);
		}
		
		void UpdateTouches()
		{
			// The editor always uses the mouse, even when the build target is mobile.
			if (CorePlatformUtils.IsStandalone || Application.isEditor) {
				UpdateMouseTouches();
			} else if (CorePlatformUtils.IsMobile) {
				UpdateDeviceTouches();
			}
		}
		
		void UpdateMouseTouches()
		{
			HandleMouseTouch(0, -1);	// Left Button
			HandleMouseTouch(1, -2);	// Right Button
		}
		
		/// <summary>
		/// Turns one mouse button into a touch record with a negative finger id.
		/// </summary>
		void HandleMouseTouch(int inMouseButton, int inFingerId)
		{
			// Check if mouse is hovering a UI element
			bool isMouseOverUI = UICamera.hoveredObject != UICamera.fallThrough;
			// On standalone builds the left button's touch follows the pointer whenever it is off
			// the UI, pressed or not. It is always left Stationary, so the Began set on creation
			// is overwritten in the same call, and hovering alone captures creatures and picks up
			// gems.
			if (inMouseButton == 0 && !isMouseOverUI && CorePlatformUtils.IsStandalone) {
				TouchInfo tempTouch = FindCurrentTouchWithId(inFingerId);
				if (tempTouch == null) {
					tempTouch = new TouchInfo();
					_currentTouches.Add(tempTouch);
					tempTouch.fingerId = inFingerId;
					tempTouch.phase = TouchPhase.Began;
					tempTouch.screenPos = Input.mousePosition;
					tempTouch.worldPos = GetTouchPosition(tempTouch.screenPos);
					tempTouch.worldMovementSpeed = 0.0f;
					tempTouch.hoverCreature = null;
					tempTouch.hoverObject = null;
					tempTouch.touchIndicatorIndex = -1;
				}
				if (tempTouch != null) {
					tempTouch.phase = TouchPhase.Stationary;
					tempTouch.screenPos = Input.mousePosition;
					Vector3 lastPosition = tempTouch.worldPos;
					tempTouch.worldPos = GetTouchPosition(tempTouch.screenPos);
					// This is the speed in world units per second since last frame.
					tempTouch.worldMovementSpeed = Vector3.Distance(tempTouch.worldPos, lastPosition) / Time.deltaTime;
					const float lerpTime = 0.25f;
					// This smooths the speed exponentially. At 60 fps the factor is about 0.067,
					// so filteredSpeed settles over roughly a quarter second.
					float lerpX = Time.deltaTime / lerpTime;
					tempTouch.filteredSpeed = Mathf.Lerp(tempTouch.filteredSpeed, tempTouch.worldMovementSpeed, lerpX);
				}
			} else if (Input.GetMouseButtonDown(inMouseButton) && !isMouseOverUI) {
				TouchInfo tempTouch = FindCurrentTouchWithId(inFingerId);
				if (tempTouch == null) {
					tempTouch = new TouchInfo();
					_currentTouches.Add(tempTouch);
				}
				tempTouch.fingerId = inFingerId;
				tempTouch.phase = TouchPhase.Began;
				tempTouch.screenPos = Input.mousePosition;
				tempTouch.worldPos = GetTouchPosition(tempTouch.screenPos);
				tempTouch.worldMovementSpeed = 0.0f;
				tempTouch.hoverCreature = null;
				tempTouch.hoverObject = null;
				tempTouch.touchIndicatorIndex = -1;
			} else if (Input.GetMouseButtonUp(inMouseButton)) {
				TouchInfo tempTouch = FindCurrentTouchWithId(inFingerId);
				if (tempTouch != null) {
					tempTouch.phase = TouchPhase.Ended;
					tempTouch.screenPos = Input.mousePosition;
					Vector3 lastPosition = tempTouch.worldPos;
					tempTouch.worldPos = GetTouchPosition(tempTouch.screenPos);
					tempTouch.worldMovementSpeed = Vector3.Distance(tempTouch.worldPos, lastPosition) / Time.deltaTime;
				}
			} else if (Input.GetMouseButton(inMouseButton)) {
				TouchInfo tempTouch = FindCurrentTouchWithId(inFingerId);
				if (tempTouch != null) {
					tempTouch.phase = TouchPhase.Stationary;
					tempTouch.screenPos = Input.mousePosition;
					Vector3 lastPosition = tempTouch.worldPos;
					tempTouch.worldPos = GetTouchPosition(tempTouch.screenPos);
					tempTouch.worldMovementSpeed = Vector3.Distance(tempTouch.worldPos, lastPosition) / Time.deltaTime;
					
					const float lerpTime = 0.25f;
					float lerpX = Time.deltaTime / lerpTime;
					tempTouch.filteredSpeed = Mathf.Lerp(tempTouch.filteredSpeed, tempTouch.worldMovementSpeed, lerpX);
				}
			} else {
				if (_currentTouches.Count > 0) {
					TouchInfo tempTouch = FindCurrentTouchWithId(inFingerId);
					if (tempTouch != null) {
						// Ending the hover first returns any touch indicator slot before the
						// record is dropped.
						EndObjectHover(tempTouch);
						_currentTouches.Remove(tempTouch);
					}
				}
			}
		}
		
		void UpdateDeviceTouches()
		{
			// This UI test is made once per frame, not for each finger.
			bool isTouchOnUI = UICamera.hoveredObject != UICamera.fallThrough;
			// Every touch still reported this frame is removed from this copy, and whatever
			// remains has vanished.
			List<TouchInfo> carriedTouches = new List<TouchInfo>(_currentTouches);
			foreach (Touch touch in Input.touches) {
				TouchInfo tempTouch = FindCurrentTouchWithId(touch.fingerId);
				if (tempTouch == null) {
					// A new finger that starts over the UI is ignored, but a finger already
					// tracked keeps going even over the UI.
					if (isTouchOnUI) {
						continue;
					} else {
						tempTouch = new TouchInfo();
						_currentTouches.Add(tempTouch);
					}
				} else {
					carriedTouches.Remove(tempTouch);
				}
				tempTouch.fingerId = touch.fingerId;
				tempTouch.phase = touch.phase;
				tempTouch.screenPos = touch.position;
				Vector3 lastPosition = tempTouch.worldPos;
				tempTouch.worldPos = GetTouchPosition(touch.position);
				// On Began the speed is zeroed, so the jump from the record's old position does
				// not count as movement.
				if (touch.phase == TouchPhase.Began) {
					tempTouch.worldMovementSpeed = 0;
					tempTouch.touchIndicatorIndex = -1;
				} else {
					tempTouch.worldMovementSpeed = Vector3.Distance(tempTouch.worldPos, lastPosition) / Time.deltaTime;
				}
				const float lerpTime = 0.25f;
				float lerpX = Time.deltaTime / lerpTime;
				tempTouch.filteredSpeed = Mathf.Lerp(tempTouch.filteredSpeed, tempTouch.worldMovementSpeed, lerpX);
			}
			// Remove any touches which are no longer present
			foreach(TouchInfo touch in carriedTouches) {
				EndObjectHover(touch);
				_currentTouches.Remove(touch);
			}
		}
		
		/// <summary>
		/// For held touches the order matters: hover first updates hoverTime and picks up gems,
		/// then the capture check reads that hoverTime, then ripples and panning follow. Ended and
		/// Canceled only end the hover, and records are removed by the update methods.
		/// </summary>
		private void HandleTouch(TouchInfo inTouch)
		{
			if (inTouch.phase == TouchPhase.Began) {
				DoRipple(inTouch, true);
			} else if (inTouch.phase == TouchPhase.Stationary || inTouch.phase == TouchPhase.Moved) {
				HandleObjectHover(inTouch);
				UpdateTouchInteractions(inTouch);
				
				HandleTouchMovementSpeed(inTouch);
				
				HandlePanMovement(inTouch);
			} else if (inTouch.phase == TouchPhase.Ended || inTouch.phase == TouchPhase.Canceled) {
				EndObjectHover(inTouch);
			}
		}

		Vector3 GetTouchPosition(Vector3 inScreenPos)
		{
			Vector3 worldPos = _gameCam.transform.position;
			Ray cameraRay = _gameCam.ScreenPointToRay(inScreenPos);
            float hitDist;
            // If the ray misses the plane, the camera's own position is returned.
            if (_touchPlane.Raycast(cameraRay, out hitDist)) {
				worldPos = cameraRay.GetPoint(hitDist);
			}
			return worldPos;
		}
		
		TouchInfo FindCurrentTouchWithId(int inFingerId)
		{
			TouchInfo touchInfo = null;
			for (int i = 0; i < _currentTouches.Count; i++) {
				if (_currentTouches[i].fingerId == inFingerId) {
					touchInfo = _currentTouches[i];
					break;
				}
			}
			return touchInfo;
		}
		
		/// <summary>
		/// Stops two touches from claiming the same creature. The calling touch's hoverObject is
		/// null when this is used, so it never matches itself.
		/// </summary>
		bool AnyTouchOverObject(GameObject inObject)
		{
			bool result = false;
			for (int i = 0; i < _currentTouches.Count; i++) {
				if (_currentTouches[i].hoverObject == inObject) {
					result = true;
					break;
				}
			}
			return result;
		}
		
		void HandleObjectHover(TouchInfo inTouch)
		{
			Ray touchRay = _gameCam.ScreenPointToRay(inTouch.screenPos);
            // A 0.5-unit sphere cast runs along the touch ray to the far clip plane. Each hit is
            // resolved to the object carrying its Rigidbody.
            RaycastHit[] hits = Physics.SphereCastAll(touchRay, 0.5f, _gameCam.farClipPlane, interactLayerMask.value);
			
			// Check if the hover object has gone
			if (inTouch.hoverObject) {
				// Hover time builds up only while the same object stays under the cast, and losing
				// it resets the hover.
				bool objectFound = false;
				foreach(RaycastHit hit in hits) {
				  if (hit.rigidbody.gameObject == inTouch.hoverObject) {
				  	objectFound = true;
				  }
				}
				if (!objectFound) {
					EndObjectHover(inTouch);
				} else {
					inTouch.hoverTime += Time.deltaTime;
				}
			}
			
			// Get new hover object
			if (inTouch.hoverObject == null) {
				// Claims the first hit creature that no other touch hovers and takes a touch
				// indicator slot from the UI.
				foreach (RaycastHit hit in hits) {
				  	GameObject hitObject = hit.rigidbody.gameObject;
					Creature creature = hitObject.GetComponent<Creature>();
					if (creature != null && !AnyTouchOverObject(hitObject)) {
						inTouch.hoverObject = hitObject;
						inTouch.hoverCreature = creature;
						inTouch.hoverTime = 0.0f;
						if (_uiManager != null) {
							inTouch.touchIndicatorIndex = _uiManager.GetAvailableTouchIndex();
							_uiManager.ShowTouchIndicator(inTouch.touchIndicatorIndex);
						}
						break;
					}
				}
			}
			
			// Check if we are hovering over a floating gem to pick up
			foreach (RaycastHit hit in hits) {
				GameObject hitObject = hit.rigidbody.gameObject;
				FloatingGem gem = hitObject.GetComponent<FloatingGem>();
				if (gem != null && gem.CanPickUp) {
					// Listeners run before Destroy, which is deferred to the end of the frame, so
					// they can still read the gem's position.
					onGemPickUp.Invoke(gem);
					Destroy(gem.gameObject);
				}
			}
		}
		
		void EndObjectHover(TouchInfo inTouch)
		{
			// This runs even when nothing was hovered, in which case the UI receives index -1.
			if (_uiManager != null) {
				_uiManager.HideTouchIndicator(inTouch.touchIndicatorIndex);
				_uiManager.ReturnTouchIndex(inTouch.touchIndicatorIndex);
			}
			inTouch.hoverObject = null;
			inTouch.hoverCreature = null;
			inTouch.hoverTime = 0.0f;
			inTouch.touchIndicatorIndex = -1;
		}
		
		void UpdateTouchInteractions(TouchInfo inTouch)
		{
			if (inTouch.hoverObject != null && inTouch.hoverCreature != null) {
				if (_uiManager != null) {
					// The fill is hoverTime over capture time, so 0.75 s of a 1.5 s capture shows
					// half full.
					_uiManager.UpdateTouchIndicator(inTouch.touchIndicatorIndex, inTouch.hoverTime / inTouch.hoverCreature.hoverCaptureTime, inTouch.screenPos);
				}
				// The capture fires once and the hover then ends, so the creature must be hovered
				// again from zero.
				if (inTouch.hoverTime >= inTouch.hoverCreature.hoverCaptureTime) {
					onCreatureCaptured.Invoke(inTouch);
					EndObjectHover(inTouch);
				}
			}
		}
		
		void HandlePanMovement(TouchInfo inTouch)
		{
			// Both edge zones scale with screen height, so horizontal and vertical zones are the
			// same width in pixels.
			float innerEdge = Screen.height * inputInnerEdge;
			float outerEdge = Screen.height * inputOuterEdge;
			Vector3 translation = Vector3.zero;
			Vector3 touchPos = inTouch.screenPos;
			if (touchPos.x <= innerEdge) {
				float clampedX = Mathf.Clamp(touchPos.x, outerEdge, innerEdge);
				// For example, at a height of 1000 the zone runs from 150 px to 30 px. A touch at
				// x = 90 gives InverseLerp 0.5, so it pans at half of maxPanSpeed.
				float speedLerp = 1.00f - Mathf.InverseLerp(outerEdge, innerEdge, clampedX);
				
				translation.x -= maxPanSpeed * speedLerp * Time.deltaTime;
			} else if (touchPos.x >= Screen.width - innerEdge) {
				float clampedX = Mathf.Clamp(touchPos.x, Screen.width - innerEdge, Screen.width - outerEdge);
				float speedLerp = Mathf.InverseLerp(Screen.width - innerEdge, Screen.width - outerEdge, clampedX);
				
				translation.x += maxPanSpeed * speedLerp * Time.deltaTime;
			}
			if (touchPos.y <= innerEdge) {
				float clampedY = Mathf.Clamp(touchPos.y, outerEdge, innerEdge);
				float speedLerp = 1.00f - Mathf.InverseLerp(outerEdge, innerEdge, clampedY);
				
				// Screen y drives the camera's world z.
				translation.z -= maxPanSpeed * speedLerp * Time.deltaTime;
			} else if (touchPos.y >= Screen.height - innerEdge) {
				float clampedY = Mathf.Clamp(touchPos.y, Screen.height - innerEdge, Screen.height - outerEdge);
				float speedLerp = Mathf.InverseLerp(Screen.height - innerEdge, Screen.height - outerEdge, clampedY);
				
				translation.z += maxPanSpeed * speedLerp * Time.deltaTime;
			}
			_gameCam.transform.localPosition += translation;
			
		}
		
		void HandleTouchMovementSpeed(TouchInfo inTouch)
		{
			// Only a fast drag, with smoothed speed above rippleDisturbSpeed, makes regular
			// ripples, while direction ripples are checked every frame.
			if (inTouch.filteredSpeed > rippleDisturbSpeed) {
				DoRipple(inTouch, false);
			}
			
			DoRippleDirection(inTouch);
		}
		
		void DoRipple(TouchInfo inTouch, bool doBurst)
		{
			Vector3 pos = inTouch.worldPos;
			// lastRippleTime starts at 0, so a record's first ripple skips both throttles.
			if (inTouch.lastRippleTime > 0.0f) {
				// Only re-create ripple after cooldown time has been completed
				float timeDelta = Time.time - inTouch.lastRippleTime;
				// For example, with a cooldown of 0.25 and a minimum distance of 0.5, a touch 0.3
				// s later but only 0.4 units away makes no ripple.
				if (timeDelta <= rippleCooldownTime) {
					return;
				}
				// Additionally only re-create ripple if we've moved a certain distance away
				float posDelta = Vector3.Distance(pos, inTouch.lastRipplePos);
				if (posDelta <= rippleMinDistance) {
					return;
				}
			}

			// The water sound plays for every ripple that gets past the throttles.
			TouchPoolAudio.PlayWater();
			// Check for creatures within a certain radius of the touch
			Ray touchRay = _gameCam.ScreenPointToRay(inTouch.screenPos);
            RaycastHit[] hits = Physics.SphereCastAll(touchRay, rippleDisturbRadius, _gameCam.farClipPlane, interactLayerMask.value);
			foreach (RaycastHit hit in hits) {
			  	GameObject hitObject = hit.rigidbody.gameObject;
				Creature creature = hitObject.GetComponent<Creature>();
				if (creature) {
					bool doDisturb = true;
					// Randomly don't disturb if we are constantly creating burst ripples
					if (doBurst && creature.creatureType == CreatureType.HermitCrab) {
						float randValue = Random.value;
						if (randValue > 0.5f) {
							doDisturb = false;
						}
					}
					
					if (doDisturb) {
						creature.Frightened();
					}
				}
			}
			
			if (rippleDistortion != null) {
				// Create distortion ripple
				GameObject ripple = Instantiate(rippleDistortion) as GameObject;
				ripple.transform.parent = rippleContainer;
				ripple.transform.position = inTouch.worldPos;
				// Distortion ripples are tracked so Update can destroy them once they deactivate.
				_ripples.Add(ripple);
			}
			if (rippleFx != null) {
				// Create particle ripple
				rippleFx.transform.position = inTouch.worldPos;
				// A burst runs the particle system's EmitBurstCycle coroutine, while a drag ripple
				// emits a single particle.
				if (doBurst) {
					// Create burst
					StartCoroutine(rippleFx.EmitBurstCycle());
				} else {
					rippleFx.Emit(1);
				}
			}
			inTouch.lastRipplePos = pos;
			// Resetting the direction anchor here keeps a direction ripple from spawning right on
			// top of this one.
			inTouch.lastRippleDirPos = pos;
			inTouch.lastRippleTime = Time.time;
			
		}
		
		void DoRippleDirection(TouchInfo inTouch)
		{
			Vector3 pos = inTouch.worldPos;
			// Only re-create ripple if we've moved a certain distance away
			const float rippleDirectionStepSize = 0.33f;
			// The anchor only moves once the touch has travelled more than 0.33 units, so slow
			// drags build up distance until a ripple spawns facing along the movement.
			float posDelta = Vector3.Distance(pos, inTouch.lastRippleDirPos);
			if (posDelta <= rippleDirectionStepSize) {
				return;
			}
			if (rippleDirectionDistortion) {
				Vector3 delta = pos - inTouch.lastRippleDirPos;
				GameObject ripple = Instantiate(rippleDirectionDistortion) as GameObject;
				ripple.transform.parent = rippleContainer;
				ripple.transform.position = inTouch.worldPos;
				ripple.transform.forward = delta;
				_ripples.Add(ripple);
			}
			inTouch.lastRippleDirPos = pos;
		}
		
		/// <summary>
		/// Called when the game pauses. Hovers are ended first so their indicator slots return to
		/// the UI. Fingers still down come back as new records with their current phase, not Began,
		/// so they make no burst ripple.
		/// </summary>
		public void CancelAllTouches()
		{
			foreach(TouchInfo touch in _currentTouches) {
				EndObjectHover(touch);
			}
			_currentTouches.Clear();
		}
        /// <summary>
        /// Ripple distortion objects still spawn; only the camera that renders them and the
        /// overlays are switched off.
        /// </summary>
        private void DisableDistortionEffects()
        {
        	if (distortionCamera) {
				distortionCamera.enabled = false;
			}
			if (distortionOverlay) {
				distortionOverlay.enabled = false;
			}
			if (distortionOverlayImage) {
				distortionOverlayImage.enabled = false;
			}
			distortionEnabled = false;
        }
		
        private void DetectLowQuality()
        {
			// Once distortion is disabled, checking stops, and nothing here turns it back on.
			if (distortionEnabled) {
	            // One fast frame resets the timer, so only an unbroken 2 seconds of slow frames
	            // disables distortion.
	            if (Time.smoothDeltaTime > cLowQualityThreshold)                              // If this is a poorly performing frame
	                lowQualityTimer += Time.deltaTime;                                        // Increment timer
	            else
	                lowQualityTimer = 0f;                                                       // Otherwise reset timer
	            if (lowQualityTimer >= cLowQualityMaxTime)                                    // If time exeeds maximum allowed
					DisableDistortionEffects();
           }		
        }
    }
}
