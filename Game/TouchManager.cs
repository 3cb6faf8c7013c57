using DeInspektor.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class TouchManager : SingletonManagerBase<TouchManager>
{
    static int _touchCount = 0;
    static bool _isTouching = false;
    static bool _blockingIgnoredTouchRegions = false;

    public Action OnAnyTouch;
    public Action OnTapNothing;
    public Action<bool> OnTouchHold;

    public bool useUnityRemote = false;

    Dictionary<string, RuntimeTouchableLayer> _runtimeTouchableLayers;
    string _currentTouchableModeID = "34322";
    public TouchableModeDef CurrentTouchableMode
    {
        get { return TouchableModeChartData.GetDefWithDefID( _currentTouchableModeID, true ); }
        set
        {
            if( value == null ) return;
            _currentTouchableModeID = value.defID;
        }
    }

    public Dictionary<string, RuntimeTouchableLayer> RuntimeTouchableLayers
    {
        get
        {
            if( _runtimeTouchableLayers == null )
            {
                _runtimeTouchableLayers = new Dictionary<string, RuntimeTouchableLayer>();

                foreach( TouchableLayerDef tlDef in TouchableLayerChartData.instance.defList )
                {
                    _runtimeTouchableLayers.Add( tlDef.defID, new RuntimeTouchableLayer() { defID = tlDef.defID, name = tlDef.defName } );
                }
            }

            return _runtimeTouchableLayers;
        }
    }

    public RuntimeTouchableLayer GetTouchableLayerWithDefID( string inLayerDefID )
    {
        RuntimeTouchableLayer runtimeLayer = RuntimeTouchableLayers.GetExistingEntryOrNull( inLayerDefID );
        if( runtimeLayer == null ) return null;
        return runtimeLayer;
    }

    [NonSerialized]
    public bool blockAllTouches = false;

    TouchPhaseEnum _currentTouchPhase = TouchPhaseEnum.CANCELED;
    TouchPhaseEnum _currentTouchPhase2 = TouchPhaseEnum.CANCELED;
    Vector2 _startTouchPos;
    Vector2 _currentTouchPos;
    Vector2 _currentTouchPos2;
    Vector2 _previousTouchPos;
    float _currentTouchTotalTravelDistance = 0f;
    float _currentTouchDownTime = 0f;
    bool _currentStartTouch = false;
    bool _currentHoldOrDragTouch = false;
    bool _currentTap = false;
    bool _currentMultiTouch = false;
    Vector2 _currentMultiTouchCenter;
    Touchable _activeTouchable;
    Touchable _touchingTouchable;

    public static int TouchCount { get { return _touchCount; } }
    public TouchPhaseEnum CurrentTouchPhase { get { return _currentTouchPhase; } }
    public TouchPhaseEnum CurrentTouchPhase2 { get { return _currentTouchPhase2; } }
    public Vector2 StartTouchPos { get { return _startTouchPos; } }
    public Vector2 CurrentTouchPos { get { return _currentTouchPos; } }
    public Vector2 CurrentTouchPos2 { get { return _currentTouchPos2; } }
    public Vector2 PreviousTouchPos { get { return _previousTouchPos; } }
    public float CurrentTouchTotalTravelDistance { get { return _currentTouchTotalTravelDistance; } }
    public float CurrentTouchDownTime { get { return _currentTouchDownTime; } }
    public bool CurrentStartTouch { get { return _currentStartTouch; } }
    public bool CurrentHoldOrDragTouch { get { return _currentHoldOrDragTouch; } }
    public bool CurrentTap { get { return _currentTap; } }
    public bool CurrentMultiTouch { get { return _currentMultiTouch; } }
    public Vector2 CurrentMultiTouchCenter { get { return _currentMultiTouchCenter; } }
    public Touchable ActiveTouchable { get { return _activeTouchable; } }
    public Touchable TouchingTouchable { get { return _touchingTouchable; } }

    TouchSelectionState _currentSelectionState = TouchSelectionState.None;
    public TouchSelectionState CurrentSelectionState
    {
        get { return _currentSelectionState; }
        set { _currentSelectionState = value; }
    }

    const int MAX_TOUCHES = 2;
    static TouchItem[] touchCache = new TouchItem[MAX_TOUCHES];

    private static bool mouseLeftButtonDown = false;

    private static bool IsPointerOverUIObject()
    {
        // Check mouse
        if( EventSystem.current == null) return false;

        var eventDataCurrentPosition = new PointerEventData( EventSystem.current );
        eventDataCurrentPosition.position = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll( eventDataCurrentPosition, results );
        return results.Count > 0;
    }

    private static bool IsTouching
    {
        get { return _isTouching; }
        set { _isTouching = value; }
    }

    float? _dragDist = null;
    float DragDist
    {
        get
        {
            if( _dragDist == null ) _dragDist = 50f;
            return _dragDist.Value;
        }
    }

    public void ExternalOnPress( GameObject sender, bool inPress )
    {
        OnPress( sender, inPress );
    }

    void OnPress( GameObject sender, bool inPress )
    {
        IsTouching = inPress;
    }

    float _multiTouchDetectTimer = 0f;
    float currentMultiTouchDist = 0f;
    float? previousMultiTouchDist = null;
    float currentMultiTouchRotation = 0f;
    float? previousMultiTouchRotation = null;
    float? zoomDelta = null;
    float? rotateDelta = null;

    public bool TouchHold
    {
        get { return _touchHold; }
    }

    public override void Init()
    {
        CoreMessageManager.AddListener( "LevelLoaded", EventLevelLoaded, String.Empty );
        CoreMessageManager.AddListener( "OnAndroidQuit", SharedUtils.OnAndroidQuit, String.Empty );
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        CoreMessageManager.RemoveListener( "OnAndroidQuit", SharedUtils.OnAndroidQuit, String.Empty );
    }

    public void EventLevelLoaded( Message inMessage )
    {
        _touchingTouchable = null;
        _activeTouchable = null;
        CurrentSelectionState = TouchSelectionState.None;
        ResetRealTouches();
        IsTouching = false;
    }

    #region input handling

    static bool IsTouchValid( int id )
    {
        bool ret = false;

        if( id < _touchCount ) ret = true;

        return ret;
    }

    static bool GetTouchPos( int id, out Vector2 pos )
    {
        bool ret = IsTouchValid( id );

        if( ret == true )
        {
            pos = touchCache[id].position;
        }
        else
        {
            pos = Vector2.zero;
        }
        return ret;
    }

    static bool GetTouchDeltaPos( int id, out Vector2 deltaPos )
    {
        bool ret = IsTouchValid( id );

        if( ret == true )
        {
            deltaPos = touchCache[id].deltaPosition;
        }
        else
        {
            deltaPos = Vector2.zero;
        }
        return ret;
    }

    static bool GetTouchPhase( int id, out TouchPhaseEnum phase )
    {
        phase = TouchPhaseEnum.CANCELED;
        bool ret = IsTouchValid( id );

        if( ret == true )
        {
            phase = touchCache[id].phase;
        }
        return ret;
    }

    static int ProcessTouches()
    {
        return ProcessRealTouches();
    }

    static int ProcessMouseEvents()
    {
        _touchCount = 0;

        bool mouseDown = Input.GetMouseButtonDown( 0 );
        if( IsTouching == false ) mouseDown = false;

        if( mouseDown && mouseLeftButtonDown == false )
        {
            if( IsPointerOverUIObject() ) return 0;

            mouseLeftButtonDown = true;

            touchItem.phase = TouchPhaseEnum.BEGAN;
            touchItem.position = Input.mousePosition;
            touchItem.deltaPosition = Vector2.zero;
            _touchCount++;

            touchCache[0] = touchItem;
        }
        else if( Input.GetMouseButtonUp( 0 ) || CoreLoadingManager.IsFading || CoreLoadingManager.IsLoading )
        {
            if( mouseLeftButtonDown )
            {
                mouseLeftButtonDown = false;

                touchItem.phase = TouchPhaseEnum.ENDED;

                UpdateMousePosition();
                touchCache[0] = touchItem;
                _touchCount++;
            }
        }
        else if( mouseLeftButtonDown )
        {
            touchItem.phase = TouchPhaseEnum.MOVED;

            UpdateMousePosition();
            touchCache[0] = touchItem;
            _touchCount++;
        }

        return _touchCount;
    }

    static void UpdateMousePosition()
    {
        Vector2 newMousePos = Input.mousePosition;

        touchItem.deltaPosition = newMousePos - touchItem.position;
        touchItem.position = newMousePos;
    }

    static void ResetRealTouches()
    {
        for( int i = 0; i < MAX_TOUCHES; i++ )
        {
            touchCache[i].phase = TouchPhaseEnum.CANCELED;
        }
    }

    static int ProcessRealTouches()
    {
        if( IsTouching == false )
        {
            _touchCount = 0;

            for( int i = 0; i < MAX_TOUCHES; i++ )
            {
                switch( touchCache[i].phase )
                {
                    case TouchPhaseEnum.BEGAN:
                    case TouchPhaseEnum.MOVED:
                    case TouchPhaseEnum.STATIONARY:

                        touchCache[i].phase = TouchPhaseEnum.ENDED;
                        _touchCount++;
                        break;

                    default:

                        touchCache[i].phase = TouchPhaseEnum.CANCELED;
                        break;
                }
            }

            return 0;
        }

        _touchCount = Input.touchCount;
        for( int i = 0; i < _touchCount; i++ )
        {
            Touch touch = Input.GetTouch( i );

            int touchID = i;

            if( touchID >= MAX_TOUCHES )
            {
                touchID = touchID % MAX_TOUCHES;
            }

            touchItem.deltaPosition = touch.deltaPosition;
            touchItem.position = touch.position;

            switch( touch.phase )
            {
                case UnityEngine.TouchPhase.Ended:
                    touchItem.phase = TouchPhaseEnum.ENDED;
                    break;

                case UnityEngine.TouchPhase.Canceled:
                    touchItem.phase = TouchPhaseEnum.CANCELED;
                    break;

                case UnityEngine.TouchPhase.Began:
                    {
                        if( IsPointerOverUIObject() )
                        {
                            touchItem.phase = TouchPhaseEnum.IGNORE;
                        }
                        else
                        {
                            touchItem.phase = TouchPhaseEnum.BEGAN;
                        }
                    }
                    break;

                case UnityEngine.TouchPhase.Moved:
                    {
                        if( IsPointerOverUIObject() )
                        {
                            touchItem.phase = TouchPhaseEnum.IGNORE;
                        }
                        else
                        {
                            touchItem.phase = TouchPhaseEnum.MOVED;
                        }
                    }
                    break;

                case UnityEngine.TouchPhase.Stationary:
                    touchItem.phase = TouchPhaseEnum.STATIONARY;
                    break;
            }

            touchCache[touchID] = touchItem;
        }
        return _touchCount;
    }
    #endregion

    public void RegisterTouchable( string inLayerDefID, Touchable inTouchable )
    {
        RuntimeTouchableLayer runtimeLayer = GetTouchableLayerWithDefID( inLayerDefID );

        if( runtimeLayer != null )
        {
            runtimeLayer.registeredTouchables.Add( inTouchable );
        }
    }

    public void UnregisterTouchable( string inLayerDefID, Touchable inTouchable )
    {
        RuntimeTouchableLayer runtimeLayer = GetTouchableLayerWithDefID( inLayerDefID );

        if( runtimeLayer != null )
        {
            runtimeLayer.registeredTouchables.Remove( inTouchable );
        }
    }

    static TouchItem touchItem;

    public void SetupDenItemDragOut( Touchable inDraggingTouchable )
    {
        OnPress( null, true );
        _activeTouchable = inDraggingTouchable;
        _currentSelectionState = TouchSelectionState.Dragging;
        mouseLeftButtonDown = true;
        _currentTouchPhase = TouchPhaseEnum.BEGAN;
    }

    public static bool TouchedCollider( int inID, Collider inCollider, Camera inCam, out RaycastHit outRaycastHit, int? inLayerMask = null )
    {
        outRaycastHit = new RaycastHit();
        if( _touchCount == 0 || inCam == null ) return false;

        bool ret = false;
        Vector2 pos;
        GetTouchPos( 0, out pos );

        Ray ray = inCam.ScreenPointToRay( pos );
        if( inLayerMask == null ) { inLayerMask = inCollider.gameObject.layer; }
        int layerMask = 1 << inLayerMask.Value;
        RaycastHit[] cdHits = Physics.RaycastAll( ray, Mathf.Infinity, layerMask );

        if( cdHits.Length > 0 )
        {
            for( int i = 0; i < cdHits.Length; i++ )
            {
                if( cdHits[i].collider == inCollider )
                {
                    ret = true;
                    outRaycastHit = cdHits[i];
                }
            }
        }

        return ret;
    }

    private void ResetMultitouchTimer()
    {
        _multiTouchDetectTimer = 0.15f;
    }

    private float GetTouchRotation( float inPreviousRotation )
    {
        float newRotation = 0f;
        float angleFromPreviousRotation = 0f;

        newRotation = GetAngle( _currentTouchPos, _currentTouchPos2 );
        angleFromPreviousRotation = Mathf.DeltaAngle( inPreviousRotation, newRotation );

        if( Mathf.Abs( angleFromPreviousRotation ) > 15f )
        {
            angleFromPreviousRotation *= Mathf.PI / 2f;
        }
        else
        {
            newRotation = 0f;
            angleFromPreviousRotation = 0f;
        }

        return newRotation;
    }

    private float GetAngle( Vector2 inPos1, Vector2 inPos2 )
    {
        Vector2 dir = inPos2 - inPos1;
        Vector2 comp = new Vector2( 1f, 0f );
        float deltaAngle = Vector2.Angle( dir, comp );

        if( Vector3.Cross( dir, comp ).z > 0f )
        {
            deltaAngle = 360f - deltaAngle;
        }

        return deltaAngle;
    }

    bool IgnoreIgnoredTouchRegions()
    {
        return _blockingIgnoredTouchRegions;
    }
    private void UpdateTouchPhasesAndPositions()
    {
        _currentMultiTouch = false;

        GetTouchPhase( 0, out _currentTouchPhase );

        _currentStartTouch = false;
        if( _currentTouchPhase == TouchPhaseEnum.BEGAN )
        {
            GetTouchPos( 0, out _startTouchPos );
            _previousTouchPos = _startTouchPos;
            _currentTouchDownTime = 0f;
            _currentTouchTotalTravelDistance = 0f;
            ResetMultitouchTimer();

            if( OnAnyTouch != null ) OnAnyTouch();

            _currentStartTouch = true;
        }

        GetTouchPos( 0, out _currentTouchPos );

        if( _touchCount == 2 )
        {
            _currentMultiTouch = true;
            GetTouchPhase( 1, out _currentTouchPhase2 );
            GetTouchPos( 1, out _currentTouchPos2 );
        }

        if( _multiTouchDetectTimer > 0f ) _multiTouchDetectTimer = Mathf.Clamp01( _multiTouchDetectTimer - Time.deltaTime );

        _currentTouchDownTime += Time.deltaTime;
        _currentTouchTotalTravelDistance += Vector2.Distance( _currentTouchPos, _previousTouchPos );

        _currentTap = false;
        if( _currentTouchPhase == TouchPhaseEnum.ENDED && _currentTouchTotalTravelDistance <= DragDist && _currentTouchDownTime <= 0.25f ) _currentTap = true;

        _currentHoldOrDragTouch = false;
        if( _currentTouchPhase == TouchPhaseEnum.MOVED || _currentTouchPhase == TouchPhaseEnum.STATIONARY ) _currentHoldOrDragTouch = true;
    }

    // Update zoom and rotation delta values for multi touch
    private void UpdateMultiTouchZoomAndRotation()
    {
        if( _currentMultiTouch )
        {
            bool debugWeirdUnity = false;

            if( debugWeirdUnity && ( useUnityRemote == false ) )
            {
                zoomDelta = ( _currentTouchPos.y - _previousTouchPos.y ) / 5f;
                _currentMultiTouchCenter = Input.mousePosition;
            }
            else
            {
                currentMultiTouchDist = Vector3.Distance( _currentTouchPos, _currentTouchPos2 );
                _currentMultiTouchCenter = ( _currentTouchPos + _currentTouchPos2 ) / 2f;

                currentMultiTouchRotation = GetAngle( _currentTouchPos, _currentTouchPos2 );

                float zoomChange = 0f;
                float rotationChange = 0f;

                if( previousMultiTouchDist == null )
                {
                    previousMultiTouchDist = currentMultiTouchDist;
                }
                else
                {
                    zoomChange = currentMultiTouchDist - previousMultiTouchDist.Value;
                    previousMultiTouchDist = currentMultiTouchDist;
                }

                if( previousMultiTouchRotation == null )
                {
                    previousMultiTouchRotation = currentMultiTouchRotation;
                }
                else
                {
                    rotationChange = Mathf.DeltaAngle( previousMultiTouchRotation.Value, currentMultiTouchRotation );
                    previousMultiTouchRotation = currentMultiTouchRotation;
                }

                if( Mathf.Abs( zoomChange ) > 1f )
                {
                    zoomDelta = ( zoomChange * 0.02f );
                }
                else if( zoomDelta != null )
                {
                    zoomDelta = 0f;
                }

                if( rotateDelta == null )
                {
                    if( Mathf.Abs( rotationChange ) >= 5f )
                    {
                        rotateDelta = ( rotationChange * Mathf.PI / 2f );
                    }
                }
                else
                {
                    rotateDelta = ( rotationChange * Mathf.PI / 2f );
                }
            }
        }
        else
        {
            previousMultiTouchDist = null;
            currentMultiTouchDist = 0f;
            previousMultiTouchRotation = null;
            currentMultiTouchRotation = 0f;
            zoomDelta = null;
            rotateDelta = null;
        }
    }

    bool HasWorldLayer()
    {
        return CurrentTouchableMode.layerDefIDs.Contains( "34330" );
    }

    Touchable GetTouchableAtPos( Vector2 inTouchPos )
    {
        for( int i = 0; i < CurrentTouchableMode.layerDefIDs.Count; i++ )
        {
            RuntimeTouchableLayer touchLayer = GetTouchableLayerWithDefID( CurrentTouchableMode.layerDefIDs[i] );

            for( int j = touchLayer.registeredTouchables.Count - 1; j >= 0; j-- )
            {
                if( touchLayer.registeredTouchables[j] == null || touchLayer.registeredTouchables[j].gameObject == null )
                {
                    touchLayer.registeredTouchables.RemoveAt( j );
                }
            }

            touchLayer.registeredTouchables.Sort( delegate ( Touchable a, Touchable b )
            {
                if( a.transform.position.z == b.transform.position.z ) return 0;
                return a.transform.position.z < b.transform.position.z ? -1 : 1;
            } );

            List<Touchable> registeredTouchablesCopy = new List<Touchable>( touchLayer.registeredTouchables );

            for( int j = 0; j < registeredTouchablesCopy.Count; j++ )
            {
                Touchable touchable = registeredTouchablesCopy[j];
                if( touchable == null ) continue;

                Collider touchableCollider = touchable.ColliderRef;
                if( touchableCollider == null ) continue;

                Camera touchableCamera = touchable.customCamera;
                if( touchableCamera == null )
                {
                    touchableCamera = PlayerCamera.instance.CachedCamera;
                    if( touchableCamera != null && touchableCamera.gameObject.activeInHierarchy == false ) touchableCamera = null;
                }
                if( touchableCamera == null )
                {
                    touchableCamera = Camera.main;
                }

                RaycastHit cdHit = new RaycastHit();

                if( _touchCount == 0 || touchableCamera == null ) continue;

                Vector2 pos;
                GetTouchPos( 0, out pos );

                Ray ray = touchableCamera.ScreenPointToRay( pos );
                RaycastHit[] cdHits = Physics.RaycastAll( ray, Mathf.Infinity );

                bool colliderHitFound = false;
                for( int k = 0; k < cdHits.Length; k++ )
                {
                    if( cdHits[k].collider == touchableCollider )
                    {
                        colliderHitFound = true;
                        break;
                    }
                }
                if( colliderHitFound == false ) continue;
                if( TouchedCollider( 0, touchableCollider, touchableCamera, out cdHit ) )
                {
                    return touchable;
                }
            }
        }

        return null;
    }

    private void UpdateSelectionStateRotating()
    {
        if( _touchCount != 0 )
        {
            if( _activeTouchable != null )
            {
                _activeTouchable.previousRotation = _activeTouchable.currentRotation;
                _activeTouchable.currentRotation = rotateDelta ?? 0f;

                _activeTouchable.TouchRotate();
            }
        }
        else
        {
            if( _activeTouchable != null )
            {
                _activeTouchable.TouchRotateRelease();
                _activeTouchable.holdStartTimer = _activeTouchable.timeBeforeDrag;
            }

            CurrentSelectionState = TouchSelectionState.Selected;
        }
    }

    private void UpdateSelectionStateDragging()
    {
        if( _activeTouchable.isRotatable && _currentMultiTouch )
        {
            if( rotateDelta != null )
            {
                _activeTouchable.currentRotation = rotateDelta.Value;
                _activeTouchable.previousRotation = rotateDelta.Value;
                CurrentSelectionState = TouchSelectionState.Rotating;
                _activeTouchable.TouchRotateStart();
                return;
            }
        }

        if( _touchCount == 1 )
        {
            if( _currentHoldOrDragTouch )
            {
                _activeTouchable.previousTouchPos = _activeTouchable.currentTouchPos;
                _activeTouchable.currentTouchPos = _currentTouchPos;
                _activeTouchable.deltaFromTouchStart = _currentTouchPos - _activeTouchable.startTouchPos;
                _activeTouchable.deltaFromPreviousTouch = _currentTouchPos - _activeTouchable.previousTouchPos;
                _activeTouchable.TouchDrag();

                if( PlayerCamera.instance != null && PlayerCamera.instance.Mode == PlayerCameraMode.DenCustomize )
                {
                    PlayerCamera.instance.ProcessBorderDrag( _currentTouchPos );
                }
            }
        }
        else if( _touchCount == 0 )
        {
            _activeTouchable.TouchDragRelease();
            _activeTouchable.holdStartTimer = _activeTouchable.timeBeforeDrag;
            CurrentSelectionState = TouchSelectionState.Selected;
        }
    }

    private void UpdateSelectionStateHolding()
    {
        if( _activeTouchable.isRotatable && _currentMultiTouch )
        {
            if( rotateDelta != null )
            {
                CurrentSelectionState = TouchSelectionState.Rotating;
                _activeTouchable.TouchRotateStart();
                return;
            }

        }

        if( _currentMultiTouch )
        {
            if( zoomDelta != null )
            {
                UpdateCamera();
                return;
            }
        }

        if( _touchCount == 1 )
        {
            _activeTouchable.TouchHold();

            if( _activeTouchable.isDraggable )
            {
                if( Vector2.Distance( _activeTouchable.startTouchPos, _currentTouchPos ) >= DragDist )
                {
                    _activeTouchable.currentTouchPos = _currentTouchPos;
                    _activeTouchable.previousTouchPos = _currentTouchPos;
                    _activeTouchable.TouchDragStart();
                    CurrentSelectionState = TouchSelectionState.Dragging;
                }
            }
        }
        else if( _touchCount == 0 )
        {
            TouchReleaseTouchable( _activeTouchable );
            _activeTouchable.holdStartTimer = _activeTouchable.timeBeforeDrag;
            CurrentSelectionState = TouchSelectionState.Selected;
        }
    }

    private void UpdateSelectionStateHovering()
    {
        if( _touchCount == 1 )
        {
            if( _currentHoldOrDragTouch )
            {
                Touchable newHoveredTouchable = GetTouchableAtPos( _currentTouchPos );

                if( newHoveredTouchable != _activeTouchable )
                {
                    _activeTouchable.TouchHoverRelease();

                    if( newHoveredTouchable != null && newHoveredTouchable.isHoverable )
                    {
                        _activeTouchable = newHoveredTouchable;
                        _activeTouchable.currentTouchPos = _currentTouchPos;
                        _activeTouchable.previousTouchPos = _currentTouchPos;
                        _activeTouchable.TouchHoverStart();
                    }
                    else
                    {
                        CurrentSelectionState = TouchSelectionState.None;
                    }
                }
            }
        }
        else if( _touchCount == 0 )
        {
            _activeTouchable.TouchHoverRelease();
            _activeTouchable = null;
            CurrentSelectionState = TouchSelectionState.None;
        }
    }

    private void UpdateSelectionStateSelected()
    {
        if( _activeTouchable.isRotatable && _currentMultiTouch )
        {
            if( rotateDelta != null )
            {
                CurrentSelectionState = TouchSelectionState.Rotating;
                _activeTouchable.TouchRotateStart();
                return;
            }
        }

        if( _currentMultiTouch )
        {
            if( zoomDelta != null )
            {
                UpdateCamera();
                return;
            }
        }

        if( _touchCount == 0 )
        {
            UpdateCamera();
        }
        else if( _touchCount == 1 )
        {
            if( _currentStartTouch )
            {
                if( _touchingTouchable != null )
                {
                    if( _touchingTouchable.requiresTapToSelect == false && _touchingTouchable.isSelectable ) SelectTouchable( _touchingTouchable );
                    else if( _touchingTouchable.isSelectable == false ) SelectTouchable( null );
                }
            }
            else if( _currentTap )
            {
                if( _touchingTouchable == null )
                {
                    SelectTouchable( null );
                }
                else
                {
                    if( _touchingTouchable.isTappable ) _touchingTouchable.TouchTap();
                    if( _touchingTouchable.requiresTapToSelect && _touchingTouchable.isSelectable ) SelectTouchable( _touchingTouchable );
                    else SelectTouchable( null );
                }
            }
            else if( _currentHoldOrDragTouch )
            {
                Touchable newTouchable = GetTouchableAtPos( _currentTouchPos );

                if( newTouchable == _activeTouchable )
                {
                    if( _activeTouchable.holdStartTimer > 0f )
                    {
                        _activeTouchable.holdStartTimer -= Time.deltaTime;
                    }
                    else
                    {
                        CurrentSelectionState = TouchSelectionState.Holding;
                    }
                }
                else
                {
                    UpdateCamera();
                }
            }
        }
    }

    private void UpdateSelectionStateNone()
    {
        _activeTouchable = null;

        if( _touchCount == 1 )
        {
            if( _currentStartTouch )
            {
                if( _touchingTouchable != null && _touchingTouchable.requiresTapToSelect == false && _touchingTouchable.isSelectable ) SelectTouchable( _touchingTouchable );
            }
            else if( _currentTap )
            {
                if( _touchingTouchable != null && _touchingTouchable.isTappable ) _touchingTouchable.TouchTap();
                if( _touchingTouchable != null && _touchingTouchable.isSelectable && _touchingTouchable.requiresTapToSelect ) SelectTouchable( _touchingTouchable );
            }
            else if( _currentHoldOrDragTouch )
            {
                Touchable newTouchable = GetTouchableAtPos( _currentTouchPos );

                if( newTouchable != null )
                {
                    if( newTouchable.isHoverable )
                    {
                        _activeTouchable = newTouchable;
                        CurrentSelectionState = TouchSelectionState.Hovering;
                        _activeTouchable.TouchHoverStart();
                    }
                }
            }
        }
    }

    Dictionary<TouchSelectionState, Action> _selectionStates;
    Dictionary<TouchSelectionState, Action> SelectionStates
    {
        get
        {
            if( _selectionStates == null )
            {
                _selectionStates = new Dictionary<TouchSelectionState, Action>();
                _selectionStates.Add( TouchSelectionState.Rotating, UpdateSelectionStateRotating );
                _selectionStates.Add( TouchSelectionState.Dragging, UpdateSelectionStateDragging );
                _selectionStates.Add( TouchSelectionState.Holding, UpdateSelectionStateHolding );
                _selectionStates.Add( TouchSelectionState.Hovering, UpdateSelectionStateHovering );
                _selectionStates.Add( TouchSelectionState.Selected, UpdateSelectionStateSelected );
                _selectionStates.Add( TouchSelectionState.None, UpdateSelectionStateNone );
            }

            return _selectionStates;
        }
    }

    // Update touchable selection state machine
    private void UpdateSelectionStates()
    {
        SelectionStates[_currentSelectionState]();
    }


    public void SelectTouchable( Touchable inTouchable )
    {
        if( inTouchable == _activeTouchable && inTouchable != null ) return;

        // Deselect currently active touchable
        if( ( _activeTouchable != null ) && CurrentSelectionState == TouchSelectionState.Selected )
        {
            _activeTouchable.TouchDeselect();
        }

        // Setup new active touchable
        if( inTouchable == null )
        {
            _activeTouchable = null;
            CurrentSelectionState = TouchSelectionState.None;
        }

        if( inTouchable != null && inTouchable.isSelectable )
        {
            _activeTouchable = inTouchable;
            CurrentSelectionState = TouchSelectionState.Selected;

            _activeTouchable.downTime = 0f;
            _activeTouchable.dragTimer = _activeTouchable.timeBeforeDrag;
            _activeTouchable.holdStartTimer = _activeTouchable.timeBeforeDrag;
            _activeTouchable.startTouchPos = _currentTouchPos;
            _activeTouchable.previousTouchPos = _currentTouchPos;
            _activeTouchable.currentTouchPos = _currentTouchPos;
            _activeTouchable.deltaFromTouchStart = Vector2.zero;
            _activeTouchable.deltaFromPreviousTouch = Vector2.zero;

            _activeTouchable.TouchSelect();
        }
    }

    private void TouchStartTouchable( Touchable inTouchable )
    {
        if( inTouchable == null || _touchingTouchable == inTouchable )
        {
            return;
        }

        _touchingTouchable = inTouchable;
        _touchingTouchable.isDown = true;
        _touchingTouchable.downTime = 0f;
        _touchingTouchable.dragTimer = _touchingTouchable.timeBeforeDrag;
        _touchingTouchable.holdStartTimer = _touchingTouchable.timeBeforeDrag;
        _touchingTouchable.startTouchPos = _currentTouchPos;
        _touchingTouchable.previousTouchPos = _currentTouchPos;
        _touchingTouchable.currentTouchPos = _currentTouchPos;
        _touchingTouchable.deltaFromTouchStart = Vector2.zero;
        _touchingTouchable.deltaFromPreviousTouch = Vector2.zero;
        _touchingTouchable.TouchStart();
    }

    private void TouchReleaseTouchable( Touchable inTouchable )
    {
        if( inTouchable == null ) return;

        _touchingTouchable = inTouchable;
        _touchingTouchable.isDown = false;
        _touchingTouchable.currentTouchPos = _currentTouchPos;
        _touchingTouchable.TouchRelease();
        _touchingTouchable = null;
    }

    private void UpdateStartTouchingTouchable()
    {
        if( _touchCount == 1 )
        {
            if( _touchingTouchable == null )
            {
                if( _currentStartTouch )
                {
                    Touchable newTouchable = GetTouchableAtPos( _currentTouchPos );

                    if( newTouchable != null )
                    {
                        TouchStartTouchable( newTouchable );
                    }
                }
            }
            else if( _touchingTouchable != null )
            {
                _touchingTouchable.downTime += Time.deltaTime;
                _touchingTouchable.TouchHold();
            }
        }
    }
    private void UpdateReleaseTouchingTouchable()
    {
        if( _touchCount == 0 && _touchingTouchable != null )
        {
            TouchReleaseTouchable( _touchingTouchable );
        }
    }

    bool _touchHold = false;
    public override void MUpdate()
    {
        if( blockAllTouches ) return;

        ProcessTouches();

        if( EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null ) return;
        if( IgnoreIgnoredTouchRegions() ) return;

        UpdateTouchPhasesAndPositions();

        UpdateMultiTouchZoomAndRotation();

        // -------------------------------------------------------------------------
        // Touch up and down handling
        UpdateStartTouchingTouchable();

        // --------------------------------------------------------------
        // Update touchable selection state machine (main logic loop)
        UpdateSelectionStates();

        // -------------------------------------------------------------------------
        // Touch up and down handling
        UpdateReleaseTouchingTouchable();

        // ------------------------------------------------
        // Update camera controls relevant to PlayerCamera inspect mode if nothing else has handled a zoom
        if( ( _currentSelectionState == TouchSelectionState.None && _touchingTouchable == null ) ||
            ( _currentSelectionState == TouchSelectionState.None && _touchingTouchable != null && _touchingTouchable.passThroughToWorldOnDrag && _currentHoldOrDragTouch ) )
        {
            bool cameraHandledInput = UpdateCamera();

            if( cameraHandledInput == false )
            {
                if( _currentTap && OnTapNothing != null )
                {
                    OnTapNothing();
                }

                if( OnTouchHold != null )
                {
                    if( _touchHold == false )
                    {
                        if( _currentStartTouch || _currentHoldOrDragTouch )
                        {
                            if( _currentTouchDownTime >= 0.15f )
                            {
                                _touchHold = true;
                                OnTouchHold( true );
                            }
                        }
                    }
                    else
                    {
                        if( _currentTouchPhase == TouchPhaseEnum.CANCELED || _currentTouchPhase == TouchPhaseEnum.ENDED )
                        {
                            _touchHold = false;
                            OnTouchHold( false );
                        }
                    }
                }

                // Navigation
                if( CoreLoadingManager.IsLoading == false )
                {
                    if( Avatar_Local.instance != null && Avatar_Local.instance.Mover != null && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld )
                    {
                        bool hasWorldLayer = HasWorldLayer();

                        Vector2 keyboardMove = CoreSharedUtils.Zero;

                        if( SingletonManagerBase<KeyboardManager>.instance.IsOpen == false )
                        {
                            keyboardMove = new Vector2( Input.GetAxis( "Horizontal" ) / 2f, Input.GetAxis( "Vertical" ) / 2f );
                        }

                        if( hasWorldLayer && _currentTap )
                        {
                            Avatar_Local.instance.NavigatePlayerOnWorldTap( _currentTouchPos );
                        }
                        else if( hasWorldLayer && ( ( _touchCount >= 1 && _multiTouchDetectTimer <= 0f ) || keyboardMove.magnitude >= 0.1f ) )
                        {
                            Avatar_Local.instance.BeginNavigationTouch();
                            Avatar_Local.instance.NavigatePlayerOnWorldDrag( ( keyboardMove.magnitude >= 0.1f ) ? keyboardMove : _currentTouchPos, ( keyboardMove.magnitude >= 0.1f ) );
                        }
                        else
                        {
                            Avatar_Local.instance.ReleaseNavigationTouch();
                        }
                    }
                }
            }
        }

        _previousTouchPos = _currentTouchPos;
    }

    // Return bool of whether the camera successfully handled input
    private bool UpdateCamera()
    {
        bool cameraHandledInput = false;
        if( PlayerCamera.instance != null )
        {
            float mouseScroll = Input.GetAxis( "Mouse ScrollWheel" );
            if( mouseScroll != 0f )
            {
                PlayerCamera.instance.Zoom( mouseScroll * 5f );
            }

            switch( PlayerCamera.instance.Mode )
            {
                case PlayerCameraMode.TargetLocalPlayer:
                    if( _touchCount != 0 )
                    {
                        if( zoomDelta != null )
                        {
                            PlayerCamera.instance.Zoom( zoomDelta.Value );
                            cameraHandledInput = true;
                        }
                    }
                    break;
                case PlayerCameraMode.DenCustomize:
                    if( _touchCount != 0 )
                    {
                        if( zoomDelta != null )
                        {
                            PlayerCamera.instance.PanZoomToPosition( _currentMultiTouchCenter, zoomDelta.Value );
                            cameraHandledInput = true;
                        }
                        else
                        {
                            if( PlayerCamera.instance.IsPanning == false )
                            {
                                PlayerCamera.instance.PanStart();
                                cameraHandledInput = true;
                            }
                            else
                            {
                                if( _currentTouchPhase == TouchPhaseEnum.MOVED && Vector2.Distance( _startTouchPos, _currentTouchPos ) >= 0.01f )
                                {
                                    PlayerCamera.instance.Pan( _currentTouchPos - _previousTouchPos );
                                }
                                cameraHandledInput = true;
                            }
                        }
                    }
                    else
                    {
                        if( PlayerCamera.instance.IsPanning )
                        {
                            PlayerCamera.instance.PanRelease();
                        }
                    }
                    break;
            }
        }
        return cameraHandledInput;
    }
}
