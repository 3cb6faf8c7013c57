using CoreExtensions;
using UnityEngine;
using UnityEngine.Events;
using MiniGames;

public class MinigamePhysicsInteractor : MonoBehaviour
{
	[System.Serializable]
	public class TouchTracker
	{
		public GameObject point;
		public GameObject trailObj;
		public TrailRenderer trail;
		public ShaderColorHelper trailClick;

		[System.NonSerialized]
		public int fingerId = -1;
		public Vector3 worldPos { get; set; }
		public float cachedTrailTime { get; set; }
		public Rigidbody cachedPointRB { get; set; }
		public CharacterJoint pickUpJoint { get; set; }
		public GameObject pickedUpObject
		{
			get
			{
				return (pickUpJoint == null) ? null : pickUpJoint.connectedBody ? (pickUpJoint.connectedBody.gameObject) : null;
			}
		}
	}

	public Camera gameCamera;

	public LayerMask primaryInteractionLayer;
	public LayerMask secondaryInteractionLayer;

	public Camera touchTrackerTrailCamera;
	public TouchTracker[] touchTrackers;

	[Header("Events")]
	public MinigameObjectTouchedEvent onMinigameObjectTouched;
	public MinigameObjectReleasedEvent onMinigameObjectReleased;

	private Plane _touchPlane;
	public Vector3 touchPlaneNormal = -Vector3.forward;
	public float touchPlaneDistance = 0.5f;

	[Header("Touch Trackers")]
	public float touchTrackerFollowSpeed = 5.0f;

	private void OnEnable()
	{
		for( int i = 0; i < touchTrackers.Length; i++ )
		{
			touchTrackers[i].cachedTrailTime = touchTrackers[i].trail.time;
			touchTrackers[i].cachedPointRB = touchTrackers[i].point.GetComponent<Rigidbody>();
			touchTrackers[i].worldPos = Vector3.zero;
			touchTrackers[i].fingerId = -1;

			touchTrackers[i].point.SetActive( false );
			if(touchTrackers[i].pickUpJoint) 
			{
				Destroy(touchTrackers[i].pickUpJoint);
			}
			touchTrackers[i].pickUpJoint = null;
		}
	}

	// Use this for initialization
	void Start()
	{
		_touchPlane = new Plane( touchPlaneNormal, touchPlaneDistance );

	}

	// Update is called once per frame
	void Update()
	{
#if !UNITY_WEBGL
		if( Input.touchCount > 0 )
		{
			for( int i = 0; i < Input.touchCount; i++ )
			{
				Touch iTouch = Input.GetTouch( i );

				bool touchDown = ( iTouch.phase == TouchPhase.Began || iTouch.phase == TouchPhase.Moved || iTouch.phase == TouchPhase.Stationary );
				bool touchBegan = ( iTouch.phase == TouchPhase.Began );
				bool touchEnded = ( iTouch.phase == TouchPhase.Ended || iTouch.phase == TouchPhase.Canceled );

				TestTouchPoint( iTouch.position, touchDown, touchBegan, touchEnded, iTouch.fingerId );
			}
		}
		else

#endif
		{
			bool mouseDown = Input.GetMouseButton( (int)MouseButton.LeftMouse );
			bool mouseBegan = Input.GetMouseButtonDown( (int)MouseButton.LeftMouse );
			bool mouseEnded = Input.GetMouseButtonUp( (int)MouseButton.LeftMouse );

			TestTouchPoint( Input.mousePosition, mouseDown, mouseBegan, mouseEnded, (int)MouseButton.LeftMouse );

			mouseDown = Input.GetMouseButton( (int)MouseButton.RightMouse );
			mouseBegan = Input.GetMouseButtonDown( (int)MouseButton.RightMouse );
			mouseEnded = Input.GetMouseButtonUp( (int)MouseButton.RightMouse );

			TestTouchPoint( Input.mousePosition, mouseDown, mouseBegan, mouseEnded, (int)MouseButton.RightMouse ); 
		}
	}

	void TestTouchPoint( Vector3 inTouchPoint, bool touchDown, bool touchBegan, bool touchEnded, int inFingerId )
	{
		bool doConnectBreak = false;
		TouchTracker curTracker = null;

		if( touchBegan )
		{
			//try and find a tracker that isn't already in use, if found, use it
			for( int i = 0; i < touchTrackers.Length; i++ )
			{
				if( touchTrackers[i].fingerId < 0 )
				{
					curTracker = touchTrackers[i];
					break;
				}
			}
		}
		else if( touchDown || touchEnded )
		{
			//find the tracker that has this touch
			for( int i = 0; i < touchTrackers.Length; i++ )
			{
				if( touchTrackers[i].fingerId == inFingerId )
				{
					curTracker = touchTrackers[i];
					break;
				}
			}
		}

		if( curTracker == null ) 
			return;
		
		curTracker.fingerId = inFingerId;

		if( touchDown && inTouchPoint.PointOnScreen() )
		{
			Ray touchRay = gameCamera.ScreenPointToRay( inTouchPoint );
			float enter;
			if( _touchPlane.Raycast( touchRay, out enter ) )
			{
				curTracker.worldPos = touchRay.GetPoint(enter);	
			}


			if( !curTracker.point.activeSelf )
			{
				curTracker.point.transform.position = curTracker.worldPos;
				curTracker.point.SetActive( true );
				curTracker.cachedPointRB.velocity = Vector3.zero;
			}
			else
			{
				Vector3 curTravelDir = (curTracker.worldPos - curTracker.point.transform.position);

				float speedSlowDown = ( curTravelDir.magnitude >= 1.0f ) ? 1.0f : curTravelDir.magnitude;

				curTracker.cachedPointRB.velocity = curTravelDir * ( touchTrackerFollowSpeed * speedSlowDown );
			}

			if( curTracker.trailObj && touchTrackerTrailCamera )
			{
				Ray trailRay = touchTrackerTrailCamera.ScreenPointToRay( inTouchPoint );
				float fDistance;
				if( _touchPlane.Raycast( trailRay, out fDistance ) )
				{
					Vector3 trailPos = trailRay.GetPoint(fDistance);	
					if(touchBegan)
					{
						curTracker.trail.time = 0.0f;
						curTracker.trailClick.gameObject.transform.position = trailPos;
						curTracker.trailClick.Fade();
					}
					else
					{
						curTracker.trail.time = curTracker.cachedTrailTime;
						curTracker.trailObj.transform.position = trailPos;
					}
				}
			}
		}
		else
		{
			doConnectBreak = true;
			curTracker.point.SetActive( false );
		}

		if( touchDown )
		{
			Ray ray = gameCamera.ScreenPointToRay( inTouchPoint );

			GameObject hitObject = null;
			RaycastHit rayHit;

			bool hitNeededObject = false;
			if( Physics.Raycast( ray, out rayHit, gameCamera.farClipPlane, primaryInteractionLayer.value ) )
			{
				if( rayHit.collider.gameObject.CompareTag("MiniGame_Pickup") )
				{
					hitNeededObject = true;
				}
			}
			if( hitNeededObject == false && Physics.Raycast( ray, out rayHit, gameCamera.farClipPlane, secondaryInteractionLayer.value ) )
			{
				if( rayHit.collider.gameObject.CompareTag("MiniGame_Pickup") )
				{
					hitNeededObject = true;
				}
			}

			if( hitNeededObject )
			{
				bool pickedUpObject = false;
				if( touchBegan && hitObject == null )
				{
					pickedUpObject = true;

					Rigidbody hitRB = rayHit.collider.attachedRigidbody;
					hitObject = hitRB.gameObject;

					Rigidbody[] hitObjectRbs = hitObject.GetComponentsInParent<Rigidbody>();

					Transform[] originalRBParents = new Transform[hitObjectRbs.Length];

					hitRB.isKinematic = false;

					Vector3 hitOffset = hitObject.transform.InverseTransformPoint( rayHit.point );

					for(int jj = 0; jj < hitObjectRbs.Length; jj++)
					{
						originalRBParents[jj] = hitObjectRbs[jj].transform.parent;
						hitObjectRbs[jj].transform.parent = null;
					}

					for(int ii = 0; ii < hitObjectRbs.Length; ii++)
					{
						Rigidbody iRB = hitObjectRbs[ii];
						iRB.isKinematic = false;

						Vector3 localHitPointOffset = rayHit.point - iRB.transform.position;

						iRB.transform.position = curTracker.point.transform.position - localHitPointOffset;
					}

					for(int ii = 0; ii < hitObjectRbs.Length; ii++)
					{
						hitObjectRbs[ii].transform.parent = originalRBParents[ii];
					}

					if( curTracker.pickUpJoint != null )
					{
						Destroy( curTracker.pickUpJoint );
					}

					curTracker.pickUpJoint = curTracker.point.AddComponent<CharacterJoint>();
					curTracker.pickUpJoint.connectedBody = rayHit.collider.attachedRigidbody;

					curTracker.pickUpJoint.anchor = Vector3.zero;
					curTracker.pickUpJoint.connectedAnchor = hitOffset;

					curTracker.pickUpJoint.axis = curTracker.point.transform.forward;
					curTracker.pickUpJoint.swingAxis = hitObject.transform.right;

					SoftJointLimit lowTwist = curTracker.pickUpJoint.lowTwistLimit;
					lowTwist.limit = -180;
					curTracker.pickUpJoint.lowTwistLimit = lowTwist;

					SoftJointLimit highTwist = curTracker.pickUpJoint.highTwistLimit;
					highTwist.limit = 180;
					curTracker.pickUpJoint.highTwistLimit = highTwist;

					SoftJointLimit swing1 = curTracker.pickUpJoint.swing1Limit;
					swing1.limit = 120;
					curTracker.pickUpJoint.swing1Limit = swing1;

					SoftJointLimit swing2 = curTracker.pickUpJoint.swing2Limit;
					swing2.limit = 120;
					curTracker.pickUpJoint.swing2Limit = swing2;
				}

				OnMiniGameObjectTouched(rayHit.collider, rayHit.point, pickedUpObject);
			}
		}

		if( touchEnded )
		{
			doConnectBreak = true;

			curTracker.fingerId = -1;
		}

		if(doConnectBreak && curTracker.pickUpJoint != null)
		{
			if(curTracker.pickUpJoint.connectedBody != null)
			{
				OnMiniGameObjectReleased(curTracker.pickUpJoint.connectedBody.gameObject);
			}
			Destroy( curTracker.pickUpJoint );
			curTracker.pickUpJoint = null; 
		}
	}

	void OnMiniGameObjectTouched(Collider inTouchedCollider, Vector3 inTouchPos, bool inPickedUp)
	{
		onMinigameObjectTouched.Invoke(inTouchedCollider, inTouchPos, inPickedUp);
	}

	void OnMiniGameObjectReleased(GameObject inReleasedObject)
	{
		onMinigameObjectReleased.Invoke(inReleasedObject);
	}
}
