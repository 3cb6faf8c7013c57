/*
 * Drives a follow camera that rides on its parent transform: each MUpdate computes a goal position
 * and rotation on a separate destination object, then eases the parent and the camera's local zoom
 * offset toward it, and finally applies any queued shake. The goal comes from the current
 * PlayerCameraMode and a PlayerCameraOptions set chosen by mode, interior level and phone
 * platform. Follow modes place the goal behind and above a target, while DenCustomize moves it by
 * touch pan and border-drag input. A CharacterController on the destination object, or a downward
 * raycast onto level camera mesh colliders, keeps that goal inside allowed space. MStart must run
 * before any mode change, since it creates the helper objects that SwitchedModes and the update
 * steps use; level loads and teleports set snapNextUpdate so the next update jumps instead of
 * easing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("CameraManager")]
public class PlayerCamera_Old : ManagedBehaviour
{
   /// <summary>
   /// Field of view written to the camera on every UpdateDestinationTransform; it does not vary
   /// with mode or zoom.
   /// </summary>
   private float _fov = 60;

    /// <summary>
    /// Camera component on this object, filled in MStart. The camera itself only carries the zoom
    /// offset along its forward axis, while its parent carries the followed position.
    /// </summary>
    public Camera cachedCamera;

    public Transform target;
    private string _priorLevelDefID;

    /// <summary>
    /// Parent of the camera, captured in MStart. Position easing acts on this transform, and
    /// MUpdate does nothing while it is null.
    /// </summary>
    private Transform _cachedParentTrans;
    /// <summary>
    /// Extra yaw from the device accelerometer, eased on every non-den update toward SMOOTHVALUE
    /// degrees per unit of acceleration.x.
    /// </summary>
    private float _addedRotY = 0.0f;

    /// <summary>
    /// Width of the screen-edge band for ProcessBorderDrag, as a viewport fraction: 0.25 means a
    /// viewport x or y at or above 0.75, or at or below 0.25, drives a pan.
    /// </summary>
    private const float DRAGBORDERSIZE = .25f;

    /// <summary>
    /// Set in MStart and cleared in MOnDestroy; TempOptions relies on it being set.
    /// </summary>
    public static PlayerCamera_Old instance
    {
        get;
        private set;
    }

    public PlayerCameraMode _mode;
    /// <summary>
    /// Setting the mode always reruns SwitchedModes, even when the value is unchanged, which
    /// restarts the transition and clears isPanning. MStart must have run first, because
    /// SwitchedModes uses the CharacterController that MStart creates.
    /// </summary>
    public PlayerCameraMode Mode
    {
        get
        {
            return _mode;
        }
        set
        {
            _mode = value;
            SwitchedModes();
        }
    }

    /// <summary>
    /// Base divisor for position and rotation easing in MUpdate. It is also reused as the yaw scale
    /// for accelerometer tilt and as the distance behind the target while DenCustomize is
    /// transitioning.
    /// </summary>
    private const float SMOOTHVALUE = 10.0f;
    private const float ZOOMSMOOTHVALUE = 1.0f;
    /// <summary>
    /// Easing divisor used in place of the caller's value while a mode transition is running.
    /// </summary>
    private const float TRANSITIONSMOOTHVALUE = 20.0f;
    private const float TRANSITIONZOOMSMOOTHVALUE = 20.0f;
    private float _transitionEaseOutTimer = 0.0f;
    /// <summary>
    /// Zoom is stored separately for den panning and for following, so each keeps its own level;
    /// ZoomLevel picks one by mode.
    /// </summary>
    private float _panZoomLevel = 0.0f;
    private float _followZoomLevel = 0.0f;

    /// <summary>
    /// Range ends for the look-ahead distance the camera puts in front of a moving local avatar.
    /// </summary>
    private float _aimOffsetTargetMin = 1f;
    private float _aimOffsetTargetMax = 2f;
    public float AimOffsetTargetStop
    {
        get
        {
            return _aimOffsetTargetStop;
        }
    }
    public float AimOffsetTargetMin
    {
        get
        {
            return _aimOffsetTargetMin;
        }
    }
    public float AimOffsetTargetMax
    {
        get
        {
            return _aimOffsetTargetMax;
        }
    }
    private float _aimOffsetTarget = 0f;
    private float _aimOffsetTargetStop = 0f;

    /// <summary>
    /// Reading this property eases the stored value toward zero by Lerp with t = deltaTime * 0.5.
    /// Each read changes it, so the decay rate follows how often it is read.
    /// </summary>
    public float AimOffsetFacingDir
    {
        get
        {
            _aimOffsetFacingDir = Mathf.Lerp(_aimOffsetFacingDir, 0f, Time.deltaTime * 0.5f);
            return _aimOffsetFacingDir;
        }
    }
    private float _aimOffsetFacingDir = 0f;

    /// <summary>
    /// Look-ahead distance along the target's forward axis, used in local-player modes. While the
    /// avatar moves, its speed within 0 to 8 becomes a goal between AimOffsetTargetStop and
    /// AimOffsetTargetMax, approached with t = deltaTime * 2 (about 3.3% of the gap per read at 60
    /// fps). When it stands still the value decays toward zero four times slower. With no local
    /// avatar the last value is returned unchanged.
    /// </summary>
    public float AimOffsetTarget
    {
        get
        {
            float target = 0.0f;

            if (Avatar_Local.instance != null)
            {
                if (Avatar_Local.instance.Mover.VelocityMagnitude != 0)
                {
                    float minSpeed = 0.0f;
                    float maxSpeed = 8.0f;

                    float velocityPercent = SharedUtils.GetPercentage(Avatar_Local.instance.Mover.VelocityMagnitude, minSpeed, maxSpeed);

                    target = SharedUtils.GetValueFromPercentage(velocityPercent, AimOffsetTargetStop, AimOffsetTargetMax);

                    _aimOffsetTarget = Mathf.Lerp(_aimOffsetTarget, target, Time.deltaTime * 2f);
                }
                else
                {
                    _aimOffsetTarget = Mathf.Lerp(_aimOffsetTarget, 0f, Time.deltaTime * 0.5f);
                }
            }
            
            return _aimOffsetTarget;
        }
    }
    /// <summary>
    /// Distance the camera sits along its own forward axis from its parent. The setter clamps into
    /// MinZoomLevel..MaxZoomLevel of the current options, and a write in DenCustomize leaves the
    /// follow zoom untouched, and vice versa.
    /// </summary>
    public float ZoomLevel
    {
        get
        {
            switch (_mode)
            {
                case PlayerCameraMode.DenCustomize:
                    return _panZoomLevel;
            }

            return _followZoomLevel;
        }
        set
        {
            switch (_mode)
            {
                case PlayerCameraMode.DenCustomize:
                    _panZoomLevel = Mathf.Clamp(value, MinZoomLevel, MaxZoomLevel);
                    break;
                default:
                    _followZoomLevel = Mathf.Clamp(value, MinZoomLevel, MaxZoomLevel);
                    break;
            }
        }
    }
  
    public PlayerCameraOptions optionsWorld;
    public PlayerCameraOptions optionsWorldPhone;
    public PlayerCameraOptions optionsInterior;
    public PlayerCameraOptions optionsPanZoom;

    public PlayerCameraOptions optionsOverrideOffset;

    /// <summary>
    /// Scratch options component, added lazily to this camera's object the first time an override
    /// is combined and reused afterward.
    /// </summary>
    private PlayerCameraOptions _tempOptions;
    private PlayerCameraOptions TempOptions
    {
        get
        {
            if (_tempOptions == null)
            {
                _tempOptions = instance.gameObject.AddComponent<PlayerCameraOptions>();
            }

            return _tempOptions;
        }
    }

    /// <summary>
    /// Chooses the options for the current mode: DenCustomize uses optionsPanZoom, and other modes
    /// use optionsInterior for interior levels, then optionsWorldPhone on phones, then
    /// optionsWorld. When optionsOverrideOffset is assigned, the chosen set and the override are
    /// combined into TempOptions, which is returned instead. If Combine reports a change, the
    /// follow zoom is re-clamped to the combined range. This runs on every call, and MinZoomLevel,
    /// MaxZoomLevel and the update step each call it.
    /// </summary>
    public PlayerCameraOptions OptionsCurrent
    {
        get
        {
            PlayerCameraOptions options = null;
            switch (_mode)
            {
                case PlayerCameraMode.DenCustomize:
                    options = optionsPanZoom;
                    break;
                default:
                    // Outside DenCustomize this needs a current level def, which is why
                    // OnEnableCoroutine waits for one before its first zoom write.
                    if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.isInterior)
                    {
                        options = optionsInterior;
                    }
                    else if (PlatformManager.instance.IsPhone())
                    {
                        options = optionsWorldPhone;
                    }
                    else
                    {
                        options = optionsWorld;
                    }
                    break;
            }

            if (optionsOverrideOffset != null)
            {
                if (PlayerCameraOptions.Combine(TempOptions, options, optionsOverrideOffset))
                {
                    _followZoomLevel = Mathf.Clamp(_followZoomLevel, TempOptions.minZoomLevel, TempOptions.maxZoomLevel);
                }

                return TempOptions;
            }

            return options;
        }
    }

    public float MinZoomLevel
    {
        get
        {
            return OptionsCurrent.minZoomLevel;
        }
    }

    public float MaxZoomLevel
    {
        get
        {
            return OptionsCurrent.maxZoomLevel;
        }
    }
    

    /// <summary>
    /// Helper object whose rotation defines the axes for height, distance and panning offsets; it
    /// is not a parent of the camera.
    /// </summary>
    private Transform _panTransform;

    /// <summary>
    /// Helper object carrying the CharacterController; the camera's parent eases toward its
    /// position each update.
    /// </summary>
    private Transform _destinationTransform;
    public Transform DestinationTransform
    {
        get
        {
            return _destinationTransform;
        }
    }

    /// <summary>
    /// Goal position and Euler rotation computed by UpdateDestinationTransform. The position is
    /// handed to the destination object, possibly adjusted by collision, while the rotation is
    /// eased toward directly.
    /// </summary>
    private Vector3 _destinationPos;
    private Vector3 _destinationRot;
    
    /// <summary>
    /// Euler rotation after the last easing step. Easing interpolates from this rather than from
    /// the transform, so a shake applied after easing does not feed into the next step.
    /// </summary>
    private Vector3 _currentRotation;

    public bool isPanning;
    /// <summary>
    /// True from a mode switch until the parent comes within 0.01 units of the destination or
    /// StopTransitioning runs. While it is set, easing uses TRANSITIONSMOOTHVALUE and DenCustomize
    /// re-aims at the target.
    /// </summary>
    private bool _isTransitioning;

    private float _velocityMagnitude;

    private string _lastLevel;

    private CharacterController _cachedCharacterController;

    /// <summary>
    /// Last point accepted by the collider-mesh placement, drawn by OnDrawGizmos. It holds the
    /// origin until the first placement succeeds.
    /// </summary>
    private Vector3? _lastGoodCollisionPoint = Vector3.zero;

    /// <summary>
    /// When set, the next update jumps to the destination instead of easing; MUpdate clears it only
    /// after both update steps have seen it.
    /// </summary>
    public bool snapNextUpdate = true;

    /// <summary>
    /// Rotation captured when the newest shake was queued, and restored when a shake finishes or is
    /// removed.
    /// </summary>
    private Quaternion _initialRotation;

    /// <summary>
    /// Effect object parented under the camera by SetCameraFX. SetCameraFX keeps at most one, and
    /// SpawnCameraFX destroys it before choosing a new one.
    /// </summary>
    private GameObject _cameraFX = null;

    /// <summary>
    /// Drops the first queued shake whose CameraShake matches and resets rotation to
    /// _initialRotation; if none matches, nothing changes.
    /// </summary>
    public void RemoveShake(CameraShake inCameraShake)
    {
        for (int i = 0; i < _shakes.Count; ++i)
        {
            if (_shakes[i].cameraShake == inCameraShake)
            {
                _shakes.RemoveAt(i);
                gameObject.transform.rotation = _initialRotation;
                return;
            }
        }
    }

    public bool ShakeCameraInQueue(CameraShake inCameraShake)
    {
        for (int i = 0; i < _shakes.Count; ++i)
        {
            if (_shakes[i].cameraShake == inCameraShake)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Queues a shake; shakes run one at a time from the front of the list. Each call overwrites
    /// _initialRotation with the current rotation, so the restore rotation is the one at the latest
    /// enqueue.
    /// </summary>
    public void ShakeCamera(CameraShake inCameraShake)
    {
        Shake newShake = new Shake();
        _initialRotation = gameObject.transform.rotation;
        newShake.shakeRotation = _initialRotation;
        newShake.shakeTimer = inCameraShake.time;
        newShake.shakeIntensity = inCameraShake.intensity;
        newShake.shakeDelay = inCameraShake.delayBetweenShakes;
        newShake.cameraShake = inCameraShake;
        _shakes.Add(newShake);
    }

    /// <summary>
    /// Advances only the front shake. First its timer runs down while the rotation is jittered,
    /// then its delay runs down, and on the following frame it is removed. The easing step rewrites
    /// the rotation every frame before this runs, so each frame's jitter starts from that frame's
    /// eased rotation.
    /// </summary>
    private void ShakeUpdate()
    {
        if (_shakes.Count > 0)
        {
            Shake inShake = _shakes[0];
            if (inShake.shakeTimer > 0f)
            {
                inShake.shakeTimer -= Time.deltaTime;
                inShake.shakeRotation = gameObject.transform.rotation;
                // Each quaternion component gets a random offset within plus or minus the
                // intensity, scaled by deltaTime; for example, intensity 2 at 60 fps gives at most
                // about 0.033 per component.
                inShake.shakeRotation.x += SharedUtils.Randomize(-inShake.shakeIntensity, inShake.shakeIntensity) * Time.deltaTime;
                inShake.shakeRotation.y += SharedUtils.Randomize(-inShake.shakeIntensity, inShake.shakeIntensity) * Time.deltaTime;
                inShake.shakeRotation.z += SharedUtils.Randomize(-inShake.shakeIntensity, inShake.shakeIntensity) * Time.deltaTime;
                inShake.shakeRotation.w += SharedUtils.Randomize(-inShake.shakeIntensity, inShake.shakeIntensity) * Time.deltaTime;
                gameObject.transform.rotation = inShake.shakeRotation;
                // On the frame the timer crosses zero, the rotation captured at enqueue is put
                // back.
                if (inShake.shakeTimer <= 0f)
                {
                    gameObject.transform.rotation = _initialRotation;
                }
            }
            else if (inShake.shakeDelay > 0f)
            {
                inShake.shakeDelay -= Time.deltaTime;
            }
            else
            {
                _shakes.RemoveAt(0);
            }
        }
    
    }

    /// <summary>
    /// Collider-mesh placement is used only when the level has meshes for the current side: den
    /// meshes in DenCustomize, standard meshes otherwise. With none, the CharacterController path
    /// is used.
    /// </summary>
    private bool ShouldUseCameraColliderMesh
    {
        get
        {
            // we should use this mesh collider type if we are in den mode and we have den mesh colliders.
            if (_mode == PlayerCameraMode.DenCustomize
                && LevelBase.instance.DenCameraMeshColliders != null
                && LevelBase.instance.DenCameraMeshColliders.Count > 0)
            {
                return true;
            }

            // we should use this mesh collider type if we are not in den mode and we have standard mesh colliders.
            if (_mode != PlayerCameraMode.DenCustomize
                && LevelBase.instance.StandardCameraMeshColliders != null
                && LevelBase.instance.StandardCameraMeshColliders.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Editor view of placement: the last good collision point, the destination object, and lines
    /// linking them to the camera.
    /// </summary>
    void OnDrawGizmos()
    {
        Color drawcolor = Color.green;
        drawcolor.a = 0.5f;
        Gizmos.color = drawcolor;

        if (_lastGoodCollisionPoint != null)
        {
            Gizmos.DrawSphere(_lastGoodCollisionPoint.Value, 0.1f);
        }

        if (_destinationTransform != null)
        {
            Gizmos.DrawSphere(_destinationTransform.position, 0.5f);
            Gizmos.DrawLine(_destinationTransform.position, transform.position);

            if (_lastGoodCollisionPoint != null)
            {
                Gizmos.DrawLine(_lastGoodCollisionPoint.Value, _destinationTransform.position);
            }
        }
    }

    /// <summary>
    /// Order matters here, because the helper objects and the controller must exist before
    /// SwitchedModes at the end touches the controller. Both helper objects get
    /// CoreDoNotDestroyOnLoad added.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        instance = this;

        cachedCamera = this.GetComponent<Camera>();

        _cachedParentTrans = transform.parent;

        _panTransform = new GameObject("CameraMainPanTransform").transform;
        _panTransform.transform.position = Vector3.zero;
        _panTransform.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();

        _destinationTransform = new GameObject("CameraMainDestinationTransform").transform;
        _destinationTransform.transform.position = Vector3.zero;
        _destinationTransform.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();
        // The controller lives on the destination object, so _cachedCharacterController.transform
        // and _destinationTransform are the same transform throughout.
        _cachedCharacterController = _destinationTransform.gameObject.AddComponent<CharacterController>();

        // A level load and a local teleport are both handled by EventLevelLoaded, so both snap the
        // camera.
        CoreMessageManager.AddListener("LevelLoaded", EventLevelLoaded, string.Empty);
        CoreMessageManager.AddListener("OnLocalPlayerTeleport", EventLevelLoaded, string.Empty);
        SwitchedModes();
    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        // The first enable comes before MStart has made the helper objects; MStart applies the mode.
        if (_cachedCharacterController != null) SwitchedModes();

        StartCoroutine(OnEnableCoroutine());
    }

    /// <summary>
    /// Waits one frame at a time until the core is loaded, a level exists and RoomManager has a
    /// current level def, because the zoom bounds come from OptionsCurrent. It then starts zoomed
    /// to the minimum.
    /// </summary>
    IEnumerator OnEnableCoroutine()
    {
        while (!CoreBase<Core>.Loaded
            || LevelBase.instance == null
            || SingletonManagerBase<RoomManager>.instance.CurrentLevelDef == null)
        {
            yield return null;
        }

        ZoomLevel = MinZoomLevel;
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    /// <summary>
    /// Ends any transition at once, so easing falls back to the caller's smoothing value and
    /// DenCustomize stops re-aiming at the target.
    /// </summary>
    public void StopTransitioning()
    {
        _isTransitioning = false;
        _transitionEaseOutTimer = 1f;
    }

    /// <summary>
    /// Applies a mode: it restarts the transition, stops panning, and resets the controller's layer
    /// to camera collision before the NoCollide modes swap it to world collision. Off deactivates
    /// this camera object and both helpers, and every other mode activates them. It then shows the
    /// actor canvas except in HotSpot. When a level exists, it toggles level colliders so den
    /// meshes and OldCameraColliders are active only in DenCustomize and standard meshes only
    /// outside it.
    /// </summary>
    private void SwitchedModes()
    {
        _isTransitioning = true;
        isPanning = false;

        _cachedCharacterController.gameObject.layer = GetLayer.CameraCollision(false);
        bool useMeshColliders = false;

        switch (_mode)
        {
            case PlayerCameraMode.Off:
                {
                    gameObject.SetActive(false);
                    _destinationTransform.gameObject.SetActive(false);
                    _panTransform.gameObject.SetActive(false);
                    break;
                }
            case PlayerCameraMode.DenCustomize:
                {
                    useMeshColliders = true;

                    // Lifts the destination object 100 units on entering den mode; when den meshes
                    // exist, placement later sets its position from a downward cast.
                    _cachedCharacterController.transform.position += Vector3.up * 100f;

                    gameObject.SetActive(true);
                    _destinationTransform.gameObject.SetActive(true);
                    _panTransform.gameObject.SetActive(true);
                    break;
                }
            case PlayerCameraMode.TargetLocalPlayerNoCollide:
                {
                    _cachedCharacterController.gameObject.layer = GetLayer.WorldCollision(false);

                    gameObject.SetActive(true);
                    _destinationTransform.gameObject.SetActive(true);
                    _panTransform.gameObject.SetActive(true);
                    break;
                }
            case PlayerCameraMode.TargetTransformNoCollide:
                {
                    _cachedCharacterController.gameObject.layer = GetLayer.WorldCollision(false);

                    gameObject.SetActive(true);
                    _destinationTransform.gameObject.SetActive(true);
                    _panTransform.gameObject.SetActive(true);
                    break;
                }
            default:
                {
                    gameObject.SetActive(true);
                    _destinationTransform.gameObject.SetActive(true);
                    _panTransform.gameObject.SetActive(true);
                    break;
                }
        }

        if (UI_Actor_Canvas.instance != null)
        {
            UI_Actor_Canvas.instance.canvas.enabled = _mode != PlayerCameraMode.HotSpot;
        }

        if (LevelBase.instance != null)
        {
            if (LevelBase.instance.StandardCameraMeshColliders != null)
            {
                for (int i = 0; i < LevelBase.instance.StandardCameraMeshColliders.Count; ++i)
                {
                    if (LevelBase.instance.StandardCameraMeshColliders[i] != null)
                    {
                        CoreSharedUtils.SetActive(LevelBase.instance.StandardCameraMeshColliders[i].gameObject, !useMeshColliders);
                    }
                }
            }

            if (LevelBase.instance.DenCameraMeshColliders != null)
            {
                for (int i = 0; i < LevelBase.instance.DenCameraMeshColliders.Count; ++i)
                {
                    if (LevelBase.instance.DenCameraMeshColliders[i] != null)
                    {
                        CoreSharedUtils.SetActive(LevelBase.instance.DenCameraMeshColliders[i].gameObject, useMeshColliders);
                    }
                }
            }

            if (LevelBase.instance.OldCameraColliders != null)
            {
                for (int i = 0; i < LevelBase.instance.OldCameraColliders.Length; ++i)
                {
                    CoreSharedUtils.SetActive(LevelBase.instance.OldCameraColliders[i], useMeshColliders);
                }
            }
        }
    }

    /// <summary>
    /// Coroutine run through GCR on each level load or teleport. It destroys the current effect;
    /// then, when the current level matches a level def looked up by ID and either of two calendar
    /// defs is available, it loads a bundle asset and attaches it with the asset's own local
    /// transform. Afterward the level's own levelCameraFX is offered, but SetCameraFX ignores it if
    /// the bundle effect was already attached, so the bundle effect takes precedence.
    /// </summary>
    private IEnumerator SpawnCameraFX()
    {
        Destroy(_cameraFX);
        _cameraFX = null;

        LevelDef jamaaliCenter = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446", true);
        if (jamaaliCenter != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelID == jamaaliCenter.defID)
        {
            CalendarDef jamaalidays = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID("27684", true);
            CalendarDef winter = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID("28150", true);
            if ((jamaalidays != null && jamaalidays.IsAvailable) || (winter != null && winter.IsAvailable))
            {
                BundleIDDef cameraFXBundle = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID("27870", true);
                if (cameraFXBundle == null)
                {
                    // Without the bundle def the coroutine ends here, which also skips the level's
                    // own effect below.
                    yield break;
                }

                string path = cameraFXBundle.path;
                GameObject asset = null;

                // Waits for the cached load; the callback stores the loaded object, and a null
                // result attaches nothing from this branch.
                yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.Default, (GameObject loadedObject) =>
                {
                    asset = loadedObject;
                }, AssetQualityLevel.None, string.Empty));

                if (asset != null)
                {
                     SetCameraFX(asset,
                                asset.transform.localPosition,
                                asset.transform.localRotation,
                                asset.transform.localScale);
                                
                }   

            }
        }

        if (LevelBase.instance != null && LevelBase.instance.levelCameraFX != null )
        {
        
            SetCameraFX(LevelBase.instance.levelCameraFX,
                        CoreSharedUtils.Zero,
                        CoreSharedUtils.Identity,
                        CoreSharedUtils.One);
                        

        }
        
    }

    /// <summary>
    /// Instantiates a copy under the camera and sets its local transform. It does nothing if an
    /// effect already exists or the source is null.
    /// </summary>
    private void SetCameraFX(GameObject inGameObject, Vector3 inPos, Quaternion inRot, Vector3 inScale)
    {
        
        if (_cameraFX != null)
        {
            return;
        }

         if (inGameObject == null)
        {
            return;
        }

        GameObject part = inGameObject.Instance() as GameObject;
        part.transform.parent = gameObject.transform;
        part.transform.localPosition = inPos;
        part.transform.localRotation = inRot;
        part.transform.localScale = inScale;


        _cameraFX = part;
        CoreSharedUtils.SetActive(_cameraFX, true);
    }

    /// <summary>
    /// Each frame a linecast runs from the camera to the local avatar on the fading-object layer,
    /// and the first blocker it hits is told to fade out.
    /// </summary>
    private void LateUpdate()
    {
        // Fade up objects between player and camera.
        if (Avatar_Local.instance != null)
        {
            int mask = GetLayer.FadingObject(true);
            RaycastHit hit;

            if (Physics.Linecast(gameObject.transform.position, Avatar_Local.instance.transform.position, out hit, mask))
            {
                InteractiveFadingObject _fader = hit.collider.gameObject.GetComponent<InteractiveFadingObject>();
                _fader.FadeOut();
            }
        }
    }

    /// <summary>
    /// Forces a snap on the next update and, when RoomManager exists, respawns the camera effect on
    /// GCR rather than on this component.
    /// </summary>
    public void EventLevelLoaded(Message inMessage)
    {
        snapNextUpdate = true;

        if (SingletonManagerBase<RoomManager>.instance != null)
        {
            GCR.instance.StartCoroutine(SpawnCameraFX());
        }
    }

    /// <summary>
    /// Walks along inDirection from inPosition in 0.01-unit steps (subtracting a negated index
    /// moves forward along the direction) and casts straight down from each point. It returns the
    /// first hit on a camera mesh collider carrying the current mode's tag. For inMaxDistance 1
    /// that is up to 100 steps; hits with other tags are skipped, and null is returned if no step
    /// finds a match.
    /// </summary>
    private Vector3? LineRaycastCameraMeshColliderWithDirection(Vector3 inPosition, Vector3 inDirection, float inMaxDistance)
    {
        int mask = GetLayer.CameraCollision(true);
        Vector3? result = null;
        Vector3 startPos = new Vector3(inPosition.x, inPosition.y, inPosition.z);

        // we cant raycast from beyond the collider or we wont hit it. 
        // so we ray back down line using an incremental offset. 
        // we stop if we got a good hit, or we are outside the max possible distance.
        for (int i = 0; i < (inMaxDistance / 0.01f) && result == null; ++i)
        {
            startPos = inPosition - ((inDirection * (-i) * 0.01f));
            RaycastHit[] list = Physics.RaycastAll(startPos, Vector3.down, float.PositiveInfinity, mask);

            for (int hitIndex = 0; hitIndex < list.Length && result == null; ++hitIndex)
            {
                if (list[hitIndex].transform.tag != "DenCameraMeshCollider"
                    && list[hitIndex].transform.tag != "StandardCameraMeshCollider")
                {
                    continue;
                }
                else if (list[hitIndex].transform.tag == "DenCameraMeshCollider"
                    && _mode == PlayerCameraMode.DenCustomize)
                {
                    result = list[hitIndex].point;
                }
                else if (list[hitIndex].transform.tag == "StandardCameraMeshCollider"
                    && _mode != PlayerCameraMode.DenCustomize)
                {
                    result = list[hitIndex].point;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Projects the goal onto the mode's first camera mesh collider by casting down from y = 500 at
    /// the goal's x and z and taking the first hit on that exact transform. If the cast misses, the
    /// closest surface point to _destinationPos is used. Den mode takes the whole point; other
    /// modes take only x and z and keep the goal's height. On success _destinationPos and
    /// _lastGoodCollisionPoint are updated and true is returned; false leaves both unchanged.
    /// </summary>
    private bool MoveDestinationPosToValidCameraColliderPosition(Vector3 inPosition)
    {
        inPosition.y = 500f; // set high to catch any collider.
        int mask = GetLayer.CameraCollision(true);

        Vector3? result = null;

        RaycastHit[] list = Physics.RaycastAll(inPosition, Vector3.down, float.PositiveInfinity, mask);

        for (int i = 0; i < list.Length && result == null; i++)
        {
            switch (_mode)
            {
                case PlayerCameraMode.DenCustomize:
                    {
                        // Index 0 is read without a count check; both callers reach this only
                        // after ShouldUseCameraColliderMesh has seen a non-empty list for the
                        // mode.
                        if (list[i].transform == LevelBase.instance.DenCameraMeshColliders[0].transform)
                        {
                            result = list[i].point;
                        }

                        break;
                    }
                default:
                    {
                        if (list[i].transform == LevelBase.instance.StandardCameraMeshColliders[0].transform)
                        {
                            result = list[i].point;
                        }

                        break;
                    }
            }
        }

        //set to closest point on collider mesh that we didnt already check.
        if (result == null)
        {
            if (_mode == PlayerCameraMode.DenCustomize && LevelBase.instance.DenCameraMeshColliders != null && LevelBase.instance.DenCameraMeshColliders.Count > 0)
            {
                result = LevelBase.instance.DenCameraMeshColliders[0].ClosestPointOnSurface(_destinationPos);
            }
            if (_mode != PlayerCameraMode.DenCustomize && LevelBase.instance.StandardCameraMeshColliders != null && LevelBase.instance.StandardCameraMeshColliders.Count > 0)
            {
                result = LevelBase.instance.StandardCameraMeshColliders[0].ClosestPointOnSurface(_destinationPos);
            }
        }

        if (result != null)
        {
            if (_mode == PlayerCameraMode.DenCustomize)
            {
                _destinationPos = result.Value;
                _lastGoodCollisionPoint = _destinationPos;
            }
            else
            {
                _destinationPos = new Vector3(result.Value.x, _destinationPos.y, result.Value.z);
                _lastGoodCollisionPoint = _destinationPos;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Computes this frame's goal and moves the destination object to it, either by snapping or
    /// through collision, as chosen below. Den mode takes only tilt from the options, while the
    /// follow modes also use height, distance and the tilt range. rotY stays zero, so yaw comes
    /// only from the accelerometer term.
    /// </summary>
    private void UpdateDestinationTransform()
    {
        var height = 0f;
        var tilt = 0f;
        var minTilt = 0f;
        var maxTilt = 0f;
        var distance = 0f;
        var rotY = 0f;
        var fov = 0f;

        if(LevelBase.instance == null)
        {
            return;
        } 


        switch (_mode)
        {
            case PlayerCameraMode.DenCustomize:
                {
                    height = OptionsCurrent.height;
                    tilt = OptionsCurrent.tilt;
                    break;
                }
            default:
                {
                    // The && chain binds tighter than ||, so keyboardHeight is used when the chat
                    // keyboard is open or when the bubble chat window is open, and height is used
                    // otherwise.
                    height = SingletonManagerBase<KeyboardManager>.instance != null &&
                        SingletonManagerBase<KeyboardManager>.instance.IsOpen &&
                        KeyboardManager.layoutType == KeyboardType.Chat ||
                        UI_Window_BubbleChat.IsBubbleChatWindowOpen ?
                        OptionsCurrent.keyboardHeight : OptionsCurrent.height;

                    tilt = OptionsCurrent.tilt;
                    minTilt = OptionsCurrent.minTilt;
                    maxTilt = OptionsCurrent.maxTilt;
                    distance = OptionsCurrent.distance;
                    break;
                }
        }

        fov = _fov;
        _destinationRot = _destinationTransform.eulerAngles;
        // Outside den mode, the fixed tilt is replaced by a tilt between minTilt and maxTilt that
        // matches where ZoomLevel sits between MinZoomLevel and MaxZoomLevel.
        if (_mode != PlayerCameraMode.DenCustomize)
        {
            float percent = SharedUtils.GetPercentage(ZoomLevel, MinZoomLevel, MaxZoomLevel);
            var curTilt = SharedUtils.GetValueFromPercentage(percent, minTilt, maxTilt);

            tilt = curTilt;
        }

        _destinationRot.x = tilt;
        _destinationRot.y = rotY;

        if (_mode != PlayerCameraMode.DenCustomize)
        {
            // Yaw from device tilt: the goal is acceleration.x times 10 degrees, approached with t
            // = deltaTime * 4; for example, acceleration.x 0.5 settles toward 5 degrees.
            _addedRotY = Mathf.Lerp(_addedRotY, Input.acceleration.x * SMOOTHVALUE, Time.deltaTime * 4f);
            _destinationRot.y += _addedRotY;
        }



        switch (_mode)
        {
            case PlayerCameraMode.TargetLocalPlayer:
            case PlayerCameraMode.TargetTransform:
            case PlayerCameraMode.TargetLocalPlayerNoCollide:
            case PlayerCameraMode.TargetTransformNoCollide:
                {
                    if (target)
                    {
                        if (_mode == PlayerCameraMode.TargetLocalPlayer || _mode == PlayerCameraMode.TargetLocalPlayerNoCollide)
                        {
                            if ( Avatar_Local.instance != null)
                            {
                                 _velocityMagnitude = (_velocityMagnitude + Avatar_Local.instance.Mover.VelocityMaxSpeedPercent) / 2.0f;
                                 // The look-ahead pushes the goal ahead of the avatar along the
                                 // target's forward axis, and reading AimOffsetTarget here
                                 // advances its easing once per update.
                                 _destinationPos = target.position + (target.transform.forward * AimOffsetTarget);
                            }
                            else
                            {
                                _destinationPos = target.position;
                            }
                        }
                        else
                        {
                            _destinationPos = target.position;
                        }
                    }
                    

                    // The pan helper takes the full goal rotation, so height follows its up axis
                    // and distance its back axis. With tilt 0 and yaw 0, height 2 and distance 5
                    // put the goal 2 units above and 5 units behind the target along world -z.
                    _panTransform.eulerAngles = _destinationRot;

                    _destinationPos += _panTransform.up * height;
                    _destinationPos += (-_panTransform.forward) * distance;

                    break;
                }
            case PlayerCameraMode.DenCustomize:
                {
                    _destinationPos = _destinationTransform.position;
                    // Den panning uses a yaw-only frame taken from the camera's current heading,
                    // so panning stays level whatever the tilt.
                    _panTransform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);

                    if (_isTransitioning && target != null)
                    {
                        // While transitioning with a target, the goal sits SMOOTHVALUE (10) units
                        // back from the target along that level forward axis.
                        _destinationPos = target.transform.position - (_panTransform.forward * SMOOTHVALUE);
                    }
                    // Pan velocity moves the goal only while isPanning is set; otherwise it is
                    // cleared here.
                    if (isPanning)
                    {
                        _destinationPos = _destinationTransform.position;
                        Vector3 xOffset = (_panTransform.right * _panVelocity.x);
                        Vector3 yOffset = (_panTransform.forward * _panVelocity.y);

                        _destinationPos += xOffset + yOffset;
                    }
                    else if (!isPanning)
                    {
                        _panVelocity = Vector3.zero;
                    }
                    break;
                }
        }

        cachedCamera.fieldOfView = fov;

        // Normal update. With collider meshes, the controller is switched off and the destination
        // is placed directly on the projected point, and it does not move if projection fails.
        // Without meshes, the controller is switched on and moved by the remaining delta,
        // colliding on its current layer; deltas under 0.01 units are skipped.
        if (!snapNextUpdate)
        {
            if (ShouldUseCameraColliderMesh)
            {
                _cachedCharacterController.enabled = false;

                if (MoveDestinationPosToValidCameraColliderPosition(_destinationPos))
                {
                    _cachedCharacterController.transform.position = _destinationPos;
                }
            }
            else
            {
                _cachedCharacterController.enabled = true;
                if ((_destinationPos - _destinationTransform.position).magnitude >= 0.01f)
                {
                    _cachedCharacterController.Move(_destinationPos - _destinationTransform.position);
                }
            }
        }
        else
        {
            // Snap update: the transition ends, the destination is placed without a collision
            // sweep (projected onto meshes if present), and the parent, rotation and zoom offset
            // jump to the goal at once.
            _isTransitioning = false;

            if ( ShouldUseCameraColliderMesh )
            {
                _cachedCharacterController.enabled = false;

                if (MoveDestinationPosToValidCameraColliderPosition(_destinationPos))
                {
                    _cachedCharacterController.transform.position = _destinationPos;
                }
            }
            else
            {
                _cachedCharacterController.transform.position = _destinationPos;
                _cachedCharacterController.enabled = true;
            }

            // In the mesh case this is the projected goal, since placement rewrote
            // _destinationPos.
            _cachedParentTrans.position = _destinationPos;

            _currentRotation = _destinationRot;
            transform.eulerAngles = _destinationRot;
            Vector3 offsetPos = Vector3.zero;
            offsetPos += transform.forward * ZoomLevel;
            transform.localPosition = new Vector3(offsetPos.x, offsetPos.y, offsetPos.z);
        }
    }

    /// <summary>
    /// Eases the parent toward the destination object, and the camera's rotation and local zoom
    /// offset toward their goals. The smoothing value divides the remaining gap and is rescaled by
    /// frame time: 10 at 60 fps becomes 10 / 1.667 = 6, so each frame covers one sixth of the gap,
    /// and at 30 fps it becomes 3. It is never below 1, so passing 0 jumps the whole way unless a
    /// transition replaces it with 20.
    /// </summary>
    private void UpdateCameraTowardsDestinationTransform(float inSmoothValue)
    {
        if (snapNextUpdate)
        {
            // A pending snap clears the look-ahead and any transition before the jump.
            _aimOffsetTarget = 0f;
            _isTransitioning = false;
            _transitionEaseOutTimer = 0f;
        }

        if (_isTransitioning)
        {
            inSmoothValue = TRANSITIONSMOOTHVALUE;
        }

        inSmoothValue /= Time.deltaTime * 100.0f;

        inSmoothValue = Mathf.Max(1, inSmoothValue);

        if (inSmoothValue == 0 || snapNextUpdate)
        {
            _cachedParentTrans.position = _destinationTransform.position;
            transform.eulerAngles = _destinationRot;
            _destinationRot = transform.eulerAngles;
            Vector3 zoomPos = Vector3.zero;
            zoomPos += transform.forward * ZoomLevel;
            transform.localPosition = zoomPos;
        }
        else
        {
            Vector3 interpPos = CoreSharedUtils.Zero;

            interpPos.x = _cachedParentTrans.position.x + (_destinationTransform.position.x - _cachedParentTrans.position.x) / inSmoothValue;
            interpPos.y = _cachedParentTrans.position.y + (_destinationTransform.position.y - _cachedParentTrans.position.y) / inSmoothValue;
            interpPos.z = _cachedParentTrans.position.z + (_destinationTransform.position.z - _cachedParentTrans.position.z) / inSmoothValue;
            _cachedParentTrans.position = interpPos;

            Vector3 interpRot = CoreSharedUtils.Zero;
            interpRot.x = _currentRotation.x + (_destinationRot.x - _currentRotation.x) / inSmoothValue;
            interpRot.y = _currentRotation.y + (_destinationRot.y - _currentRotation.y) / inSmoothValue;
            interpRot.z = _currentRotation.z + (_destinationRot.z - _currentRotation.z) / inSmoothValue;
            _currentRotation = interpRot;
            transform.eulerAngles = _currentRotation;

            Vector3 offsetPos = Vector3.zero;
            offsetPos += transform.forward * ZoomLevel;

            interpPos = CoreSharedUtils.Zero;
            interpPos.x = transform.localPosition.x + (offsetPos.x - transform.localPosition.x) / inSmoothValue;
            interpPos.y = transform.localPosition.y + (offsetPos.y - transform.localPosition.y) / inSmoothValue;
            interpPos.z = transform.localPosition.z + (offsetPos.z - transform.localPosition.z) / inSmoothValue;
            transform.localPosition = interpPos;
        }

        if (_isTransitioning)
        {
            // The transition ends once the parent is within 0.01 units of the destination.
            if (Vector3.Distance(_cachedParentTrans.position, _destinationTransform.position) <= 0.01f)
            {
                StopTransitioning();
            }

        }
    }
    

    /// <summary>
    /// Zoom input cancels any transition, and the ZoomLevel setter clamps the sum.
    /// </summary>
    public void Zoom(float inAmount)
    {
        StopTransitioning();
        ZoomLevel += inAmount;
    }

    /// <summary>
    /// Zooms so the point under the touch stays under it. With yaw cleared, it casts the previous
    /// touch onto the pan/zoom layer, applies the new zoom offset, casts the current touch, and
    /// restores rotation. The negated XZ difference between the two hits becomes the pan velocity
    /// for one immediate update with no easing. That velocity only moves the goal in DenCustomize
    /// while isPanning is set, as PanStart does, and it is cleared before returning.
    /// </summary>
    public void PanZoomToPosition(Vector2 inPosition, float inAmount)
    {
        StopTransitioning();

        // get our facing angle
        Quaternion rot = transform.rotation;

        // force straighten our rotation.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0f, 0f);

        int mask = GetLayer.TouchCollisionPanZoom(true);
        RaycastHit hit;
        Ray ray;

        // get target position for our position
        ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.PreviousTouchPos);
        Physics.Raycast(ray, out hit, float.PositiveInfinity, mask);
        Vector3 targetPos = hit.point;
        
        // fake zoom to get our target endpoint
        ZoomLevel += inAmount;
        Vector3 zoomPos = Vector3.zero;
        zoomPos += transform.forward * ZoomLevel;
        transform.localPosition = new Vector3(zoomPos.x, zoomPos.y, zoomPos.z);

        // get target position for our position
        ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.CurrentTouchPos);
        Physics.Raycast(ray, out hit, float.PositiveInfinity, mask);
        Vector3 zoomTargetPos = hit.point;

        // clear fake zoom
        transform.rotation = rot;

        // update pan velocity, based off difference between previous position when pressed, and end position.
        _panVelocity = new Vector2(-(zoomTargetPos.x - targetPos.x), -(zoomTargetPos.z - targetPos.z));
        UpdateDestinationTransform();
        UpdateCameraTowardsDestinationTransform(0.0f);

        // this should prevent you from being able to pan, since every touch overrides previous touchs pan
        _panVelocity = Vector3.zero;
    }

    private Vector2 _panVelocity = Vector2.zero;
    private Vector2 _averagedPanVelocity = Vector2.zero;
    /// <summary>
    /// Begins a touch pan: cancels transitions, sets isPanning so den updates apply pan velocity,
    /// and clears both velocities.
    /// </summary>
    public void PanStart()
    {
        StopTransitioning();

        isPanning = true;
        _panVelocity = Vector2.zero;
        _averagedPanVelocity = Vector2.zero;
    }

    /// <summary>
    /// Uses the same two-ray method as PanZoomToPosition without the zoom: the point under the
    /// previous touch is moved under the current touch in one immediate update. The touch positions
    /// come from TouchManager.
    /// </summary>
    public void Pan(Vector2 inDelta)
    {

        // get our facing angle
        Quaternion rot = transform.rotation;

        // force straighten our rotation.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0f, 0f);

        int mask = GetLayer.TouchCollisionPanZoom(true);
        RaycastHit hit;
        Ray ray;

        // get target position for our position
        ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.PreviousTouchPos);
        Physics.Raycast(ray, out hit, float.PositiveInfinity, mask);
        Vector3 targetPos = hit.point;

        // get target position for our position
        ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.CurrentTouchPos);
        Physics.Raycast(ray, out hit, float.PositiveInfinity, mask);
        Vector3 zoomTargetPos = hit.point;

        // clear fake zoom
        transform.rotation = rot;

        // update pan velocity, based off difference between previous position when pressed, and end position.
        _panVelocity = new Vector2(-(zoomTargetPos.x - targetPos.x), -(zoomTargetPos.z - targetPos.z));
        UpdateDestinationTransform();
        UpdateCameraTowardsDestinationTransform(0.0f);

        // this should prevent you from being able to pan, since every touch overrides previous touchs pan
        _panVelocity = Vector3.zero;
    }

    public void PanRelease()
    {
        isPanning = false;
    }

    /// <summary>
    /// Pans while a touch rests near a screen edge. A viewport x or y within DRAGBORDERSIZE of an
    /// edge adds 4 * deltaTime toward that side, capped at 0.15. The velocity is zeroed at the end
    /// of each call, so each call starts from zero and the step is about 0.067 at 60 fps; the cap
    /// only applies when deltaTime exceeds 0.0375, below about 27 fps. isPanning is set only around
    /// the single immediate update, and PanRelease at the start ends any touch pan.
    /// </summary>
    public void ProcessBorderDrag(Vector2 inPos)
    {
        PanRelease();
        Vector2 screenPos = cachedCamera.ScreenToViewportPoint(new Vector3(inPos.x, inPos.y, 0.0f));

        if (screenPos.x >= (1.0f - DRAGBORDERSIZE))
        {
            _panVelocity.x = Mathf.Min((_panVelocity.x + (4f * Time.deltaTime)), 0.15f);
        }
        else if (screenPos.x <= DRAGBORDERSIZE)
        {
            _panVelocity.x = Mathf.Max((_panVelocity.x + (-4f * Time.deltaTime)), -0.15f);
        }

        if (screenPos.y >= (1.0f - DRAGBORDERSIZE))
        {
            _panVelocity.y = Mathf.Min((_panVelocity.y + (4f * Time.deltaTime)), 0.15f);
        }
        else if (screenPos.y <= DRAGBORDERSIZE)
        {
            _panVelocity.y = Mathf.Max((_panVelocity.y + (-4f * Time.deltaTime)), -0.15f);
        }


        isPanning = true;
        UpdateDestinationTransform();
        UpdateCameraTowardsDestinationTransform(0.0f);
        _panVelocity = Vector3.zero;
        isPanning = false;
    }


    /// <summary>
    /// Runtime state of one queued shake; ShakeCamera fills every field from its CameraShake, so
    /// the 0.25 default is replaced.
    /// </summary>
    [System.Serializable]
    public class Shake
    {
        public float shakeIntensity = 0.25f;

        public Quaternion shakeRotation;

        public float shakeTimer;

        public float shakeDelay;

        public CameraShake cameraShake;
    }

    /// <summary>
    /// Shake queue; ShakeUpdate advances only index 0 each frame.
    /// </summary>
    private List<Shake> _shakes = new List<Shake>();

    /// <summary>
    /// Per-frame driver that skips when there is no level, no parent, or the mode is Off. The goal
    /// is computed before easing, so easing reads this frame's destination. snapNextUpdate is
    /// cleared only after both steps have used it, and shakes run last so they sit on top of the
    /// eased rotation.
    /// </summary>
    public override void MUpdate()
    {
        if (LevelBase.instance == null || _cachedParentTrans == null || _mode == PlayerCameraMode.Off) { return; }
        UpdateDestinationTransform();
        UpdateCameraTowardsDestinationTransform(SMOOTHVALUE);
        snapNextUpdate = false;
        ShakeUpdate();
    }
}
