/*
 * Moves an avatar or pet through the world each frame and keeps its animation, ground contact,
 * detail level and dirt shading in step with that motion. MUpdate re-reads the ground with
 * RaycastToGround and rebuilds speed settings from the surface or the active suit. It then moves
 * the actor from one source: queued path and network nodes, a local drag, a smooth follow target,
 * or none. Taps and drags become navmesh paths split into roughly one-unit Move nodes, which
 * ProcessUpdateNodeQueue walks in order, and the local avatar reports its position and rotation
 * back through AvatarXtHandler. LateUpdate turns the local avatar's head into turns and updates
 * dirt shading, whose state for the local avatar and its pet lives in static fields rather than on
 * this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[ManagedBehaviourManagerAttribute("AvatarManager")]
public sealed class Actor_Mover_World : ManagedBehaviour
{	
    /// <summary>
    /// When set, NavigatePlayerOnWorldDrag ignores screen drags; drags passed with inFromInput true
    /// still move the actor.
    /// </summary>
    public bool ignoreTouchNavigation;
    
	private GameObject _spinArrow = null;
	
	/// <summary>
	/// Scratch holder reused by RaycastToGround while converting a hit collider's name to its
	/// cached lower-case form.
	/// </summary>
	private string _tempCollisionName;

	/// <summary>
	/// Units per second over the last frame, set by MUpdateMovementAnimation from the distance to
	/// _lastMovementPosition.
	/// </summary>
	public float VelocityMagnitude
	{
		get;
		private set;
	}
	public float VelocityMaxSpeedPercent
	{
		get
		{
            // Fraction of navMaxSpeed clamped to 0..1; for example 5 units per second against the
            // default 10 gives 0.5, and 15 gives 1.
            return Mathf.Clamp01(VelocityMagnitude / navMaxSpeed);
		}
	}
	
	
	private GameObject SpinArrow
	{	
		get
		{
			// Created lazily and only for the local avatar; for any other actor this stays null,
			// so SetSpinLock shows no arrow for it.
			if(_spinArrow == null && IsLocal)
			{
				_spinArrow = Instantiate(SingletonManagerBase<AJPWWindowManager>.instance.uiActorSpinArrowPrefab);
				// Parented with worldPositionStays false so the arrow keeps its prefab local
				// offsets relative to the actor.
				_spinArrow.transform.SetParent(transform, false);
			}
			return _spinArrow;
		}
	}
	
	public bool SpinLock
	{	
		get
		{
			return _spinLock;
		}	
	}

	private ActorMoverState _state = ActorMoverState.MoveInWorld;
	
	public ActorMoverState State
	{
		get {return _state;}
		set
		{
			_state = value;
			// These states move the actor by other means, so queued path nodes are dropped to keep
			// ProcessUpdateNodeQueue from pulling it back toward stale positions.
			if ( _state == ActorMoverState.Slide || _state == ActorMoverState.ParentedToAnimatedTransform || _state == ActorMoverState.Switch )
			{
				//prevent nav glitches
				ClearNavigationQueue();
			}
			// Leaving without sync: position updates still waiting to be sent for the local avatar
			// are discarded.
			if ( _state == ActorMoverState.WorldExitTransitionNoSync && IsLocal )
			{
				AvatarXtHandler.ClearAvatarUpdateQueue();
			}
		}
	}
	
	private bool _meshChecked;
	private ActorMesh _mesh;
	public ActorMesh Mesh
	{
		get
		{
			// After the first lookup the cached result, even a null one, is returned without
			// another GetComponent call.
			if ( _meshChecked )
			{
				return _mesh;
			}
			if ( _mesh == null )
			{
				_mesh = GetComponent<ActorMesh>();
				_meshChecked = true;
			}
			return _mesh;
		}		
	}
	
	private bool _charControllerChecked;
	private CharacterController _charController;
	public CharacterController CharController
	{
		get
		{
			// GetComponent runs at most once; if the controller is later destroyed
			// (MUpdateSmoothFollowTarget does this), Unity's null comparison makes this getter
			// return null from then on.
			if ( !_charControllerChecked && _charController == null )
			{
				_charControllerChecked = true;
				_charController = GetComponent<CharacterController>();
			}
			return _charController;
		}
	}
	
	/// <summary>
	/// Write-only from outside; read each frame by
	/// MUpdateAnimAndSpeedFromGroundAndSpecialAccessories, which turns it into a 0.4 speed
	/// multiplier.
	/// </summary>
	private bool _forceWalk = false;
	public bool ForceWalk
	{
		set
		{
			_forceWalk = value;
		}
	}

	private Transform[] _followTargets;

	public bool HasUpdateNodeQueue()
	{
		return _updateNodeQueue.Count > 0;
	}

	public Transform[] FollowTargets
	{
		get
		{
			return _followTargets;
		}
		set
		{
			_followTargets = value;
		}
	}

	public Transform ClosestFollowTarget
	{
		get
		{
			// Returns element 0 of FollowTargets; no distance comparison is made here, so the
			// array's order decides which target is followed.
			if(_followTargets == null || _followTargets.Length == 0)
			{
				return null;
			}
			return _followTargets[0];
		} 
	}

	private float _fallingTimer = 0;
	
	/// <summary>
	/// The starting value 3 also marks the value as not yet loaded.
	/// </summary>
	private float _fallTime = 3;	
	public float FallTime
	{
		get
		{
			// While the cached value still equals 3, the chart value keyed "35207" is looked up
			// with _navRotateSmoothTime (0.25) as the fallback; MUpdateFalling compares its
			// falling timer in seconds against this.
			if ( _fallTime == 3 )
			{
				_fallTime = GlobalChartData.GetFloatWithDefID("35207", _navRotateSmoothTime);
			}
			return _fallTime;
		}
	}
	
	private bool _isAboveAccessory = false;
	private bool _movedLastUpdate = false;
	private TrampolineBounce _trampolineBounce = null;
	
	/// <summary>
	/// Maps each collider name to its lower-case form so RaycastToGround, which runs most frames,
	/// calls ToLower only once per distinct name.
	/// </summary>
	private Dictionary<string, string> currentGroundCollisionNameToLowerDict = new Dictionary<string, string>();
	/// <summary>
	/// Lower-case name of the ground collider under this actor, or empty when RaycastToGround finds
	/// no TouchCollision ground; it drives surface lookups for speed, trampolines and dirt.
	/// </summary>
	private string _currentGroundCollisionName = string.Empty;
	public string CurrentGroundCollisionName
	{
		get
		{
			return _currentGroundCollisionName;
		}
	}
	
	/// <summary>
	/// Ground name recorded at the moment the dirt shader last switched on.
	/// </summary>
	private string _currentDirtCollisionName = string.Empty;
	public string CurrentDirtCollisionName
	{
		get
		{
			return _currentDirtCollisionName;
		}
	}
	
	/// <summary>
	/// Time at which an idle Medium-LOD actor began standing still; MUpdateLOD marks the mesh
	/// static after 2 seconds.
	/// </summary>
	private double? _lastStaticTime;

    /// <summary>
    /// Set by outside code; Teleport resets it to false.
    /// </summary>
    [System.NonSerialized]
    public bool noTriggerGateUntilTeleport = false;
	
	/// <summary>
	/// MUpdateLOD reruns its distance checks every 0.2 seconds rather than every frame.
	/// </summary>
	private float _lodUpdateTime = 0.2f;	
	private float _lodUpdateTimer = 0;
	
	/// <summary>
	/// When true, MStart creates marker primitives and tap handling moves them to the raycast hits
	/// and the chosen destination.
	/// </summary>
	private bool _debugTouchShapes = false;
	private GameObject _touchLocalPlane;
	private GameObject _touchCube;
	private GameObject _touchSphere;
	private GameObject _touchCylinder;
	
	//Navigation
	private List<AvatarUpdateNode> _updateNodeQueue = new List<AvatarUpdateNode>();
	/// <summary>
	/// Holds SlideAction and Destroy nodes, consumed one per frame by MUpdateOnSlide while State is
	/// Slide.
	/// </summary>
	private List<AvatarUpdateNode> _slideUpdateNodeQueue = new List<AvatarUpdateNode>();
	private ActorMoverNavType _navType;
	
	/// <summary>
	/// Floor for drag speed and for the arrival slowdown in ProcessUpdateNodeQueue.
	/// </summary>
	private const float _navMinSpeed = 1.0f;
	//This is the net avatar speed. Everyone will move the same speed. Just if the avatar has to go slower
	//because the avatar animation is slow, the speed will be slower
	[System.NonSerialized]
	public float navMaxSpeed = 10;
	private const float _navNetworkTopSpeed = 9.0f;
	private const float _navRotateSmoothTime = 0.25f;
	[System.NonSerialized]
	public Transform exitDestination = null;
	/// <summary>
	/// Under WalkAndRun, a _speedPercent of 0.6 or more selects the run blend value.
	/// </summary>
	private const float _navRunAtSpeedPercent = 0.6f;
	/// <summary>
	/// Rebuilt every frame by MUpdateAnimAndSpeedFromGroundAndSpecialAccessories; scales drag
	/// movement and the local avatar's path speed.
	/// </summary>
	private float _navCurrentSpeedMultiplier = 1.0f;
	/// <summary>
	/// Rate per second at which _blendToAnimSpeed approaches its target; the urgent-run hover suit
	/// lowers it to 1.
	/// </summary>
	private float _navCurrentBlendAnimSpeedMultiplier = 3.0f;
	private bool _navTouching;
	private bool _navDragging;
	private Vector3 _navDragMoveVector;
	/// <summary>
	/// _navStartTimer uses -1 for unset; the NavStartTimer getter replaces that with _navStartTime.
	/// </summary>
	private float _navStartTime = 0.5f;
	private float  _navStartTimer = -1f;
	
	private float? _navCurrentOverrideAnimationSpeed;
	private ActorMoverRunType _navCurrentRunType;
	private float _navCurrentSpeed;
	/// <summary>
	/// Distances for the current queued path: the total is set by QueuedNavigateToPos, both
	/// traveled values grow in ProcessUpdateNodeQueue, and the segment value returns to 0 whenever
	/// a node is removed.
	/// </summary>
	private float _navCurrentTotalDist;
	private float _navCurrentTraveledDist;
	private float _navCurrentSegmentTraveledDist;
	
	private float _navRotateSmoothVelocity;
	private Vector3 _navFollowTargetSmoothVelocity;
	/// <summary>
	/// Rotation snap request consumed by MUpdateRotationSnap; a null _snapSpeed means the default
	/// slerp rate of 10 per second.
	/// </summary>
	private bool _isSnappingRotation = false;
	private Quaternion _snapQuaternion = Quaternion.identity;
	private float? _snapSpeed = null;
	private Animation _parentedToTransformAnimation;
	/// <summary>
	/// _lastPosition and _lastRotation are taken at the start of MUpdate, so later comparisons in
	/// the same frame detect movement made during that update.
	/// </summary>
	private Vector3 _lastPosition;
	/// <summary>
	/// Stored at the end of MUpdate and used by the next frame's MUpdateMovementAnimation to
	/// compute VelocityMagnitude.
	/// </summary>
	private Vector3 _lastMovementPosition;
	private Quaternion _lastRotation;
	/// <summary>
	/// Smoothed head yaw in degrees that LateUpdate applies to the head node.
	/// </summary>
	private float _currentHeadY;
	private Vector3 _groundNormal;
	private Vector3 _groundPoint;
	private GameObject _currentGroundCollisionObject;

    //Animation
    private float _smoothVelocity = 0;
    private float _speedPercent = 0;
    private float _blendToAnimSpeed = 0;
    /// <summary>
    /// Squared LOD distance thresholds, read lazily from chart data.
    /// </summary>
    private float? _lodMinDist;
    private float? _lodMaxDist;
    private ActorMoverEnvironmentalEffect _envEffect;
	
	private bool? _isLocal = null;
	public bool IsLocal
	{
		get
		{
			// Decided once Avatar_Local.instance exists, by comparing meshes; before that it
			// reports false without caching, so the check repeats on each read.
			if ( !_isLocal.HasValue && Avatar_Local.instance != null )
			{
				_isLocal = Avatar_Local.instance.Mesh == Mesh;
			}
			return _isLocal.HasValue ? _isLocal.Value : false;
		}
	}

	private bool? _isLocalOwnedPet = null;
	public bool IsLocalOwnedPet
	{
		get
		{
			if ( !_isLocalOwnedPet.HasValue && Avatar_Local.instance != null )
			{
				// Same lazy rule as IsLocal, matched against the local avatar's active pet.
				_isLocalOwnedPet = Avatar_Local.instance.ActivePet != null && Avatar_Local.instance.ActivePet.Mesh == Mesh;
			}
			return _isLocalOwnedPet.HasValue ? _isLocalOwnedPet.Value : false;
		}
	}
	
	/// <summary>
	/// Null makes UpdateDirtColors treat whatever ground name comes next as a change.
	/// </summary>
	private string _lastGroundCollisionName = null;
	private bool _dirtShaderEnabled = false;
	private Color _dirtCurrentColor = Color.white;
	private float _dirtLastSetColorTime;
	private float _dirtLastServerUpdateAlpha;
	private float _dirtLastServerUpdateTime;
	private float _dirtAccel;
	private float _dirtCurrentLerp;
	private Color _dirtTargetColor = Color.white;
	
	public bool DirtShaderEnabled
	{
		get { return _dirtShaderEnabled; }
	}
	
	/// <summary>
	/// For the local avatar and its pet these values are kept in static fields on Avatar_Local and
	/// Actor_Pet, outside this component instance; every other actor uses its own field.
	/// dirtCurrentLerp and dirtTargetColor below follow the same routing.
	/// </summary>
	private float dirtAccel
	{
		get
		{
			if ( IsLocal )
			{
				return Avatar_Local.persistentDirtAccel;
			}
			else if ( IsLocalOwnedPet )
			{
				return Actor_Pet.persistentDirtAccel;
			}
			else
			{
				return _dirtAccel;
			}
		}
		set
		{
			if ( IsLocal )
			{
				Avatar_Local.persistentDirtAccel = value;
			}
			else if ( IsLocalOwnedPet )
			{
				Actor_Pet.persistentDirtAccel = value;
			}
			else
			{
				_dirtAccel = value;
			}
		}
	}
	
	private float dirtCurrentLerp
	{
		get
		{
			if ( IsLocal )
			{
				return Avatar_Local.persistentDirtCurrentLerp;
			}
			else if ( IsLocalOwnedPet )
			{
				return Actor_Pet.persistentDirtCurrentLerp;
			}
			else
			{
				return _dirtCurrentLerp;
			}
		}
		set
		{
			if ( IsLocal )
			{
				Avatar_Local.persistentDirtCurrentLerp = value;
			}
			else if ( IsLocalOwnedPet )
			{
				Actor_Pet.persistentDirtCurrentLerp = value;
			}
			else
			{
				_dirtCurrentLerp = value;
			}
		}
	}
	
	private Color dirtTargetColor
	{
		get
		{
			if ( IsLocal )
			{
				return Avatar_Local.persistentDirtTargetColor;
			}
			else if ( IsLocalOwnedPet )
			{
				return Actor_Pet.persistentDirtTargetColor;
			}
			else
			{
				return _dirtTargetColor;
			}
		}
		set
		{
			if ( IsLocal )
			{
				Avatar_Local.persistentDirtTargetColor = value;
			}
			else if ( IsLocalOwnedPet )
			{
				Actor_Pet.persistentDirtTargetColor = value;
			}
			else
			{
				_dirtTargetColor = value;
			}
		}
	}
	
	/// <summary>
	/// Writes through the routing properties, so values for the local avatar and its pet land in
	/// the static storage.
	/// </summary>
	public void SetDirtColor( Color inTargetColor, float inAccel, float inCurrentLerp )
	{
		dirtTargetColor = inTargetColor;
		dirtAccel = inAccel;
		dirtCurrentLerp = inCurrentLerp;
	}
	
	//Wait to apply the environmental effects until all the accessories have been built and everything is in its proper position.
	//We can't ride trampolines until then, and we don't want to have weird graphics residues.
	//Just call it and forget it.
	public IEnumerator QueueSetEnvironmentalEffect(ActorMoverEnvironmentalEffect envEffect, float currentAlpha)
	{
		// Polls at each frame end; the effect is applied only after switching has ended and the
		// mesh's accessories are built.
		while ( State == ActorMoverState.Switch )
		{
			yield return new WaitForEndOfFrame();
		}
		while ( !Mesh.finishedBuildingAccessories )
		{
			yield return new WaitForEndOfFrame();
		}
		SetEnvironmentalEffect( envEffect, currentAlpha );
	}
	
	/// <summary>
	/// Only Muddy has an effect; any other value records None and leaves the dirt state untouched.
	/// </summary>
	private void SetEnvironmentalEffect( ActorMoverEnvironmentalEffect envEffect, float currentAlpha )
	{
		switch ( envEffect )
		{
			case ActorMoverEnvironmentalEffect.Muddy:
				dirtTargetColor = new Color(0.17f, 0.08f, 0.025f);
				_dirtCurrentColor = dirtTargetColor;
				// UpdateDirtColors reevaluates the surface only when the current ground name
				// differs from this value.
				_lastGroundCollisionName = "collision_mud";
				dirtAccel = 0.5f;
				_dirtShaderEnabled = true;
				Mesh.SetMultiShaderDirty( true );
				// A zero timestamp makes the next UpdateDirtColors pass push the color at once,
				// because Time.time minus 0 passes its 0.25-second check.
				_dirtLastSetColorTime = 0;
				// Inverse of the alpha mapping in UpdateDirtColors (alpha = lerp × 0.95): an alpha
				// of 0.475 restores a lerp of 0.5.
				dirtCurrentLerp = currentAlpha / 0.95f;
				break;
			default:	//"None"
				_envEffect = ActorMoverEnvironmentalEffect.None;
				return;	//Return early or we'll override the last condition.
		}
		
		_envEffect = envEffect;
		_dirtCurrentColor.a = currentAlpha;
	}
	
	//Called after building accessories to resolve some visibility issues.
	public void ForceUpdateDirtColors()
	{
		// Nothing to refresh while the dirt shader is off.
		if ( !_dirtShaderEnabled )
		{
			return;
		}
		
		Mesh.SetMultiShaderDirty( true );
		Mesh.SetMultiShaderDirtyColor( _dirtCurrentColor );
	}
	
	/// <summary>
	/// Called every LateUpdate and from ResetGround. It sets a growth or fade rate from the ground
	/// surface, switches the shader on or off, and applies and reports the resulting color.
	/// </summary>
	private void UpdateDirtColors()
	{
		if ( !Mesh.finishedBuildingAccessories )
		{
			return;
		}
	
		// Surface rules run only when the ground name changes: mud sets its color and grows dirt
		// at 0.5 per second, water removes it at 0.25 per second, and any other or unknown surface
		// at 0.05 per second. Removal is set only when the rate is already nonzero, so clean
		// actors stay untouched.
		if ( _currentGroundCollisionName != _lastGroundCollisionName )
		{
			WorldSurfaceDef surfaceDef = ChartDataObject<WorldSurfaceDef, WorldSurfaceChartData>.instance.SurfaceDict.GetExistingEntryOrNull(_currentGroundCollisionName);
			if ( surfaceDef != null )
			{
				switch ( surfaceDef.surfaceType )
				{
				    case WorldSurfaceType.Mud:
                        dirtTargetColor = surfaceDef.mudColor;
						dirtAccel = 0.5f;
						_envEffect = ActorMoverEnvironmentalEffect.Muddy;
				        break;
				    case WorldSurfaceType.Water:
                        if ( dirtAccel != 0 )
						{
							dirtAccel = -0.25f;
						}
				        break;
				    default:
						if ( dirtAccel != 0 )
						{
							dirtAccel = -0.05f;
						}
				        break;
				}
			}
			else if ( dirtAccel != 0 ) 
			{
				dirtAccel = -0.05f;
			}
			_lastGroundCollisionName = _currentGroundCollisionName;
		}
		
		//Start shader
		if ( !_dirtShaderEnabled && dirtAccel != 0 ) 
		{
			// Any nonzero rate turns the shader on, including a negative one restored for a dirty
			// local avatar.
			_dirtShaderEnabled = true;
			_currentDirtCollisionName = _currentGroundCollisionName;
			Mesh.SetMultiShaderDirty( true );
			_dirtLastSetColorTime = 0;
		}
		//Cleanup
		else if ( _dirtShaderEnabled && dirtCurrentLerp <= 0.25f && dirtAccel <= 0)
		{
			// Cleanup happens once dirt has faded to a lerp of 0.25 or less while not growing; at
			// -0.05 per second a full lerp of 1 needs 15 seconds to get there, and at water's
			// -0.25 needs 3.
			_dirtShaderEnabled = false;
			dirtAccel = 0;
			Mesh.SetMultiShaderDirty(false);
			_dirtLastSetColorTime = 0;
			_envEffect = ActorMoverEnvironmentalEffect.None;
			if ( IsLocal )
			{
				AvatarXtHandler.RequestAvatarEnviornmentalEffect( _envEffect, 0f );
			}
		}
		
		//If we want to show the dirt shader, set its state
		if ( _dirtShaderEnabled )
		{
			// Seconds since the last server report, counted only while the shader is on.
			_dirtLastServerUpdateTime += Time.deltaTime;
			// Lerp moves by the rate per second and is clamped to 0..1; at 0.5 per second going
			// from clean to fully dirty takes 2 seconds.
			dirtCurrentLerp = Mathf.Clamp01(dirtCurrentLerp + dirtAccel * Time.deltaTime);
			// Mesh color updates are throttled to one every 0.25 seconds, and alpha tops out at
			// 0.95.
			if ( Time.time - _dirtLastSetColorTime >= 0.25f )
			{
				_dirtCurrentColor = dirtTargetColor;
				_dirtCurrentColor.a = dirtCurrentLerp * 0.95f;
				
				Mesh.SetMultiShaderDirtyColor(_dirtCurrentColor);
				_dirtLastSetColorTime = Time.time;
				
				// Only the local avatar reports dirt, and only when more than a second has passed
				// and alpha has changed by at least 0.15 since the last report.
				if ( !IsLocal )
				{
					return;
				}
				if ( _dirtLastServerUpdateTime <= 1f )
				{
					return;
				}
				if ( System.Math.Abs(_dirtLastServerUpdateAlpha - _dirtCurrentColor.a) < 0.15f )
				{
					return;
				}
				
				_dirtLastServerUpdateAlpha = _dirtCurrentColor.a;
				_dirtLastServerUpdateTime = 0;
				AvatarXtHandler.RequestAvatarEnviornmentalEffect( _envEffect, _dirtCurrentColor.a );
			}
		}
	}
	
	public void ResetGround()
	{
		// Clearing these makes the following UpdateDirtColors pass re-read the surface and restart
		// the shader if dirt is still changing.
		_lastGroundCollisionName = null;
		_dirtShaderEnabled = false;
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
		UpdateDirtColors();
	}
	
	//Smooth follow
	private void MUpdateSmoothFollowTarget()
	{
		// MUpdate calls this only when FollowTargets has elements, so the target is not null here.
		// Position is smooth-damped toward it with a 0.3-second time, capped at navMaxSpeed and
		// driven by unscaled time.
		Vector3 cCurrentPosition = CachedTrans.position;
		Quaternion cCurrentRotation = CachedTrans.rotation;
		Transform cFollowTarget = ClosestFollowTarget;
		Vector3 cFollowTargetDist = cFollowTarget.position - cCurrentPosition;
		
		Vector3 cCurrentEuler = CachedTrans.rotation.eulerAngles;
		Vector3 cNewPosition = Vector3.SmoothDamp(cCurrentPosition, cFollowTarget.position, ref _navFollowTargetSmoothVelocity, 0.3f, navMaxSpeed, Time.unscaledDeltaTime);
		
		//If we're arriving or smooth damping, go forward
		if ( VelocityMagnitude <= 0.75f && cFollowTargetDist.sqrMagnitude < 3 * 3 )
		{
			// Near the target (under 3 units) and nearly stopped, the actor turns toward world yaw
			// 180 at a slerp rate of 5 per second, skipping changes under 0.05 degrees.
			Quaternion cNewQuat = Quaternion.Euler(cCurrentEuler.x, 180, cCurrentEuler.z);
			float cAngle = Mathf.Abs(Quaternion.Angle(cCurrentRotation, cNewQuat));
			if ( cAngle >= 0.05f )
			{
				CachedTrans.rotation = Quaternion.Slerp(CachedTrans.rotation,
													cNewQuat,
													Time.deltaTime * 5);
			}
		}
		else
		{
			// Otherwise yaw is smooth-damped toward the target's direction; a zero offset falls
			// back to yaw 0.
			Vector3 cLookRotation = cFollowTargetDist != Vector3.zero ? Quaternion.LookRotation(cFollowTargetDist).eulerAngles : Vector3.zero;
			Quaternion cNewQuat = Quaternion.Euler(cCurrentEuler.x,
													Mathf.SmoothDampAngle(cCurrentEuler.y, cLookRotation.y, ref _navRotateSmoothVelocity, _navRotateSmoothTime),
													cCurrentEuler.z);
			
			float cAngle = Mathf.Abs(Quaternion.Angle(cCurrentRotation, cNewQuat));
			if ( cAngle >= 0.05f )
			{
				CachedTrans.rotation = cNewQuat;
			}
		}

		//Only other users are grounded
		if ( !IsLocalOwnedPet || CharController == null || (CharController != null && !CharController.enabled) )
		{
			// Anything other than the local pet with an enabled controller is pinned to the last
			// ground height, moves only when the step exceeds 0.01 units, and loses any
			// CharacterController.
			cNewPosition.y = _groundPoint.y;
			
			//Reduce jitter, but add a stop in our velocity when nav ends
			float cDistSqr = (cNewPosition - cCurrentPosition).magnitude;
			if ( cDistSqr > 0.01f )
			{
				CachedTrans.position = cNewPosition;
			}
			
			if ( CharController != null )
			{
				Destroy(CharController);
			}
		}
		//Local owned pet only adjusts falling
		else if ( CharController != null)
		{
			//Reduce jitter, but add a stop in our velocity when nav ends
			float dist = (cNewPosition - cCurrentPosition).magnitude;
			// The local pet moves through its controller so collisions apply, and is pushed down 1
			// unit whenever it is not grounded.
			if ( dist >= 0.005f )
			{
				CharController.Move(cNewPosition - cCurrentPosition);
			}

			if ( !CharController.isGrounded )
			{
				CharController.Move(Vector3.up * -1);
			}
		}
	}
	
	private void MUpdateDragNavigation()
	{
		// Turns toward the flattened drag vector and moves along it through the controller, scaled
		// by this frame's surface speed multiplier.
		Vector3 cMoveVector = _navDragMoveVector;
		cMoveVector.y = 0;
		Vector3 cLookRotation = _navDragMoveVector != Vector3.zero ? Quaternion.LookRotation(cMoveVector).eulerAngles : Vector3.zero;
		Vector3 cCurrentEuler = CachedTrans.rotation.eulerAngles;
		CachedTrans.rotation = Quaternion.Euler(cCurrentEuler.x,
												Mathf.SmoothDampAngle(cCurrentEuler.y, cLookRotation.y, ref _navRotateSmoothVelocity, _navRotateSmoothTime),
												cCurrentEuler.z);
		
		//Keep pushing down so we stay grounded
		cMoveVector.y = -1;
		CharController.SimpleMove(cMoveVector * _navCurrentSpeedMultiplier);
		
		//Slow down the drag until it runs out
		_navDragMoveVector *= 0.9f;
		// The vector shrinks 10 percent per frame and is zeroed below 0.05; from 10 that takes
		// about 51 frames, so the coasting distance depends on frame rate.
		if ( _navDragMoveVector.magnitude <= 0.05f )
		{
			_navDragMoveVector = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Returns true when the touch or input produced a drag velocity. Screen touches are compared
	/// with the avatar in viewport space; callers passing inFromInput supply a direction directly
	/// and skip the touch and ignore checks.
	/// </summary>
	public bool NavigatePlayerOnWorldDrag(Vector2 inTouchPos, bool inFromInput = false)
	{
		if ( ignoreTouchNavigation && !inFromInput )
		{
			return false;
		}
		
		// Screen drags need BeginNavigationTouch to have been called first.
		if ( !_navTouching && !inFromInput )
		{
			return false;
		}
		
		if ( State == ActorMoverState.Slide )
		{
			return false;
		}
		
		if ( State == ActorMoverState.WorldExitTransition || State == ActorMoverState.WorldExitTransitionNoSync )
		{
			return false;
		}
		
		//Clear nav
		ClearNavigationQueue();

		Vector3 cMoveVector = Vector3.zero;
		
		if ( !inFromInput )
		{
			// Both points are in viewport units (0..1 across the screen), so the distances below
			// are screen fractions; the vertical screen offset becomes world z.
			Vector2 cAvatarPos = PlayerCamera.instance.CachedCamera.WorldToViewportPoint(CachedTrans.position);
			Vector2 cTouchPos = PlayerCamera.instance.CachedCamera.ScreenToViewportPoint(inTouchPos);
			Vector2 cMoveVector2 = cTouchPos - cAvatarPos;
			cMoveVector = new Vector3(cMoveVector2.x, 0.0f, cMoveVector2.y);
			float cDist = Vector3.Distance(cAvatarPos, cTouchPos);
			// Before a drag starts, a touch within 0.1 of the avatar, or any touch while
			// spin-locked, only turns the avatar in place: it sets spin lock and, if at least 0.01
			// away, a snap rotation toward the touch.
			if ( !_navDragging )
			{
				if ( !Mesh.IsMovementAnimation || _spinLock )
				{				
					//If we haven't started moving, tapping on the avatar snaps us forward
					if ( cDist <= 0.1f || _spinLock )
					{
						if ( cDist >= 0.01f )
						{
							_snapQuaternion = Quaternion.LookRotation(cMoveVector, Vector3.up);
							_snapSpeed = null;
							_isSnappingRotation = true;	
						}
						SetSpinLock(true);
						return false;
					}
				}
			}
			// Touches within 0.02 of the avatar are ignored, so tiny movements do not start a
			// drag.
			if ( cDist <= 0.02f )
			{
				return false;
			}
			_navDragging = true;
		}
		else
		{
			// The passed vector's x and y become world x and z.
			cMoveVector = new Vector3(inTouchPos.x, 0.0f, inTouchPos.y);
		}
		
				
		_isSnappingRotation = false;
		if ( !Mesh.IsMovementAnimation )
		{
			Mesh.IsMovementAnimation = true;
		}
		Mesh.SetAnimationSpeed(1.0f);
		

		//Prevent faster speeds in the light zoom
		_navDragMoveVector = cMoveVector * 20;
		// Scaled by 20 then clamped to the range _navMinSpeed..navMaxSpeed: a 0.3 viewport offset
		// gives 6, 0.03 gives 0.6 which is raised to 1, and 0.8 gives 16 which is cut to 10 with
		// the default maximum.
		if ( _navDragMoveVector.magnitude < _navMinSpeed )
		{
			_navDragMoveVector = _navDragMoveVector.normalized * _navMinSpeed;
		}
		else if ( _navDragMoveVector.magnitude > navMaxSpeed )
		{
			_navDragMoveVector = _navDragMoveVector.normalized * navMaxSpeed;
		}
		return true;
	}
	
	/// <summary>
	/// Turns a screen tap into a navmesh destination and returns true when one was chosen, even
	/// when the local avatar is not built or not in MoveInWorld and so no path is set. The state
	/// checks read the local avatar's mover rather than this instance.
	/// </summary>
	public bool NavigatePlayerOnWorldTap(Vector2 inTouchPos)
	{
		if ( PlayerCamera.instance == null || PlayerCamera.instance.CachedCamera == null || Avatar_Local.instance == null )
		{
			return false;
		}
		
		if ( Avatar_Local.instance == null || Avatar_Local.instance.Mover.State == ActorMoverState.Slide || 
			Avatar_Local.instance.Mover.State == ActorMoverState.WorldExitTransition || Avatar_Local.instance.Mover.State == ActorMoverState.WorldExitTransitionNoSync )
		{
			return false;
		}
		_isSnappingRotation = false;
		_navDragMoveVector = Vector3.zero;
		
		//Sample the world collider and walkable collider
		Vector3 cPlaneRayCollisionP = Vector3.zero;
		bool cPlaneHit = false;
		bool cPlaneHitLocal = false;
		
		Ray cRayFromScreenPoint = PlayerCamera.instance.CachedCamera.ScreenPointToRay( inTouchPos );
		
		RaycastHit cRayHit;
		
		// First ray: world touch geometry. Second ray: the local walkable layer; for the local
		// avatar MStart places a 100 by 100 plane on the layer named TouchCollisionLocal, giving a
		// fallback point at its height.
		int cWorldCollisionLayer = GetLayer.TouchCollision(true);
		if( Physics.Raycast( cRayFromScreenPoint, out cRayHit, Mathf.Infinity, cWorldCollisionLayer ) )
		{
			cPlaneRayCollisionP = cRayHit.point;
			cPlaneHit = true;
			
			if ( _debugTouchShapes )
			{
				_touchCube.transform.position = cPlaneRayCollisionP;
			}
		}
		
		Vector3 cPlaneP = Vector3.zero;
		int cWalkableCollisionLayer = GetLayer.TouchCollisionLocal(true);
		if( Physics.Raycast( cRayFromScreenPoint, out cRayHit, Mathf.Infinity, cWalkableCollisionLayer ) )
		{
			cPlaneP = cRayHit.point;
			
			if ( _debugTouchShapes )
			{
				_touchCylinder.transform.position = cPlaneP;
			}
			cPlaneHitLocal = true;
		}

		//Couch tap, world is priority because we just want to hit the couch.
		if ( SingletonManagerBase<TouchManager>.instance.CurrentSelectionState == TouchSelectionState.Hovering &&
			SingletonManagerBase<TouchManager>.instance.ActiveTouchable != null )
		{
			// A hovered touchable overrides both rays: only the local candidate is used, placed at
			// the touchable's position.
			cPlaneHit = false;
			cPlaneHitLocal = true;
			cPlaneP = SingletonManagerBase<TouchManager>.instance.ActiveTouchable.CachedTrans.position;
			cPlaneRayCollisionP = SingletonManagerBase<TouchManager>.instance.ActiveTouchable.CachedTrans.position;
		}
		
		//If nothing was found, don't waste resources
		if ( !cPlaneHit && !cPlaneHitLocal )
		{
			return false;
		}

		//Check world collision.
		Vector3? cPathPosition = null;
		bool cPlaneFullPath = false;
		NavMeshHit cPlaneNavMeshHit = new NavMeshHit();
		bool cPlaneNavHit = false;

		if ( cPlaneHit )
		{
			float cMaxSampleDistance = 2;
			// Hit points are snapped to the navmesh within 2 units using area mask 1.
			cPlaneNavHit = NavMesh.SamplePosition(cPlaneRayCollisionP, out cPlaneNavMeshHit, cMaxSampleDistance, 1);
		}


		float cPlaneLength = 0;
		//Check whether or not there is a valid path (where last position = target position)
		NavMeshPath cPlaneNavMeshPath = new NavMeshPath();
		// A world target is accepted only if a full path reaches it (last corner within 0.1); the
		// target then becomes the navmesh point.
		if ( cPlaneNavHit && NavMesh.CalculatePath(CachedTrans.position, cPlaneNavMeshHit.position, NavMesh.AllAreas, cPlaneNavMeshPath) && IsFullPath(cPlaneNavMeshPath, cPlaneNavMeshHit.position) )
		{
			cPlaneFullPath = true;
			cPlaneRayCollisionP = cPlaneNavMeshHit.position;
			cPlaneLength = GetPathLength(cPlaneNavMeshPath);
		}
		
		//Check walkable collision
		bool cPlaneFullPathLocal = false;
		NavMeshHit cPlaneNavMeshHitLocal = new NavMeshHit();
		bool cPlaneNavHitLocal = false;
		if ( cPlaneHitLocal )
		{
			cPlaneNavHitLocal = NavMesh.SamplePosition(cPlaneP, out cPlaneNavMeshHitLocal, 2.0f, 1);
		}
		NavMeshPath cPlaneNavMeshPathLocal = new NavMeshPath();
		float cPlaneLengthLocal = 0;
		float cPlaneVariation = 0.0f;
		if ( cPlaneNavHitLocal && NavMesh.CalculatePath(CachedTrans.position, cPlaneNavMeshHitLocal.position, NavMesh.AllAreas, cPlaneNavMeshPathLocal) && IsFullPath(cPlaneNavMeshPathLocal, cPlaneNavMeshHitLocal.position) )
		{
			cPlaneFullPathLocal = true;
			cPlaneP = cPlaneNavMeshHitLocal.position;
			cPlaneLengthLocal = GetPathLength(cPlaneNavMeshPathLocal);
		}
		

		//Get level of angle variation for width and depth, combined
		if ( SingletonManagerBase<TouchManager>.instance.CurrentSelectionState != TouchSelectionState.Hovering ||
			SingletonManagerBase<TouchManager>.instance.ActiveTouchable == null )
		{
			if ( cPlaneFullPathLocal )
			{
				// Path wiggle is measured only for the local candidate and not while a touchable
				// is hovered, so in that case the variation stays 0 and passes the 20 limit.
				cPlaneVariation = GetNavPathAngleVariation(cPlaneNavMeshPathLocal);
			}
		}

		if ( cPlaneFullPath && cPlaneHit && cPlaneLength > 0 )
		{
			// Priority: a reachable world hit, then a local hit whose path varies by 20 or less,
			// then a retry with a 10-unit sample radius that still rejects paths varying by more
			// than 20.
			cPathPosition = cPlaneRayCollisionP;
		}
		else if ( cPlaneFullPathLocal && cPlaneLengthLocal > 0 && cPlaneVariation <= 20 )
		{
			cPathPosition = cPlaneP;
		}
		else if ( cPlaneFullPathLocal )
		{
			//Retry from the end point offsets
			cPlaneNavMeshHitLocal = new NavMeshHit();
			cPlaneNavHitLocal = false;
			cPlaneNavHitLocal = NavMesh.SamplePosition(cPlaneP, out cPlaneNavMeshHitLocal, 10.0f, 1);
			cPlaneNavMeshPathLocal = new NavMeshPath();
			cPlaneLengthLocal = 0;
			if ( cPlaneNavHitLocal && NavMesh.CalculatePath(CachedTrans.position, cPlaneNavMeshHitLocal.position, NavMesh.AllAreas, cPlaneNavMeshPathLocal) && IsFullPath(cPlaneNavMeshPathLocal, cPlaneNavMeshHitLocal.position) )
			{
				cPlaneFullPathLocal = true;
				cPlaneP = cPlaneNavMeshHitLocal.position;
				cPlaneLengthLocal = GetPathLength(cPlaneNavMeshPathLocal);
			}
			if ( cPlaneFullPathLocal && cPlaneLengthLocal > 0 )
			{
				//Check for projection vertical drop
				if ( Mathf.Abs(cPlaneNavMeshHitLocal.position.y - cPlaneP.y) >= 0.1f )
				{
					return false;
				}
				
				cPathPosition = cPlaneNavMeshHitLocal.position;
				float cPlaneVariationX = GetNavPathAngleVariation(cPlaneNavMeshPathLocal);
				if ( cPlaneVariationX > 20 )
				{
					return false;
				}
			}
		}

		if ( !cPathPosition.HasValue )
		{
			return false;
		}
		
		if ( _debugTouchShapes )
		{
			_touchSphere.transform.position = cPathPosition.Value;
		}
		
		// Paths are set only for a fully built local avatar that is free to move in the world.
		if( Avatar_Local.instance != null && Avatar_Local.instance.Mesh.finishedBuilding && 
			Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld )
		{
			SetNavDestination( cPathPosition.Value );
		}
		
		
		return true;	
	}
	
	/// <summary>
	/// Acts only on a change. Locking shows the arrow and starts the fade coroutine; unlocking lets
	/// the running coroutine leave its first loop and fade out.
	/// </summary>
	private void SetSpinLock(bool inBool)
	{
		if(_spinLock != inBool)
		{
			_spinLock = inBool;
			if(SpinArrow != null)
			{
				if(inBool)
				{
					SpinArrow.SetActive(true);
					StopCoroutine(FadeSpinLockArrows());
					StartCoroutine(FadeSpinLockArrows());
				}
			}
		}
	}
	
	/// <summary>
	/// Starting from the first child's current alpha, children fade in at 3 per second up to 0.85
	/// (about 0.28 s from zero) while locked, then out at 2 per second (about 0.43 s from 0.85)
	/// before the arrow is hidden. sharedMaterial changes the material asset itself, so every
	/// renderer using that material changes too.
	/// </summary>
	private IEnumerator FadeSpinLockArrows()
	{	
		Renderer cArrowRenderer = SpinArrow.transform.GetChild(0).GetComponent<Renderer>();
		float cAlpha = cArrowRenderer.sharedMaterial.GetColor("_Color").a;
		while(_spinLock)
		{
			if(cAlpha < 0.85f)
			{
				cAlpha += (3 * Time.deltaTime);
				for(int i=0; i<SpinArrow.transform.childCount; i++)
				{
					Transform cChild = SpinArrow.transform.GetChild(i);
					Renderer cChildRenderer = cChild.GetComponent<Renderer>();
					cChildRenderer.sharedMaterial.SetColor("_Color", new Color(1,1,1,Mathf.Clamp(cAlpha,0.0f,0.85f)));
				}
			}
			yield return null;
		}
		
		while(cAlpha > 0)
		{
			cAlpha -= (2 * Time.deltaTime);
			for(int i=0; i<SpinArrow.transform.childCount; i++)
			{
				Transform cChild = SpinArrow.transform.GetChild(i);
				Renderer cChildRenderer = cChild.GetComponent<Renderer>();
				cChildRenderer.sharedMaterial.SetColor("_Color", new Color(1,1,1,Mathf.Clamp(cAlpha,0.0f,0.85f)));
			}
			yield return null;
		}	
		
		SpinArrow.SetActive(false);
	}
	
	public void BeginNavigationTouch()
	{
		_navTouching = true;
	}
	
	/// <summary>
	/// Ends the touch: the next drag must pass the tap-on-avatar check again, and spin lock is
	/// released, which starts the arrow fade-out.
	/// </summary>
	public void ReleaseNavigationTouch()
	{
		_navTouching = false;
		_navDragging = false;
		SetSpinLock(false);
	}
	
	/// <summary>
	/// Turns the movement animation flag on and cancels any rotation snap in progress.
	/// </summary>
	public void StopAnim()
	{
		Mesh.IsMovementAnimation = true;
		_isSnappingRotation = false;
	}
	
	/// <summary>
	/// The loop keeps removing index 1 (the decrement and increment cancel out), so only the node
	/// currently being walked to remains and is finished normally; drag motion, snapping and spin
	/// lock stop at once.
	/// </summary>
	public void NavigateStop()
	{
		//The first item in the queue is our "arriving at" pos. Make sure to just leave the current nav queue alone
		for ( int i = 1; i < _updateNodeQueue.Count; i-- )
		{
			_updateNodeQueue.RemoveAt(i);
			i++;
		}

		_navDragMoveVector = Vector3.zero;
		_isSnappingRotation = false;
		SetSpinLock(false);
	}
	
	public void ClearNavigationQueue()
	{
		_updateNodeQueue.Clear();
	}
	
	/// <summary>
	/// Routes incoming nodes: SlideAction goes only to the slide queue, Destroy to both queues, and
	/// every other type to the main queue.
	/// </summary>
	public void AddAvatarUpdateNode(AvatarUpdateNode inNode)
	{
		switch ( inNode.updateType )
		{
			case AvatarUpdateType.Destroy:
				_slideUpdateNodeQueue.Add( inNode );
				_updateNodeQueue.Add( inNode );
				break;
			case AvatarUpdateType.SlideAction:
				_slideUpdateNodeQueue.Add( inNode );
				break;
			default:
				_updateNodeQueue.Add( inNode );
				break;
		}
	}

	/// <summary>
	/// Sums straight distances between consecutive corners; corners (0,0,0), (3,0,0), (3,0,4) give
	/// 3 + 4 = 7. Fewer than two corners give 0, which tap handling treats as no usable path.
	/// </summary>
	private float GetPathLength(NavMeshPath path)
	{
		if ( path.corners.Length < 2 )
		{
			return 0.0f;
		}
		Vector3 previousPoint = path.corners[0];
		float pathLength = 0;
 		for ( int i = 1; i < path.corners.Length; i++ )
 		{
			Vector3 point = path.corners[i];
 			pathLength += Vector3.Distance(previousPoint, point);
 			previousPoint = point;
 		}
		return pathLength;
	}
	
	/// <summary>
	/// A path counts as full when its last corner lies within 0.1 of the target; a partial path
	/// stops short. The corner array must be non-empty, so callers check CalculatePath first.
	/// </summary>
	public bool IsFullPath(NavMeshPath inPath, Vector3 inTargetPosition)
	{
		//Stops players walking off the edge of cliffs
		if ( Vector3.Distance(inTargetPosition, inPath.corners[inPath.corners.Length - 1]) > 0.1f )
		{
			return false;
		}
		return true;
	}
	
	//Return -1.0f if the path can't be calculated
	public float GetNavPathLengthToPosition(Vector3 inPosition)
	{
		NavMeshPath cPath = new NavMeshPath();
		bool cCanCalculatePath = NavMesh.CalculatePath(CachedTrans.position, inPosition, NavMesh.AllAreas, cPath);
		// Same 0.1 full-path rule as IsFullPath; && short-circuits, so corners are read only after
		// a successful calculation.
		if( cCanCalculatePath && Vector3.Distance(inPosition, cPath.corners[cPath.corners.Length - 1]) <= 0.1f )
		{
			return GetPathLength(cPath);
		}
		return -1.0f;
	}
	
	/// <summary>
	/// Flattens z to 0 and, for each consecutive pair of corners, takes the angle between them as
	/// vectors from the world origin; the result sums the absolute change of that angle from one
	/// pair to the next. Angles 10, 25, 15 give 15 + 10 = 25. Tap handling rejects values above 20.
	/// </summary>
	public float GetNavPathAngleVariation(NavMeshPath inPath)
	{
		float cPreviousAngle = 0;
		float cTotalDev = 0;
		for ( int i = 0; i < inPath.corners.Length - 1; i++ )
		{
			Vector3 cPoint1 = inPath.corners[i];
			cPoint1.z = 0;
			Vector3 cPoint2 = inPath.corners[i + 1];
			cPoint2.z = 0;
			float cAngle = Vector3.Angle(cPoint1, cPoint2);
			if ( i != 0 )
			{
				cTotalDev += Mathf.Abs(cAngle - cPreviousAngle);	
			}
			cPreviousAngle = Mathf.Abs(cAngle);
		}
		return cTotalDev;
	}

	/// <summary>
	/// Casts down from 2 units above the point onto world collision and returns the hit, or the
	/// unchanged point when nothing lies below.
	/// </summary>
	private Vector3 SampleClosestWorldCollisionPoint(Vector3 inPoint)
	{
		int cWorldCollisionLayer = GetLayer.WorldCollision(true);
		Vector3 cClosestWorldCollisionPoint = inPoint;
		inPoint.y += 2;
		
		RaycastHit cRayHit;
		bool cHitWorldPoint = false;
		cHitWorldPoint = Physics.Raycast(inPoint, Vector3.down, out cRayHit, Mathf.Infinity, cWorldCollisionLayer);
		if ( cHitWorldPoint )
		{
			cClosestWorldCollisionPoint = cRayHit.point;	
		}
		else if ( _debugTouchShapes )
		{
			GameObject cTestSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);	
			cTestSphere.transform.position = inPoint;
		}
		return cClosestWorldCollisionPoint;
	}
	
	/// <summary>
	/// Plans a navmesh path to the ground under inPosition, splits each corner-to-corner segment
	/// into roughly one-unit points dropped onto world collision, and hands them to
	/// QueuedNavigateToPos as a forced start. A failed path calculation leaves the current queue
	/// alone.
	/// </summary>
	private void SetNavDestination(Vector3 inPosition, float? inRotation = null)
	{
		NavMeshPath cPath = new NavMeshPath();
		bool cCanCalculatePath = NavMesh.CalculatePath(CachedTrans.position, SampleClosestWorldCollisionPoint(inPosition), NavMesh.AllAreas, cPath);
		List<Vector3> cPositions = new List<Vector3>();
		
		if ( !cCanCalculatePath )
		{
			return;
		}
		
		float cMaxManualNodeDistance = 1;

		for ( int i = 0; i < cPath.corners.Length; i++ )
		{
			Vector3 previousPosition = i > 0 ? cPath.corners[i-1] : CachedTrans.position;
			Vector3 nextPosition = cPath.corners[i];

			//The original corners are waypoints. We want to generate 1 unit walkable nodes if possible.
			//Round distance to about 1 unit. Walk it.
			float cNextDistance = Vector3.Distance(nextPosition, previousPosition);
			// Example: a 3.4-unit segment gives cIndex 3, remainder 0.4 and cAdjust 0.133, so
			// points sit at 0, 1.133 and 2.267 units along it.
			int cIndex = (int)(cNextDistance / cMaxManualNodeDistance);
			float cNewDistance = cNextDistance - cIndex * cMaxManualNodeDistance;
			float cAdjust = cNewDistance / cIndex;
			Vector3 cDirectionVector = nextPosition - previousPosition;
			
			// Segments shorter than 1 unit add only their end point.
			if ( cIndex == 0 )
			{
				cPositions.Add(SampleClosestWorldCollisionPoint(nextPosition));
			}
			else
			{
				// Points start at j = 0, the segment's own start; for the first segment that is
				// the current position, which ProcessUpdateNodeQueue later skips as already within
				// 0.1.
				for ( int j = 0; j < cIndex; j++ )
				{
					Vector3 cNextSegmentWaypoint = previousPosition + cDirectionVector.normalized * ( ( cMaxManualNodeDistance + cAdjust ) * j );
					cNextSegmentWaypoint = SampleClosestWorldCollisionPoint(cNextSegmentWaypoint);
					cPositions.Add(cNextSegmentWaypoint);
				}
			}
			
			// The final corner is added explicitly because the loop above stops short of each
			// segment's end.
			if ( i == cPath.corners.Length - 1 )
			{
				cPositions.Add(SampleClosestWorldCollisionPoint(nextPosition));
			}
		}
		// The requested point itself closes the list.
		cPositions.Add(SampleClosestWorldCollisionPoint(inPosition));
		QueuedNavigateToPos(cPositions.ToArray(), inRotation, true);
	}
	
	/// <summary>
	/// Appends one Move node per position, plus an optional final Rotate node, and resets the path
	/// distance counters used for the arrival slowdown.
	/// </summary>
	public void QueuedNavigateToPos(Vector3[] inPositions, float? inRotation = null, bool inForceStart = false)
	{
		// Accepted in world movement, enter and exit transitions, switch and slide states; any
		// other state ignores the request.
		if ( _state != ActorMoverState.MoveInWorld && _state != ActorMoverState.WorldEnterTransition && _state != ActorMoverState.WorldExitTransition && _state != ActorMoverState.WorldExitTransitionNoSync && _state != ActorMoverState.Switch && _state != ActorMoverState.Slide )
		{
			return;
		}
		
		//Host can force restart the nav start timer
		if ( inForceStart )
		{
			// A forced start replaces the old path; otherwise the new nodes are appended after it.
			ClearNavigationQueue();
		}
		//Finished walking. Nothing in queue. Start timer over.
		else if ( _updateNodeQueue.Count == 0 )
		{
			ResetNavStartTimer();
		}
		
		_isSnappingRotation = false;
		_navCurrentTotalDist = 0;
		// inPositions must hold at least one point, since index 0 is read unguarded. The total is
		// the polyline length: points at 0, 3 and 7 along a line give 7.
		Vector3 cLastPosition = inPositions[0];
		for ( int i = 1; i < inPositions.Length; i++ )
		{
			_navCurrentTotalDist += Vector3.Distance(cLastPosition, inPositions[i]);
			cLastPosition = inPositions[i];
		}
		_navCurrentTraveledDist = 0;
		_navCurrentSegmentTraveledDist = 0;
		
		foreach ( Vector3 pos in inPositions )
		{
			_updateNodeQueue.Add(
				new AvatarUpdateNode()
				{ 
					pos = pos,
					updateType = AvatarUpdateType.Move
				}
			);
		}
		
		// The final Rotate node sits at the last position and turns the actor to inRotation
		// degrees after arriving; the value is truncated to int.
		if ( inRotation.HasValue )	
		{
			_updateNodeQueue.Add(
				new AvatarUpdateNode()
				{
					pos = inPositions[inPositions.Length - 1],
					rot = (int)inRotation.Value,
					updateType = AvatarUpdateType.Rotate
				}
			);
		}
	}
	
	public ActorMoverNavType NavType
	{
		get
		{
			return _navType;
		}
		set
		{
			// Changing nav type discards nodes queued under the previous mode.
			ClearNavigationQueue();
			_navType = value;
		}
	}
	
	/// <summary>
	/// Read by ProcessUpdateNodeQueue after it decrements the timer; -1 means unset and becomes
	/// _navStartTime (0.5). Local and Targeting movers, and queues of 4 or more nodes, are forced
	/// to 0 and start at once.
	/// </summary>
	private float NavStartTimer
	{
		get
		{
			if(_navStartTimer == -1){
				_navStartTimer = _navStartTime;
			}
			
			//The local avatar and targeting movers start right away.
			if ( IsLocal ||  NavType == ActorMoverNavType.Targeting )
			{
				_navStartTimer = 0f;
			}

			//If the pet has too many waypoints in the queue, we've almost arrived.
			//Begin preemptively.
			if ( _updateNodeQueue.Count >= 4 )
			{
				_navStartTimer = 0f;
			}
			return _navStartTimer;
		}
	}
	
	private void UpdateNavStartTimer()
	{
		_navStartTimer -= Time.deltaTime;
	}
	
	private void ResetNavStartTimer()
	{
		_navStartTimer = -1f;
	}
	
	/// <summary>
	/// Vertical offset of the mesh's base transform, 0 when it has none; the setter rewrites
	/// localPosition as (0, value, 0), so any x or z offset there is reset.
	/// </summary>
	public float CurrentMovementOffset
	{
		get
		{
			if ( Mesh.baseTransform == null )
			{
				return 0;
			}
			return Mesh.baseTransform.localPosition.y;
		}
		set
		{
			if ( Mesh.baseTransform != null )
			{
				if ( Mesh.baseTransform.localPosition.y != value )
				{
					Mesh.baseTransform.localPosition = new Vector3(0, value, 0);
				}
			}
		}
	}

	/// <summary>
	/// Eases the mesh's offset base toward a world point by 10 × deltaTime of the gap per frame,
	/// about 17 percent at 60 frames per second.
	/// </summary>
	public void OffsetBase(Vector3 inDesiredPoint)
	{
		if ( Mesh.OffsetBase.position != inDesiredPoint )
		{
			Mesh.OffsetBase.position = Vector3.Lerp(Mesh.OffsetBase.position, inDesiredPoint, Time.deltaTime * 10);
		}
	}
	
	private bool _spinLock;
	private Vector2 _lastCamPos;
	private Vector2 _lastAvatarPos;
	
	/// <summary>
	/// The local avatar regains MoveInWorld 0.5 seconds after a level load; every actor re-reads
	/// the ground at once.
	/// </summary>
	public void OnLevelLoaded(Message inMessage)
	{
		if(IsLocal)
			StartCoroutine(AllowMoveInWorldAfterLevelLoad());
		
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
	}
	
	private IEnumerator AllowMoveInWorldAfterLevelLoad()
	{
		yield return new WaitForSeconds(0.5f);
		State = ActorMoverState.MoveInWorld;
	}
	
	/// <summary>
	/// Re-reads the ground so the surface under the actor matches the changed den.
	/// </summary>
	public void OnDenModified(Message inMessage)
	{
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
	}
	
	/// <summary>
	/// Registers the level and den listeners that MOnDestroy removes, and creates the local touch
	/// plane and, when enabled, the debug markers.
	/// </summary>
	public override void MStart()
	{
		CoreMessageManager.AddListener("LevelLoaded", OnLevelLoaded, string.Empty);
		CoreMessageManager.AddListener("OnDenModified", OnDenModified, string.Empty);
		
		//Flat plane under the local avatar that catches taps on walkable ground
		if ( IsLocal )
		{
			_touchLocalPlane = new GameObject("TouchLocalPlane");
			_touchLocalPlane.AddComponent<BoxCollider>();
			_touchLocalPlane.transform.parent = transform;
			_touchLocalPlane.transform.localPosition = Vector3.zero;
			_touchLocalPlane.layer = LayerMask.NameToLayer("TouchCollisionLocal");
			// 100 by 100 units and nearly flat; as a child of the avatar it moves with it.
			_touchLocalPlane.transform.localScale = new Vector3(100, 0.0001f, 100);
		}
		
		if ( _debugTouchShapes )
		{
			_touchCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			_touchCube.name = "DebugTouchWorldCollision";
			_touchCube.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			// DontDestroyOnLoad keeps the debug markers across level loads.
			DontDestroyOnLoad(_touchCube);
			
			_touchCylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
			_touchCylinder.name = "DebugTouchPlanePosition";
			_touchCylinder.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			DontDestroyOnLoad(_touchCylinder);
			
			_touchSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			_touchSphere.name = "DebugTouchDestination";
			_touchSphere.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			DontDestroyOnLoad(_touchSphere);
		}
	}
	
	/// <summary>
	/// Removes the listeners added in MStart.
	/// </summary>
	public override void MOnDestroy()
	{
		CoreMessageManager.RemoveListener("LevelLoaded", OnLevelLoaded, string.Empty);
		CoreMessageManager.RemoveListener("OnDenModified", OnDenModified, string.Empty);
	}
	
	public override void MOnEnable()
	{
		// Seeding the last pose avoids reading movement on the first update after enabling.
		_lastPosition = CachedTrans.position;
		_lastRotation = CachedTrans.rotation;
		
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
		
		if ( !Mesh.IsMovementAnimation )
		{
			Mesh.IsMovementAnimation = true;
		}
	}
	
	/// <summary>
	/// NavigateToPos refuses to run in exit states, so the path has to be set before State becomes
	/// WorldExitTransition.
	/// </summary>
	public void ExitToPos(Transform inDestination)
	{
		if ( inDestination != null )
		{
			exitDestination = inDestination;
			NavigateToPos(inDestination.position);
		}
		State = ActorMoverState.WorldExitTransition;
	}
	
	/// <summary>
	/// Moves the actor instantly, dropping all path and drag motion. With a destination, it enters
	/// WorldEnterTransition and later walks there via NavigateAfterFinishedBuilding.
	/// </summary>
	public void Teleport(Vector3 inPoint, Vector3? inDestination = null, float? inRotation = null)
	{
		//This only gets called by enter and exit triggers, so let the trigger reset the noTriggerGateUntilTeleport
		if ( inDestination.HasValue )
		{
			State = ActorMoverState.WorldEnterTransition;
		}
        noTriggerGateUntilTeleport = false;
		
		ClearNavigationQueue();
		_navDragging = false;
		_navDragMoveVector = Vector3.zero;
		CachedTrans.position = inPoint;
		
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
		
		// Pushing the controller down 1 unit settles it onto the ground at the new point.
		if ( CharController != null )
		{
			CharController.Move(Vector3.up * -1);
		}
		
		// Resetting the last position and smoothed velocity keeps the jump from reading as
		// movement.
		_lastPosition = inPoint;
		_smoothVelocity = 0;
        Mesh.OffsetBase.localPosition = CoreSharedUtils.Zero;
		
		if ( inDestination != null )
		{
			StartCoroutine(NavigateAfterFinishedBuilding(inDestination.Value));
		}
	}
	
	/// <summary>
	/// Faces the destination at once, then waits for the mesh to finish building and loading to end
	/// before walking there and returning to MoveInWorld.
	/// </summary>
	private IEnumerator NavigateAfterFinishedBuilding(Vector3 inPosition)
	{
		Vector3 cCurrentMoveVector = inPosition - CachedTrans.position;
		Vector3 cNewRotation = Quaternion.LookRotation(cCurrentMoveVector).eulerAngles;
		Vector3 cNewAngles = CachedTrans.rotation.eulerAngles;
		CachedTrans.rotation = Quaternion.Euler(cNewAngles.x, cNewRotation.y, cNewAngles.z);
		_lastRotation = CachedTrans.rotation;
		
		while(!Mesh.finishedBuilding)
		{
			yield return null;
		}
		while(CoreLoadingManager.IsLoading)
		{
			yield return null;
		}
		NavigateToPos(inPosition);
		State = ActorMoverState.MoveInWorld;
	}
	
	/// <summary>
	/// Picks whichever of yaw 180 − inDegrees and −(180 − inDegrees) is closer: with inDegrees 30
	/// the candidates are 150 and −150 (210), and an actor at yaw 170 turns to 150, 20 degrees away
	/// instead of 40.
	/// </summary>
	public void SnapRotationForward(float inDegrees, float? inSnapSpeed = null)
	{
		_snapSpeed = inSnapSpeed;
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);	//sanity
		_isSnappingRotation = true;
		Quaternion cNewQuatAdd = Quaternion.Euler(0, 180 - (inDegrees), 0);
		Quaternion cNewQuatSub = Quaternion.Euler(0, -( 180 - ( inDegrees ) ), 0);
		if (Quaternion.Angle(CachedTrans.rotation, cNewQuatAdd) < Quaternion.Angle(CachedTrans.rotation, cNewQuatSub))
		{
			_snapQuaternion = cNewQuatAdd;
		}
		else
		{
			_snapQuaternion = cNewQuatSub;
		}
	}
	
	/// <summary>
	/// Ignored while sliding or exiting; otherwise cancels any snap, enables the movement animation
	/// at normal speed and plans a fresh path.
	/// </summary>
	public void NavigateToPos(Vector3 inPos, float? inRotation = null)
	{
		if ( State == ActorMoverState.Slide )
		{
			return;
		}
		if ( State == ActorMoverState.WorldExitTransition || State == ActorMoverState.WorldExitTransitionNoSync )
		{
			return;
		}
		_isSnappingRotation = false;
		if ( !Mesh.IsMovementAnimation )
		{
			Mesh.IsMovementAnimation = true;
		}
		Mesh.SetAnimationSpeed( 1.0f );
		SetNavDestination(inPos, inRotation);
	}
	
	/// <summary>
	/// Stops the current path, poses the animation, then on the next frame end attaches the actor
	/// to inTransform and eases it onto that transform's origin. Exits early if the animation or
	/// its clip is missing.
	/// </summary>
	public IEnumerator ParentToAnimatedTransform(Transform inTransform, Animation inAnimation, Transform inCameraTransform = null, Animation inCameraAnimation = null)
	{
		NavigateStop();
		
		_parentedToTransformAnimation = inAnimation;
		if ( _parentedToTransformAnimation == null )
		{
			yield break;
		}
		if ( this == null )
		{
			yield break;
		}
		if ( _parentedToTransformAnimation.clip == null )
		{
			yield break;
		}
		
		_parentedToTransformAnimation.enabled = true;
		// Sampling the clip at 0.1 s poses the animated transform before the actor attaches to it.
		_parentedToTransformAnimation[_parentedToTransformAnimation.clip.name].time = 0.1f;
		
		//Fix a few issues with old incorrect transformations
		_parentedToTransformAnimation.Sample();
		
		//Then after the anim is drawn, do the switch
		yield return new WaitForEndOfFrame();
		// The object may be destroyed while the coroutine waits, so each resume rechecks before
		// touching the transform.
		if ( this == null )
		{
			yield break;
		}
		if ( transform == null )
		{
			yield break;
		}
		if ( _parentedToTransformAnimation == null )
		{
			yield break;
		}
		
		// World pose is restored after reparenting so the actor starts where it stood and then
		// eases in.
		Vector3 oldWorldPosition = CachedTrans.position;
		Quaternion oldWorldRotation = CachedTrans.rotation;
		CachedTrans.parent = inTransform;
		CachedTrans.position = oldWorldPosition;
		CachedTrans.rotation = oldWorldRotation;
		
		if ( inCameraTransform != null && PlayerCamera.instance != null )
		{
			PlayerCamera.instance.Mode = PlayerCameraMode.TargetTransformNoCollide;
			PlayerCamera.instance.TargetTransform = inCameraTransform;
		}
		
		//Plop into position
		for ( float i = 0; i <= 1; i += Time.deltaTime )
		{
			if ( this == null )
			{
				yield break;
			}
			if ( transform == null )
			{
				yield break;
			}
			if ( _parentedToTransformAnimation == null )
			{
				yield break;
			}
			
			// The lerp factor grows with elapsed time and is applied to the already-moved pose, so
			// the local offset closes quickly and is nearly zero by the time the loop ends after
			// about a second.
			CachedTrans.localPosition = Vector3.Lerp(CachedTrans.localPosition, CoreSharedUtils.Zero, i);
			CachedTrans.localRotation = Quaternion.Slerp(CachedTrans.localRotation, CoreSharedUtils.Identity, i);
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns to normal movement, reparents under the avatar group (or the scene root when no
	/// AvatarManager exists) and keeps only yaw, dropping pitch and roll from the animation.
	/// </summary>
	public void DetachFromAnimatedTransform()
	{
		State = ActorMoverState.MoveInWorld;
		_parentedToTransformAnimation = null;
		
		Transform cParentTransform = null;
		if(SingletonManagerBase<AvatarManager>.instance != null)
			cParentTransform = SingletonManagerBase<AvatarManager>.instance.AvatarGroup;
		
		CachedTrans.parent = cParentTransform;
		CachedTrans.eulerAngles = new Vector3(0, CachedTrans.eulerAngles.y, 0);
		
		Mesh.IsMovementAnimation = true;
	}
	
	/// <summary>
	/// Shared by every instance and filled by each RaycastToGround call; up to 50 hits are kept per
	/// cast and further hits are dropped.
	/// </summary>
	private static RaycastHit[] _raycastToGroundHits = new RaycastHit[50];
	/// <summary>
	/// Finds the ground under inTransform and writes its point and normal into the refs; when
	/// nothing usable is hit the refs keep their values. Ground name and object are updated
	/// whatever transform is passed, while clearing them and the accessory flag apply only to this
	/// actor's own transform.
	/// </summary>
	public void RaycastToGround(Transform inTransform, Vector3 inOffset, ref Vector3 refGroundPoint, ref Vector3 refGroundNormal)
	{
		int cCollisionLayerMask = 0;
		cCollisionLayerMask |= 1 << GetLayer.TouchCollision();
		cCollisionLayerMask |= 1 << GetLayer.InteractableCollision();
		float _raycastMaxDist = Mathf.Infinity;
		Vector3 cRayDir = Vector3.down;
		float _raycastAdjustY = 1;
		//Use a slightly stronger raycast if we're in the den because
		//we need to handle the indoor/outdoor collision.
		if ( SingletonManagerBase<DenManager>.instance != null )
		{
			_raycastAdjustY = 4;
		}
		// The ray starts 1 unit above the point, or 4 while a DenManager exists, and goes down
		// without a distance limit.
		Vector3 cToGroundP = inTransform.position + inOffset + Vector3.up * _raycastAdjustY;
		
		int cHitCount = Physics.RaycastNonAlloc(cToGroundP, cRayDir, _raycastToGroundHits, _raycastMaxDist, cCollisionLayerMask);
		
		int cIndex = 0;
		
		//Get good principle Y position
		float closestTouchCollisionPositionY = 10000000.0f;
		int closestTouchCollisionPositionIndex = -1;
		int aboveAccessoryIndex = -1;
		while(cIndex < cHitCount)
		{
			RaycastHit cHit = _raycastToGroundHits[cIndex];
			// Solid hits on the interactable layer are identified as a den item or interactable,
			// and climbable ones become the accessory candidate; the last qualifying hit in buffer
			// order wins, and RaycastNonAlloc does not sort hits by distance.
			if(_raycastToGroundHits[cIndex].collider.gameObject.layer == GetLayer.InteractableCollision())
			{
				DenItem cDenItem = cHit.collider.gameObject.GetComponent<DenItem>();
				Interactable cInteractable = null;
				DenAccessoryDef cDenDef = null;
				if ( cDenItem != null && cDenItem.denAccessoryInfo != null )
				{
					cDenDef = cDenItem.denAccessoryInfo.def as DenAccessoryDef;
				}

				if (!cHit.collider.isTrigger)
				{
					if(cDenItem == null)
					{
						if(SingletonManagerBase<DenItemManager>.instance != null)
						{
							cDenItem = DenItemManager.FindDenItem(cHit.collider.transform);
							if ( cDenItem != null && cDenItem.denAccessoryInfo != null )
							{
								cDenDef = cDenItem.denAccessoryInfo.def as DenAccessoryDef;
							}
						}
						else
						{
							// With no DenItemManager, a solid interactable-layer hit without a
							// DenItem counts as an accessory surface.
							aboveAccessoryIndex = cIndex;
						}
					}
					if(cDenItem == null)
					{
						cInteractable = Interactable.FindInteractable(cHit.collider.transform);
						if( cInteractable != null )
						{
							if ( cInteractable.denAccessoryInfo != null )
							{
								cDenDef = cInteractable.denAccessoryInfo.def as DenAccessoryDef;
							}
							else
							{
								// An interactable with no den accessory info is treated as a
								// standable accessory.
								aboveAccessoryIndex = cIndex;
							}
						}
					}

					//This is a hotfix. There are issues that need to be corrected with how interactables and den items are identified.
					if ( cDenItem != null && cDenItem.gameObject.activeInHierarchy && Mesh.IsPet && Interactable.CanClimb(cDenItem) )
					{
						// Pets may climb any climbable den item, whatever its def's canClimb flag
						// says.
						aboveAccessoryIndex = cIndex;
					}


					else if ( cDenItem != null && cDenItem.gameObject.activeInHierarchy && cDenDef != null && cDenDef.canClimb && Interactable.CanClimb(cDenItem) )
					{
						aboveAccessoryIndex = cIndex;
					}

					else if ( cInteractable != null && cInteractable.gameObject.activeInHierarchy && cDenDef != null && cDenDef.canClimb && Interactable.CanClimb(cInteractable) )
					{
						aboveAccessoryIndex = cIndex;
					}
				}
			}
			
			//If it's a dropoff or an invisible thing, it'll set the base of the avatar beyond whatever it's actually attached to.
			if (_raycastToGroundHits[cIndex].collider.isTrigger)
			{
				cIndex++;
				continue;
			}
			
			// Only TouchCollision hits update the closest distance, so an interactable hit can
			// also set the ground name and object when it is nearer than the nearest touch hit
			// found so far.
			if(_raycastToGroundHits[cIndex].distance < closestTouchCollisionPositionY)
			{
				if(_raycastToGroundHits[cIndex].collider.gameObject.layer == GetLayer.TouchCollision()
				   || _raycastToGroundHits[cIndex].collider.gameObject.layer == GetLayer.InteractableCollision())
				{				
					_tempCollisionName = _raycastToGroundHits[cIndex].collider.gameObject.name;

					if ( !currentGroundCollisionNameToLowerDict.ContainsKey(_tempCollisionName) )
					{
						currentGroundCollisionNameToLowerDict.Add(_tempCollisionName, _tempCollisionName.ToLower());
					}
					// Names are lower-cased once and cached, so comparisons elsewhere use
					// lower-case strings such as collision_trampoline.
					_tempCollisionName = currentGroundCollisionNameToLowerDict[_tempCollisionName];

					if(_currentGroundCollisionName != _tempCollisionName)
					{
						_currentGroundCollisionName = _tempCollisionName;
					}
					
					_currentGroundCollisionObject = _raycastToGroundHits[cIndex].collider.gameObject;

					if(_raycastToGroundHits[cIndex].collider.gameObject.layer == GetLayer.TouchCollision())
					{	
						closestTouchCollisionPositionY = _raycastToGroundHits[cIndex].distance;					
						closestTouchCollisionPositionIndex = cIndex;
					}
				}
			}
			cIndex++;
		}
		
		if ( inTransform == transform )
		{
			//No ground under us: forget the last ground collision
			if ( closestTouchCollisionPositionIndex == -1 )
			{
				_currentGroundCollisionName = string.Empty;
				_currentGroundCollisionObject = null;
			}
		}
		
		if ( inTransform == transform )
		{
			_isAboveAccessory = false;
		}
		//We touched an accessory. Compare the position of land with the accessory. Use the position of the land of the accessory is more up in the scene.
		if (aboveAccessoryIndex != -1)
		{
			// The accessory wins when there is no touch ground or its hit point is higher: an
			// accessory top at y 0.8 over a floor at y 0 grounds the actor at 0.8 and sets
			// _isAboveAccessory.
			if ( closestTouchCollisionPositionIndex == -1 || _raycastToGroundHits[aboveAccessoryIndex].point.y > _raycastToGroundHits[closestTouchCollisionPositionIndex].point.y )
			{
				refGroundPoint = _raycastToGroundHits[aboveAccessoryIndex].point;
				refGroundNormal = _raycastToGroundHits[aboveAccessoryIndex].normal;
				
				if ( inTransform == transform )
				{
					_isAboveAccessory = true;
				}
				return;
			}	
		}
		if(closestTouchCollisionPositionIndex != -1)
		{
			refGroundPoint = _raycastToGroundHits[closestTouchCollisionPositionIndex].point;
			refGroundNormal = _raycastToGroundHits[closestTouchCollisionPositionIndex].normal;
		}
	}
	
	/// <summary>
	/// Handles exactly one slide-queue node per call: SlideAction plays its action, and any other
	/// type, including Destroy, is just removed here.
	/// </summary>
	private void MUpdateSlideUpdateNodeQueue()
	{
		AvatarUpdateNode cNode = _slideUpdateNodeQueue[0];
		switch ( cNode.updateType )
		{
			case AvatarUpdateType.SlideAction:
				AvatarActionDef cActionDef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(cNode.actionDefID, true);
				if ( cActionDef != null )
				{
					Mesh.ActorBase.ShowAction(cActionDef, null);
				}
				break;
		}
		_slideUpdateNodeQueue.RemoveAt(0);
	}
	
	/// <summary>
	/// Walks the head of the main queue one step per frame, firing each node's action, teleporter
	/// or slide once on arrival and removing it after any required turn.
	/// </summary>
	private void ProcessUpdateNodeQueue()
	{
		UpdateNavStartTimer();
		if ( NavStartTimer > 0 )
		{
			return;
		}
		
		//Skip the move nodes we're already standing on
		AvatarUpdateNode cNode = null;
		bool cFoundNode = false;
		// Leading Move nodes within 0.1 of the actor are consumed without movement, their distance
		// credited as traveled; calcDist is fixed the first time a node is examined, from the
		// actor's position at that moment.
		while ( !cFoundNode )
		{
			if ( _updateNodeQueue.Count == 0 )
			{
				return;
			}
			cNode = _updateNodeQueue[0];
			if ( cNode.updateType == AvatarUpdateType.Move )
			{
				Mesh.IsMovementAnimation = true;
			}
			if ( !cNode.calcDist.HasValue )
			{
				cNode.calcDist = Vector3.Distance(CachedTrans.position, cNode.pos);
			}
			if ( cNode.updateType == AvatarUpdateType.Move && cNode.calcDist <= 0.1f )
			{
				_navCurrentSegmentTraveledDist += cNode.calcDist.Value;
				_navCurrentTraveledDist += cNode.calcDist.Value;
				_updateNodeQueue.RemoveAt(0);
			}
			else
			{
				cFoundNode = true;
			}
			if ( _updateNodeQueue.Count == 0 )
			{
				return;
			}
		}
		
		bool cArrived = false;
		Vector3 cCurrentEuler = CachedTrans.rotation.eulerAngles;
		Vector3 cMoveStep = Vector3.zero;
		// Position nodes place the actor directly and count as arrived; Destroy nodes destroy the
		// game object and are not marked arrived.
		if ( cNode.updateType == AvatarUpdateType.Position )
		{
			cArrived = true;
			CachedTrans.position = cNode.pos;
		}
		else if ( cNode.updateType == AvatarUpdateType.Destroy )
		{
			if ( this != null && gameObject != null )
			{
				Destroy(gameObject);
			}
		}
		else
		{
			float cStepDist = 0;
			// Frame time is capped at 0.1 s, so a long frame cannot push the actor far past a
			// node.
			float cDeltaTime = Mathf.Min(0.1f, Time.deltaTime);
			if ( IsLocal || NavType == ActorMoverNavType.Targeting )
			{
				//Slow down while arriving at the end of the path
				_navCurrentSpeed = _navMinSpeed + Mathf.Clamp01((_navCurrentTotalDist - _navCurrentTraveledDist) / 3) * (navMaxSpeed - _navMinSpeed);
				// Speed is 1 plus (max − 1) scaled by remaining distance over 3 units: with
				// navMaxSpeed 10 and 1.5 units left, 1 + 0.5 × 9 = 5.5 units per second; with 3 or
				// more units left it is full speed.
				cStepDist = _navCurrentSpeed * _navCurrentSpeedMultiplier * cDeltaTime;
			}
			else
			{
				// Remote actors cover calcDist × 4 per second, so each node takes about a quarter
				// second whatever its length; a 2-unit node moves at 8 units per second.
				cStepDist = cNode.calcDist.Value * cDeltaTime * 4;
			}
			
			// A node already covered by the segment's accumulated distance counts as reached
			// without moving.
			cArrived = _navCurrentSegmentTraveledDist >= cNode.calcDist;
			if ( !cArrived )
			{
				cMoveStep = (cNode.pos - CachedTrans.position).normalized * cStepDist;
				float cDistToNode = Vector3.Distance(CachedTrans.position, cNode.pos);
				CachedTrans.Translate(cMoveStep, Space.World);
				if ( IsLocal )
				{
					NavMeshHit cNavMeshHit;
					// The local avatar is snapped back onto the navmesh within 1 unit after each
					// step so it stays on walkable ground.
					if ( NavMesh.SamplePosition(CachedTrans.position, out cNavMeshHit, 1, NavMesh.AllAreas) )
					{
						CachedTrans.position = cNavMeshHit.position;
					}
				}
				_navCurrentSegmentTraveledDist += cStepDist;
				_navCurrentTraveledDist += cStepDist;
				
				// Nodes closer than 0.05 do not turn the actor.
				if ( cNode.updateType == AvatarUpdateType.Move && cNode.calcDist >= 0.05f )
				{
					Vector3 cLookRotation = Quaternion.LookRotation(cMoveStep).eulerAngles;
					CachedTrans.rotation = Quaternion.Euler(cCurrentEuler.x,
															Mathf.SmoothDampAngle(cCurrentEuler.y, cLookRotation.y, ref _navRotateSmoothVelocity, _navRotateSmoothTime),
															cCurrentEuler.z);
				}
				
				// Arrival: the step reached the node, the segment's traveled distance covers
				// calcDist, or the actor has moved past the node, so the direction to it now
				// opposes the step.
				cArrived = cStepDist >= cDistToNode;
				if ( !cArrived )
				{
					cArrived = _navCurrentSegmentTraveledDist >= cNode.calcDist;
				}
				if ( !cArrived )
				{
					//Passed the node
					cArrived = Vector3.Dot(cNode.pos - CachedTrans.position, cMoveStep) < 0;
				}
			}
		}
		
		if ( cArrived )
		{
			// Triggers fire once per node even though an arrived node can stay at the head of the
			// queue for several frames while turning.
			if ( !cNode.triggered )
			{
				cNode.triggered = true;
				switch ( cNode.updateType )
				{
					case AvatarUpdateType.Action:
						AvatarActionDef cActionDef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(cNode.actionDefID, true);
						if ( cActionDef != null )
						{
							Mesh.ActorBase.ShowAction(cActionDef, null);
						}
						break;
					case AvatarUpdateType.Teleporter:
						Mesh.ActorBase.BeginTeleporter(cNode.teleporterID);
						break;
					case AvatarUpdateType.Slide:
						Mesh.ActorBase.BeginSlide(cNode.slideID);
						break;
				}
			}
			
			// An action flagged rotateTowardCamera replaces the node's rotation with its
			// rotateDegrees, interpreted by the rotate-forward rule below.
			if ( cNode.updateType == AvatarUpdateType.Action )
			{
				AvatarActionDef cActionDef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(cNode.actionDefID, true);
				if ( cActionDef != null && cActionDef.rotateTowardCamera )
				{
					cNode.rotateForward = true;
					cNode.rot = (int)cActionDef.rotateDegrees;
				}
			}
			
			Quaternion cTargetRotation;
			// Rotate-forward picks whichever of yaw 180 − rot and −(180 − rot) is closer to the
			// current rotation; otherwise rot is an absolute yaw.
			if ( cNode.rotateForward )
			{
				Quaternion cNewQuatAdd = Quaternion.Euler(0, 180 - cNode.rot, 0);
				Quaternion cNewQuatSub = Quaternion.Euler(0, -( 180 - cNode.rot ), 0);
				if ( Quaternion.Angle(CachedTrans.rotation, cNewQuatAdd) < Quaternion.Angle(CachedTrans.rotation, cNewQuatSub) )
				{
					cTargetRotation = cNewQuatAdd;
				}
				else
				{
					cTargetRotation = cNewQuatSub;
				}
			}
			else
			{
				cTargetRotation = Quaternion.Euler(0, cNode.rot, 0);
			}
			
			// The node stays while the actor still has to turn: local avatars turn only for
			// actions, remote NetworkQueue actors for actions, Rotate nodes and a last non-slide
			// node. This method does not remove nodes during SlideTransition or Slide.
			bool cRotated = Mathf.Abs(Quaternion.Angle(cTargetRotation, CachedTrans.rotation)) <= 0.5f;
			if ( IsLocal && !cRotated && cNode.updateType == AvatarUpdateType.Action )
			{
				CachedTrans.rotation = Quaternion.Slerp(CachedTrans.rotation, cTargetRotation, Time.deltaTime * 10);
			}
			else if ( !cRotated && !IsLocal && NavType == ActorMoverNavType.NetworkQueue &&
				( cNode.updateType == AvatarUpdateType.Action || cNode.updateType == AvatarUpdateType.Rotate || ( _updateNodeQueue.Count == 1 && cNode.updateType != AvatarUpdateType.Slide ) ) )
			{
				CachedTrans.rotation = Quaternion.Slerp(CachedTrans.rotation, cTargetRotation, Time.deltaTime * 10);
			}
			else if ( State != ActorMoverState.SlideTransition && State != ActorMoverState.Slide )
			{
				_updateNodeQueue.RemoveAt(0);
				_navCurrentSegmentTraveledDist = 0;
			}
		}
		
		if ( _updateNodeQueue.Count == 0 )
		{
			//Snap onto the last node if we overshot it
			if ( Vector3.Dot(cNode.pos - CachedTrans.position, cMoveStep) < 0 )
			{
				// After the last node, an overshoot is pulled back onto it and yaw set to the
				// node's rot; the start timer is then reset for the next path.
				CachedTrans.position = cNode.pos;
				CachedTrans.rotation = Quaternion.Euler(0, cNode.rot, 0);
			}
			ResetNavStartTimer();
		}
	}
	
	/// <summary>
	/// Replaces the normal update while State is Slide: no ground, path or drag movement runs, the
	/// base offset eases toward zero at 3 per second, and one slide node is handled per frame.
	/// </summary>
	private void MUpdateOnSlide()
	{
        _isAboveAccessory = false;
		
		//Ditch our trampoline bounce and return to normal after our slide
		_trampolineBounce = null;
		MUpdateLOD();
		
		OffsetBase(Mesh.CachedTrans.position);
		CurrentMovementOffset = Mathf.Lerp(CurrentMovementOffset, 0, Time.deltaTime * 3);

		//Avatar slides in pulses; this needs to follow the queue in order to handle
		//correct timings between called-for animations.
		if ( _slideUpdateNodeQueue.Count > 0 )
		{
			MUpdateSlideUpdateNodeQueue();
		}
	}
	
	/// <summary>
	/// Per-frame driver. The order matters: ground first, then speed settings, then one movement
	/// source, falling, base offset, snapping, LOD and animation, and finally the local network
	/// report and suit audio.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();

		// Recorded before any movement so later checks in this update, and in LateUpdate, can tell
		// whether the actor moved.
		_lastPosition = CachedTrans.position;
		_lastRotation = CachedTrans.rotation;
		if ( Mesh == null || SingletonManagerBase<RoomManager>.instance == null || !Mesh.finishedBuilding )
		{
			return;
		}
		
		if ( State == ActorMoverState.Slide )
		{
			MUpdateOnSlide();
			return;
		}
		
		//Only update ground if we moved or we're in a den
		bool cPlayingInDen = SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null && ( SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.DEN || SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.HIDEOUT );
		// Ground is re-raycast only after a frame with movement, or every frame in dens and
		// hideouts.
		if ( _movedLastUpdate || cPlayingInDen )
		{
			RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
		}
		
		if ( Mesh.UsesMovementOffset )
		{
			MUpdateMovementOffset();
		}

		// Must run before movement because it rebuilds this frame's speed multiplier and run type.
		MUpdateAnimAndSpeedFromGroundAndSpecialAccessories();
		
		//If we have nodes in the queue, process them in order.
		//If we're controlling our own avatar, allow for drag movement + controller support
		//Else if we have a smooth follow target, move to it
		if ( _updateNodeQueue.Count > 0 )
		{
			// Queued nodes take precedence over drag, which takes precedence over smooth follow;
			// an idle local avatar is only pushed down 1 unit each frame.
			ProcessUpdateNodeQueue();
		}
		else if ( IsLocal && _navDragMoveVector.magnitude != 0 )
		{
			MUpdateDragNavigation();
		}
		else if ( NavType == ActorMoverNavType.SmoothFollowTarget && FollowTargets != null && FollowTargets.Length > 0 )
		{
			MUpdateSmoothFollowTarget();
		}
		else if ( IsLocal )
		{
			CharController.Move(Vector3.up * -1);
		}

		if ( IsLocal || IsLocalOwnedPet )
		{
			//Update any falling
			if ( CharController != null )
			{
				MUpdateFalling();
			}
		}
		

		//Change current collider
		if( _isAboveAccessory )
		{
			// Above an accessory the base eases toward the accessory point; otherwise toward the
			// mesh's own position.
			OffsetBase(_groundPoint);
		}
		else
		{
			OffsetBase(Mesh.CachedTrans.position);
		}
		
		if (_isSnappingRotation)
		{
			MUpdateRotationSnap();	
		}
		
		//Level of detail for other users
		if ( !IsLocal && !IsLocalOwnedPet )
		{
			MUpdateLOD();
		}

		MUpdateMovementAnimation();

		if ( IsLocal && State != ActorMoverState.WorldExitTransitionNoSync && State != ActorMoverState.SlideTransition && State != ActorMoverState.Slide)
		{
			if ( _lastPosition != CachedTrans.position )
			{
				// The local avatar reports each position change with yaw truncated to int and
				// speed as distance over deltaTime, except while sliding or exiting without sync.
				AvatarXtHandler.QueueMoveUpdateNode(CachedTrans.position, (int)CachedTrans.rotation.eulerAngles.y, Vector3.Distance(_lastPosition, CachedTrans.position) / Time.deltaTime);
			}
		}
		
		// Runs before _movedLastUpdate is refreshed, so it compares last frame's movement with
		// this frame's.
		MUpdateAccessoriesAudio();
		
		float cFlatDist = Vector3.Distance(_lastPosition, CachedTrans.position);
		// A change over 0.01 units counts as moving and triggers the next frame's ground raycast.
		_movedLastUpdate = cFlatDist > 0.01f;
		_lastMovementPosition = CachedTrans.position;
	}
	
	/// <summary>
	/// Eases the base height: with movementOffset 0.4, exiting aims at 0.1, no movement animation
	/// drops toward 0 at 20 per second, moving at 0.25 units per second or more rises toward 0.4,
	/// and otherwise it settles back to 0.
	/// </summary>
	private void MUpdateMovementOffset()
	{
		if ( Mesh.AvatarDef.movementOffset > 0 )
		{
			if ( State == ActorMoverState.WorldExitTransition || State == ActorMoverState.WorldExitTransitionNoSync )
			{
				CurrentMovementOffset = Mathf.Lerp(CurrentMovementOffset, Mesh.AvatarDef.movementOffset / 4.0f, Time.deltaTime * 4.0f);
			}
			//Non-anim
			else if ( !Mesh.IsMovementAnimation )
			{
				CurrentMovementOffset = Mathf.Lerp(CurrentMovementOffset, 0, Time.deltaTime * 20);
			}
			else if ( VelocityMagnitude >= 0.25f )
			{
				CurrentMovementOffset = Mathf.Lerp(CurrentMovementOffset, Mesh.AvatarDef.movementOffset, Time.deltaTime);
			}
			else if ( CurrentMovementOffset > 0 )
			{
				CurrentMovementOffset = Mathf.Lerp(CurrentMovementOffset, 0, Time.deltaTime);
			}
		}
		else
		{
			if ( CurrentMovementOffset > 0 )
			{
				CurrentMovementOffset = Mathf.Lerp(CurrentMovementOffset, 0, Time.deltaTime);
			}
		}
	}
	
	/// <summary>
	/// Derives a walk or run blend value from measured speed and turning, eases the animator's
	/// move-speed float toward it and sets the playback speed from the surface override.
	/// </summary>
	private void MUpdateMovementAnimation()
	{		
		// Measured from the previous update's final position: 0.1 units in a 0.02 s frame gives 5
		// units per second.
		VelocityMagnitude = (CachedTrans.position - _lastMovementPosition).magnitude / Time.deltaTime;
		
		// Turning adds up to 0.1 to the speed percent; a turn of 1.5 degrees or more this frame
		// gives the full 0.1, enough to select the walk value while turning in place.
		float cCameraPlanarRotationMultiplier = Mathf.Clamp(Quaternion.Angle(CachedTrans.rotation, _lastRotation) / 15.0f, 0.0f, 0.1f);
		
		// Each branch adds the whole difference, so _smoothVelocity ends equal to
		// VelocityMagnitude.
		if ( VelocityMagnitude > _smoothVelocity )
		{
			_smoothVelocity = _smoothVelocity + ( VelocityMagnitude - _smoothVelocity );
		}
		else
		{
			_smoothVelocity = _smoothVelocity + ( VelocityMagnitude - _smoothVelocity ) / 1.0f;
		}
		
		// For example 6 units per second against navMaxSpeed 10 gives 0.6, which reaches the run
		// threshold under WalkAndRun.
		_speedPercent = Mathf.Clamp(_smoothVelocity / navMaxSpeed + cCameraPlanarRotationMultiplier, 0.0f, 1.0f);
		
		//Walk and run
		float cAnimFloatWalkRun = 0;
		// Target blend value: 0 idle, 0.5 walk, 1 run; a speed percent under 0.05 counts as idle.
		switch ( _navCurrentRunType )
		{
			case ActorMoverRunType.WalkAndRun:
				if ( _speedPercent >= _navRunAtSpeedPercent )
				{
					cAnimFloatWalkRun = 1;
				}
				else if ( _speedPercent >= 0.05f )
				{
					cAnimFloatWalkRun = 0.5f;
				}
				else
				{
					cAnimFloatWalkRun = 0;
				}
				break;
			case ActorMoverRunType.Walk:
				if ( _speedPercent >= 0.05f )
				{
					cAnimFloatWalkRun = 0.5f;
				}
				else
				{
					cAnimFloatWalkRun = 0;
				}
				break;
			case ActorMoverRunType.Run:
				if ( _speedPercent >= 0.05f )
				{
					cAnimFloatWalkRun = 1;
				}
				else
				{
					cAnimFloatWalkRun = 0;
				}
				break;
		}
		
		
		//Smooth tween the animation and sound during speeds
		float _blendToAnimSpeedMax = 3.0f;
		// The blend approaches the target at _navCurrentBlendAnimSpeedMultiplier per second
		// without overshooting; going from 0 to 1 at 3 per second takes about a third of a second.
		if(_blendToAnimSpeed < cAnimFloatWalkRun)
		{
			_blendToAnimSpeed += _navCurrentBlendAnimSpeedMultiplier * Time.deltaTime;
			if(_blendToAnimSpeed > cAnimFloatWalkRun)
				_blendToAnimSpeed = cAnimFloatWalkRun;
		}
		if(_blendToAnimSpeed > cAnimFloatWalkRun)
		{
			_blendToAnimSpeed -= _navCurrentBlendAnimSpeedMultiplier * Time.deltaTime;
			if(_blendToAnimSpeed < cAnimFloatWalkRun)
				_blendToAnimSpeed = cAnimFloatWalkRun;
		}
		
		//Multi override animation speed of world surface.
		if ( cAnimFloatWalkRun == _blendToAnimSpeedMax )
		{
			//We always want it at the same speed across the board so we can reuse the animation across multiple avatars
			//in different settings.
			//Lock speed from 0.75f ... 1.0f
			float cLockedAnimationSpeed = Mathf.Clamp( _speedPercent / _navRunAtSpeedPercent, 0.75f, 1.0f );
			
			if ( _navCurrentOverrideAnimationSpeed != null )
			{
				cLockedAnimationSpeed *= _navCurrentOverrideAnimationSpeed.Value;
			}
			
			Mesh.SetAnimationSpeed( cLockedAnimationSpeed );
		}
		//If running, set it to the world surface type speed, or 1.0
		else if ( cAnimFloatWalkRun == 1.0f )
		{
			float cAnimationSpeed = 1.0f;
			
			//Move speed multiplier
			if ( _navCurrentOverrideAnimationSpeed != null )
			{
				cAnimationSpeed *= _navCurrentOverrideAnimationSpeed.Value;
			}
			
			Mesh.SetAnimationSpeed( cAnimationSpeed );
		}
		else
		{
			//Set it back to normal
			float cAnimationSpeed = 1.0f;
			if ( _navCurrentOverrideAnimationSpeed != null )
			{
				cAnimationSpeed *= _navCurrentOverrideAnimationSpeed.Value;
			}
			
			Mesh.SetAnimationSpeed( cAnimationSpeed );
		}
		
		// The blend reaches the animator only while the movement animation is on; bouncing forces
		// the idle value 0.
		if ( _trampolineBounce == null )
		{
			if ( Mesh.IsMovementAnimation )
			{
				Mesh.SetAnimationFloat( ActorMesh.AnimationIDMoveSpeed, _blendToAnimSpeed );
			}
		}
		else
		{
			//This is set to idle when bouncing
			Mesh.SetAnimationFloat( ActorMesh.AnimationIDMoveSpeed, 0 );
		}
	}

	/// <summary>
	/// Rebuilds this frame's speed multiplier, animation speed override, blend rate and run type
	/// from a trampoline bounce, the active suit or the ground surface, in that priority.
	/// </summary>
	private void MUpdateAnimAndSpeedFromGroundAndSpecialAccessories()
	{
		// Defaults are rebuilt every frame, so each branch below only states its changes; forced
		// walking starts the multiplier at 0.4.
		_navCurrentSpeedMultiplier = _forceWalk ? 0.4f : 1.0f;
		_navCurrentOverrideAnimationSpeed = null;
		_navCurrentBlendAnimSpeedMultiplier = 3.0f;
		_navCurrentRunType = ActorMoverRunType.WalkAndRun;
		
		//Bounce
		if ( _trampolineBounce != null )
		{
			// A bounce obtained in an earlier frame is played out here until its offset returns to
			// 0, at 0.3 times the speed and walking only.
			CurrentMovementOffset = _trampolineBounce.GetCurrentOffset();
			
			//Global speed multiplier fix
			_navCurrentSpeedMultiplier *= 0.3f;
			
			//Walking, limited by not being able to move much while bouncing
			_navCurrentRunType = ActorMoverRunType.Walk;
			
			//Destroy the trampoline bounce
			if ( CurrentMovementOffset == 0 )
			{
				_trampolineBounce = null;
			}
		}
		else if ( Mesh.ActiveAccessorySetDef != null && Mesh.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.SlowMo )
		{
			// SlowMo suits move at 0.75 of the speed and always use the run value.
			_navCurrentSpeedMultiplier *= 0.75f;
			_navCurrentRunType = ActorMoverRunType.Run;
		}
		else if ( Mesh.ActiveAccessorySetDef != null && Mesh.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.Hover )
		{
			if ( ! Mesh.ActiveAccessorySetDef.specialPropertyBool )
			{
				// Walking hover suits show their attachments only while moving faster than 0.1
				// units per second.
				_navCurrentRunType = ActorMoverRunType.Walk;
				//We're redoing the improper animation frames from the last update till the next,
				//In order to provide correct walk/run/urgent run animations for the suit early into the animation.
				Mesh.SetAnimationFloat(ActorMesh.AnimationIDWalkType, Mesh.ActiveAccessorySetDef.specialPropertyFloat);

				//Don't show the attachments set until we start moving
				if ( VelocityMagnitude > 0.1f )
				{
					Mesh.SetAllSetAttachmentsActive(true);
				}
				else
				{
					Mesh.SetAllSetAttachmentsActive(false);	
				}
			}
			//Urgent run
			else
			{
				// Urgent-run hover suits show attachments from the run threshold of 0.6 and blend
				// at 1 per second instead of 3.
				_navCurrentRunType = ActorMoverRunType.WalkAndRun;
				
				//We're redoing the improper animation frames from the last update till the next,
				//In order to provide correct walk/run/urgent run animations for the suit early into the animation.
				Mesh.SetAnimationFloat(ActorMesh.AnimationIDRunType, Mesh.ActiveAccessorySetDef.specialPropertyFloat);

				if ( _speedPercent >= _navRunAtSpeedPercent )
				{
					Mesh.SetAllSetAttachmentsActive(true);
				}
				else
				{
					Mesh.SetAllSetAttachmentsActive(false);	
				}
				
				_navCurrentBlendAnimSpeedMultiplier = 1.0f;
			}
		}
		else
		{
			_trampolineBounce = null;
			switch ( _currentGroundCollisionName )
			{
				case "collision_trampoline":
					if ( _currentGroundCollisionObject != null )
					{
						InteractiveTrampoline cTrampoline = _currentGroundCollisionObject.GetComponent<InteractiveTrampoline>();
						if ( cTrampoline != null )
						{
							// Only the name collision_trampoline on an object with an
							// InteractiveTrampoline starts a bounce, which the first branch plays
							// out from the next frame.
							_trampolineBounce = cTrampoline.GetBounce(_groundPoint);
						}
					}
					break;
				default:
					WorldSurfaceDef cFound = ChartDataObject<WorldSurfaceDef, WorldSurfaceChartData>.instance.SurfaceDict.GetExistingEntryOrNull( _currentGroundCollisionName );
					if ( cFound != null )
					{
						// A surface def replaces the multiplier outright, including the 0.4
						// forced-walk value.
						_navCurrentSpeedMultiplier = cFound.moveSpeedMultiplier;
						_navCurrentOverrideAnimationSpeed = cFound.animationSpeedMultiplier;
						_navCurrentRunType = cFound.moveType;
						
                        Mesh.SetAnimationFloat(ActorMesh.AnimationIDWalkType, cFound.controllerWalkType);
                        Mesh.SetAnimationFloat(ActorMesh.AnimationIDRunType, cFound.controllerRunType);
					}
					else
					{
                        // Unknown surfaces use walk type 0.5 and run type 0.
                        Mesh.SetAnimationFloat(ActorMesh.AnimationIDWalkType, 0.5f);
                        Mesh.SetAnimationFloat(ActorMesh.AnimationIDRunType, 0);
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Local hover suits only: suit audio starts on the frame movement begins and stops on the
	/// frame it ends, using the 0.01-unit movement threshold.
	/// </summary>
	private void MUpdateAccessoriesAudio()
	{
		if ( !IsLocal )
		{
			return;
		}
		
		if ( Mesh == null || Mesh.ActiveAccessorySetDef == null )
		{
			return;
		}
		
		if ( Mesh.ActiveAccessorySetDef.specialPropertyType != SpecialPropertyType.Hover )
		{
			return;
		}

		float cFlatDist = Vector3.Distance(_lastPosition, CachedTrans.position);
		bool cMovedThisUpdate = cFlatDist > 0.01f;
		
		if ( !_movedLastUpdate && cMovedThisUpdate )
		{
			SuitAudioPlayer.StartSuitAudio( Mesh.ActiveAccessorySetDef.defID );
		}
		else if ( _movedLastUpdate && !cMovedThisUpdate )
		{
			SuitAudioPlayer.StopSuitAudio( Mesh.ActiveAccessorySetDef.defID );
		}
	}
	
	/// <summary>
	/// Counts time spent airborne with no world collision anywhere below; once it reaches FallTime
	/// the actor teleports to the level's default spawn point. Being grounded, or having world
	/// collision below, resets the count.
	/// </summary>
	private void MUpdateFalling()
	{
		if(!CharController.isGrounded)
		{
			//Check if we're supposed to be falling
			int cLayerMask = 0;
			cLayerMask |= 1 << GetLayer.WorldCollision();
			Vector3 cRayPos = gameObject.transform.position + Vector3.up;
			if(!Physics.Raycast(cRayPos, Vector3.down, Mathf.Infinity, cLayerMask))
			{
				if(_fallingTimer >= FallTime)
				{
					Teleport(LevelBase.instance.defaultSpawnPoint.position);
					_fallingTimer = 0;
				}
				_fallingTimer += Time.deltaTime;
				return;
			}
			_fallingTimer = 0;
		}
		else
		{
			_fallingTimer = 0;
			return;
		}
	} 
	
	/// <summary>
	/// Finishes within 0.5 degrees by setting the exact target; otherwise slerps at 10 per second,
	/// or _snapSpeed, and the local avatar sends its yaw every frame while turning.
	/// </summary>
	private void MUpdateRotationSnap()
	{	
		Quaternion cCurrentRotation = CachedTrans.rotation;
		if (Mathf.Abs(Quaternion.Angle(_snapQuaternion, cCurrentRotation)) <= 0.5f)
		{
			cCurrentRotation = _snapQuaternion;
			CachedTrans.rotation = _snapQuaternion;
			_isSnappingRotation = false;
		}
		else
		{
			if(_snapSpeed == null)
			{
				cCurrentRotation = Quaternion.Slerp(cCurrentRotation, _snapQuaternion, Time.deltaTime * 10);
				CachedTrans.rotation = cCurrentRotation;
			}
			else
			{
				cCurrentRotation = Quaternion.Slerp(cCurrentRotation, _snapQuaternion, Time.deltaTime * (float)_snapSpeed);
				CachedTrans.rotation = cCurrentRotation;
			}
			
			if(IsLocal)
			{
				AvatarXtHandler.QueueRotateUpdateNode(CachedTrans.position, (int)CachedTrans.rotation.eulerAngles.y);
			}
		}
	}
	
	/// <summary>
	/// Chooses the mesh LOD for other actors from their planar distance to the camera, and on
	/// low-quality assets marks long-idle actors static.
	/// </summary>
	private void MUpdateLOD()
	{
		_lodUpdateTimer -= Time.deltaTime;
		if ( _lodUpdateTimer > 0 )
		{
			return;
		}
		
		// The timer reloads to 0.2 s, so the checks below run about five times a second.
		_lodUpdateTimer = _lodUpdateTime;
		_lodUpdateTimer -= Time.deltaTime;
		
		DeviceQualityLevel cQualityLevel = CorePlatformManager.DeviceQuality;
		// Every quality other than Lowest is treated as High; the distance-based LOD runs only
		// when the resulting level compares at or below Medium.
		if ( CorePlatformManager.DeviceQuality != DeviceQualityLevel.Lowest )
		{
			cQualityLevel = DeviceQualityLevel.High;
		}
		if ( cQualityLevel <= DeviceQualityLevel.Medium )
		{
			if ( PlayerCamera.instance != null && PlayerCamera.instance.Mode == PlayerCameraMode.DenCustomize )
			{
				Mesh.SetLODDistance(ActorMeshLODDistance.Close);
				return;
			}
			
			Transform cCamera = PlayerCamera.instance.CachedCamera.transform;
			Vector3 cCamPos = cCamera.position;
			Transform cOtherTrans = transform;
			Vector3 cOtherPos = cOtherTrans.position;
			// Camera and actor are compared on the ground plane: world x and z are stored in the
			// Vector2's x and y.
			if ( _lastCamPos.x != cCamPos.x )
			{
				_lastCamPos.x = cCamPos.x;	
			}
			if ( _lastCamPos.y != cCamPos.z )
			{
				_lastCamPos.y = cCamPos.z;	
			}
			if ( _lastAvatarPos.x != cOtherPos.x )
			{
				_lastAvatarPos.x = cOtherPos.x;
			}
			if ( _lastAvatarPos.y != cOtherPos.z )
			{
				_lastAvatarPos.y = cOtherPos.z;
			}
			
			// Chart thresholds are squared once so they compare directly with squared distances; a
			// threshold of 20 is stored as 400.
			if ( _lodMinDist == null )
			{
				_lodMinDist = GlobalChartData.GetFloatWithDefID("33332", 0);
				_lodMinDist *= _lodMinDist;
			}
			if ( _lodMaxDist == null )
			{
				_lodMaxDist = GlobalChartData.GetFloatWithDefID("33333", 0);
				_lodMaxDist *= _lodMaxDist;
			}
			
			float cNewDist = Vector2.SqrMagnitude(_lastAvatarPos - _lastCamPos);
			// Close within the minimum distance, Medium between minimum and maximum, and beyond
			// the maximum Far while the movement animation is on or Medium otherwise.
			ActorMeshLODDistance cNewLOD = _lodMinDist != null && cNewDist <= _lodMinDist ? ActorMeshLODDistance.Close : (_lodMinDist != null && cNewDist > _lodMinDist) && (_lodMaxDist != null && cNewDist < _lodMaxDist) ? ActorMeshLODDistance.Medium : (Mesh.IsMovementAnimation == true ? ActorMeshLODDistance.Far : ActorMeshLODDistance.Medium);
			Mesh.SetLODDistance(cNewLOD);
			
			AssetQualityLevel cQuality = Mesh.qualityLevel;
			// On low-quality assets, an actor idle at Medium LOD for 2 seconds is marked static;
			// movement or a change of LOD clears it.
			if ( cQuality <= AssetQualityLevel.Low )
			{
				//Prevent pets from doing it because they use directly AnimationClips and have no statistical idle state.
				if ( cNewLOD == ActorMeshLODDistance.Medium && VelocityMagnitude <= 0.03f && Mesh.IsMovementAnimation )
				{
					if ( !Mesh.IsStatic )
					{
						if ( _lastStaticTime == null )
						{
							_lastStaticTime = Time.time;
						}
						double? cCpuDif = Time.time - _lastStaticTime;
						if ( cCpuDif != null && cCpuDif >= 2 )
						{
							_lastStaticTime = Time.time;
							Mesh.IsStatic = true;	
						}
					}
				}
				else if ( Mesh.IsStatic ) 
				{
					_lastStaticTime = null;
					Mesh.IsStatic = false;	
				}
			}
		}
	}
    
    /// <summary>
    /// Runs after the mesh is built and a local avatar exists: turns the local avatar's head into
    /// turns, refreshes lighting and updates dirt shading.
    /// </summary>
    private void LateUpdate()
    {
        if ( ! Mesh.finishedBuilding )
        {
            return;
        }
        
        if ( Avatar_Local.instance == null )
        {
            return;
        }

		//Head follows the turning direction
		if ( IsLocal && Mesh.IsMovementAnimation )
		{
			//Get the planar rotation differences forward
			Vector3 cLastLocalForward = _lastRotation * Vector3.forward;
			Vector3 cCurrentLocalForward = CachedTrans.rotation * Vector3.forward;
			// Yaw comes from each forward vector via atan2 of x over z; DeltaAngle gives the
			// signed shortest turn, so 350 to 10 is +20, clamped here to 3.
			float cLastYaw = Mathf.Atan2(cLastLocalForward.x, cLastLocalForward.z) * Mathf.Rad2Deg;
			float cCurrentYaw = Mathf.Atan2(cCurrentLocalForward.x, cCurrentLocalForward.z) * Mathf.Rad2Deg;
			float cYawDiff = Mathf.DeltaAngle(cLastYaw, cCurrentYaw);
			
			//We can't rotate the head more than 3 degrees at once.
			cYawDiff = Mathf.Clamp(cYawDiff, -3.0f, 3.0f);
			
			//Determine a smooth value to apply to the head on a given frame.
			//Once we reach low time values, things get very wobbly, e.g, changing direction quickly or stopping
			//We'll adjust the diff by the actor's context.
			float cYawDesired = 0;
			float cYawDesiredSmooth = 10;
			// A turn of at least 1 degree aims the head 25 degrees into the turn; smaller turns
			// aim it back to center.
			if ( Mathf.Abs(cYawDiff) >= 1.0f )
			{
				cYawDesiredSmooth = 25;
				cYawDesired = 25 * Mathf.Sign(cYawDiff);
			}
			
			//Smooth value
			cYawDesiredSmooth /= Time.deltaTime * 100;
			// The divisor scales with frame rate: at 60 fps turning gives 25 / 1.67 = 15, so the
			// head closes 1/15 of the gap per frame, and centering gives 6. It never drops below
			// 1, so the head cannot overshoot.
			cYawDesiredSmooth = Mathf.Max(1, cYawDesiredSmooth);
			_currentHeadY = _currentHeadY + ( cYawDesired - _currentHeadY ) / cYawDesiredSmooth;
			if ( Mesh.HeadNode != null )
			{
				Mesh.HeadNode.localEulerAngles = new Vector3(Mesh.HeadNode.localEulerAngles.x, _currentHeadY, Mesh.HeadNode.localEulerAngles.z);	
			}
		}

        //Force lighting updates which are more crucial in the room than in the world
        //But continue updating it for later updates if staying there too long
        Mesh.UpdateLighting(_lastPosition != CachedTrans.position);

		//Dirt
		UpdateDirtColors();
    }
}
