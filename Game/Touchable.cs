using UnityEngine;

/// <summary>
/// Makes an object touchable in the world: it registers with the TouchManager on the touchable
/// layer named by UsesTouchLayerID, and the TouchManager drives it through touch, tap, select,
/// hover, drag and rotate. Each step is passed on to the object's scripts as the message of the
/// same name with this touchable as the argument (for example TouchTap(Touchable)).
/// </summary>
public class Touchable : MonoBehaviour
{
	public bool isSelectable = true;
	public bool requiresTapToSelect = true;
	public bool isTappable = true;
	public bool isDraggable = false;
	public bool isRotatable = false;
	public bool isHoverable = false;
	public bool passThroughToWorldOnDrag = false;
	public float timeBeforeDrag = 0.25f;
	public Collider colliderRef;
	public Camera customCamera;
	[SerializeField]
	private string _usesTouchLayerID = string.Empty;

	// Touch state written by the TouchManager.
	[System.NonSerialized] public bool isDown;
	[System.NonSerialized] public float downTime;
	[System.NonSerialized] public float dragTimer;
	[System.NonSerialized] public float holdStartTimer;
	[System.NonSerialized] public Vector2 startTouchPos;
	[System.NonSerialized] public Vector2 previousTouchPos;
	[System.NonSerialized] public Vector2 currentTouchPos;
	[System.NonSerialized] public Vector2 deltaFromTouchStart;
	[System.NonSerialized] public Vector2 deltaFromPreviousTouch;
	[System.NonSerialized] public float currentRotation;
	[System.NonSerialized] public float previousRotation;

	private string _registeredLayerID;

	/// <summary>
	/// The touchable layer def this object belongs to; setting it moves the registration.
	/// </summary>
	public string UsesTouchLayerID
	{
		get
		{
			return _usesTouchLayerID;
		}
		set
		{
			_usesTouchLayerID = value;
			Register();
		}
	}

	public Collider ColliderRef
	{
		get
		{
			if (colliderRef == null)
			{
				colliderRef = GetComponent<Collider>();
			}
			return colliderRef;
		}
	}

	public Transform CachedTrans
	{
		get
		{
			return transform;
		}
	}

	private void Start()
	{
		Register();
	}

	private void OnDestroy()
	{
		Unregister();
	}

	private void Register()
	{
		TouchManager cManager = SingletonManagerBase<TouchManager>.instance;
		if (cManager == null || _registeredLayerID == _usesTouchLayerID)
		{
			return;
		}
		Unregister();
		// The layer may not exist yet (the manager builds its layers from the chart); Update tries
		// again until it does.
		if (!string.IsNullOrEmpty(_usesTouchLayerID) && cManager.GetTouchableLayerWithDefID(_usesTouchLayerID) != null)
		{
			cManager.RegisterTouchable(_usesTouchLayerID, this);
			_registeredLayerID = _usesTouchLayerID;
		}
	}

	private void Update()
	{
		if (_registeredLayerID != _usesTouchLayerID)
		{
			Register();
		}
	}

	private void Unregister()
	{
		TouchManager cManager = SingletonManagerBase<TouchManager>.instance;
		if (cManager != null && !string.IsNullOrEmpty(_registeredLayerID))
		{
			cManager.UnregisterTouchable(_registeredLayerID, this);
		}
		_registeredLayerID = null;
	}

	private string _passing;

	// The step methods below take no argument, so the engine hands the message to them as well;
	// that call comes back here while the same step is being passed, and stops.
	private void Pass(string inStep)
	{
		if (enabled && gameObject != null && _passing != inStep)
		{
			string outer = _passing;
			_passing = inStep;
			gameObject.SendMessage(inStep, this, SendMessageOptions.DontRequireReceiver);
			_passing = outer;
		}
	}

	public void TouchStart() { Pass("TouchStart"); }
	private bool _dragging;

	/// <summary>
	/// While held: a draggable that the manager never selects (so never drags) drags itself once its
	/// drag timer, set to timeBeforeDrag when the touch began, has run out, following the touch.
	/// </summary>
	public void TouchHold()
	{
		Pass("TouchHold");
		TouchManager cManager = SingletonManagerBase<TouchManager>.instance;
		if (!isDraggable || isSelectable || cManager == null || cManager.TouchingTouchable != this)
		{
			return;
		}
		if (dragTimer > 0f)
		{
			dragTimer -= Time.deltaTime;
			return;
		}
		previousTouchPos = currentTouchPos;
		currentTouchPos = cManager.CurrentTouchPos;
		deltaFromTouchStart = currentTouchPos - startTouchPos;
		deltaFromPreviousTouch = currentTouchPos - previousTouchPos;
		if (!_dragging)
		{
			_dragging = true;
			TouchDragStart();
		}
		TouchDrag();
	}

	public void TouchRelease()
	{
		Pass("TouchRelease");
		if (_dragging)
		{
			_dragging = false;
			TouchDragRelease();
		}
	}
	public void TouchTap() { Pass("TouchTap"); }
	public void TouchSelect() { Pass("TouchSelect"); }
	public void TouchDeselect() { Pass("TouchDeselect"); }
	public void TouchHoverStart() { Pass("TouchHoverStart"); }
	public void TouchHoverRelease() { Pass("TouchHoverRelease"); }
	public void TouchDragStart() { Pass("TouchDragStart"); }
	public void TouchDrag() { Pass("TouchDrag"); }
	public void TouchDragRelease() { Pass("TouchDragRelease"); }
	public void TouchRotateStart() { Pass("TouchRotateStart"); }
	public void TouchRotate() { Pass("TouchRotate"); }
	public void TouchRotateRelease() { Pass("TouchRotateRelease"); }
}
