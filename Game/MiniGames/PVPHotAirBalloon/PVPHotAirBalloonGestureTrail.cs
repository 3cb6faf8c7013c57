/*
 * Turns mouse or touch input into gesture events. A press on screen fires OnTap and starts a
 * gesture, and while the gesture lasts each frame's pointer is projected onto a fixed plane and
 * added to a time-stamped history. From that history it measures the vertical and then the
 * horizontal distance to the newest sample; if the speed over that span is high enough, it fires a
 * swipe event in that direction and ends the gesture. It also places a trail renderer and a click
 * effect for a separate camera, and keeps the previous and current screen positions that ropes use
 * to detect a cut. Release, leaving the screen, pause or KillGesture end the gesture and clear the
 * history.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.PVPHotAirBalloon
{
    /// <summary>
    /// One sample: the world point on the touch plane and the Time.timeSinceLevelLoad at which it
    /// was taken.
    /// </summary>
    public struct TouchHistoryPoint
    {
        public Vector3 position;
        public float time;

        public TouchHistoryPoint( Vector3 inPosition, float inTime )
        {
            position = inPosition;
            time = inTime;
        }
    }

	public class PVPHotAirBalloonGestureTrail : MonoBehaviour 
	{
		public GameObject touchPoint;
        public float touchPointFollowSpeed = 5f;
		public Vector3 touchPlaneNormal = -Vector3.forward;
		public float touchPlaneDistance = 0.5f;

		[Header("Touch Trail")]
        public GameObject touchTrailObj;
        public Camera touchTrailCamera;
        public TrailRenderer touchTrail;
		public ShaderColorHelper clickObj;
        public float touchFireDuration = 1.5f;

		// GENERAL OBJECTS AND REFERENCES
        MiniGameBase _game;
		Vector3 _lastMousePos;
		Vector3 _curMousePos;

		Camera _gameCamera;
		Vector3 _touchWorldPos;
		HingeJoint _pickUpJoint;
		Plane _touchPlane;
		/// <summary>
		/// Trail length read at Start. It is set back after a press frame sets it to 0.
		/// </summary>
		float _cachedTrailTime = 0;

		float _onFireTimer = 0;

		bool _activeGesture;

		// FLICK DETECTION
        [Header("Swipe Detection")]
        [SerializeField] float _minSwipeDistance = 1;
        [SerializeField] float _minSwipeSpeed = 20;
        public System.Action<float> OnSwipeUp;
        public System.Action<float> OnSwipeDown;
        public System.Action<float> OnSwipeRight;
        public System.Action<float> OnSwipeLeft;
        public System.Action OnTap;

        List<TouchHistoryPoint> _touchHistory = new List<TouchHistoryPoint>();
		
		public Vector3 LastMousePos { get { return _lastMousePos; } }
        public bool ActiveGesture { get { return _activeGesture; } }
		

		// Use this for initialization
		void Start() 
		{
            _game = MiniGameBase.baseInstance;
			_cachedTrailTime = touchTrail.time;
			
			_touchWorldPos = new Vector3();
			// A Unity plane holds the points where dot(normal, p) + distance = 0. With normal
			// -forward and distance 0.5, that is the plane z = 0.5.
			_touchPlane = new Plane(touchPlaneNormal, touchPlaneDistance);
		}
		
		// Update is called once per frame
		void Update()
		{
            // While the game is paused, the visuals are hidden and the gesture is dropped, so
            // nothing carries over when play resumes.
            if ( _game.IsPaused() )
            {
                touchTrailObj.SetActive(false);
                clickObj.gameObject.SetActive(false);

                _activeGesture = false;
                _touchHistory.Clear();
                return;
            }
            else
            {
                touchTrailObj.SetActive(true);
                clickObj.gameObject.SetActive(true);
            }

			// The tap fires on the press itself, before any movement, so every swipe also starts
			// with a tap.
			if ( Input.GetMouseButtonDown(0) && SharedUtils.PointOnScreen( Input.mousePosition ) )
            {
                _activeGesture = true;

				touchPoint.SetActive(true);

                if ( OnTap != null )
                    OnTap();

                _curMousePos = Input.mousePosition;
            }
			else if ( Input.GetMouseButtonUp(0) || !SharedUtils.PointOnScreen( Input.mousePosition ) )
            {
                // The gesture also ends when the pointer leaves the screen, not only on release.
                _activeGesture = false;
                _touchHistory.Clear();
            }

			if( _activeGesture )
            {
                // These two positions are one frame apart; the rope cut test checks the segment
                // between them. On the press frame both hold the press point.
                _lastMousePos = _curMousePos;
				_curMousePos = Input.mousePosition;
			
				Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
				
				float dist;
				// A sample is recorded only when the ray hits the plane, so a miss leaves the
				// history unchanged for that frame.
				if ( _touchPlane.Raycast( ray, out dist ) )
				{
					_touchWorldPos = ray.GetPoint( dist );

                    _touchHistory.Add( new TouchHistoryPoint( _touchWorldPos, Time.timeSinceLevelLoad ) );
				}
				
				if( !touchPoint.activeSelf )
				{
					touchPoint.transform.position = _touchWorldPos;
					touchPoint.SetActive(true);
				}

				if ( touchTrailObj && touchTrailCamera )
				{
					Ray trailRay = touchTrailCamera.ScreenPointToRay( Input.mousePosition );
					
					float trailDist;
					if ( _touchPlane.Raycast( trailRay, out trailDist ) )
					{
						Vector3 trailHitPos = trailRay.GetPoint( trailDist );
						
						// On the press frame the trail length is zeroed and the click effect is
						// placed there. Later frames restore the length and move the trail object
						// with the pointer.
						if (Input.GetMouseButtonDown(0))
						{

							touchTrail.time = 0.0f;
							
							clickObj.gameObject.transform.position = trailHitPos;
							clickObj.Fade();

						}
						else
						{
							touchTrail.time = _cachedTrailTime;
							touchTrailObj.transform.position = trailHitPos;
						}
					}
				}

				// touchPoint stays active only on the press frame.
				if(!Input.GetMouseButtonDown(0))
				{
					touchPoint.SetActive(false);
				}

                float swipeDistance = 0;
                float swipeTime = 0;
                // Walks back from the newest sample to the nearest one whose vertical distance
                // from it exceeds _minSwipeDistance. Newest y 3.0 at 1.20 s and y 1.8 at 1.15 s
                // give a distance of 1.2 over 0.05 s, a speed of 24, which meets the default 20
                // and fires OnSwipeUp(24).
                for ( int i = _touchHistory.Count - 1; i >= 0; --i )
                {
                    // If no sample is far enough away, the loop ends with swipeTime still 0, so
                    // the check below fails.
                    TouchHistoryPoint mostRecentPoint = _touchHistory[_touchHistory.Count - 1];
                    swipeDistance = mostRecentPoint.position.y - _touchHistory[i].position.y;
                    if ( Mathf.Abs( swipeDistance ) > _minSwipeDistance )
                    {
                        swipeTime = _touchHistory[_touchHistory.Count-1].time - _touchHistory[i].time;
                        break;
                    }
                }
                // Requiring swipeTime > 0 also avoids dividing by zero.
                if ( Mathf.Abs( swipeDistance ) >= _minSwipeDistance && swipeTime > 0 )
                {
                    float swipeSpeed = swipeDistance / swipeTime;
                    // Listeners never receive a speed beyond ±200.
                    swipeSpeed = Mathf.Clamp( swipeSpeed, -200, 200 );
                    if ( Mathf.Abs( swipeSpeed ) >= _minSwipeSpeed )
                    {
                        if ( swipeSpeed > 0 && OnSwipeUp != null )
                        {
                            OnSwipeUp( swipeSpeed );
                            // Clearing the history also stops the horizontal check below from
                            // firing in the same frame, because its loop then finds no samples. A
                            // direction with no listener does not end the gesture.
                            KillGesture();
                        }
                        else if ( swipeSpeed < 0 && OnSwipeDown != null )
                        {
                            OnSwipeDown( swipeSpeed );
                            KillGesture();
                        }
                    }
                }

                swipeDistance = 0;
                swipeTime = 0;
                // Same measurement along x, for right and left swipes.
                for (int i = _touchHistory.Count - 1; i >= 0; --i)
                {
                    TouchHistoryPoint mostRecentPoint = _touchHistory[_touchHistory.Count - 1];
                    swipeDistance = mostRecentPoint.position.x - _touchHistory[i].position.x;
                    if (Mathf.Abs(swipeDistance) > _minSwipeDistance)
                    {
                        swipeTime = _touchHistory[_touchHistory.Count - 1].time - _touchHistory[i].time;
                        break;
                    }
                }
                if (Mathf.Abs(swipeDistance) >= _minSwipeDistance && swipeTime > 0)
                {
                    float swipeSpeed = swipeDistance / swipeTime;
                    swipeSpeed = Mathf.Clamp(swipeSpeed, -200, 200);
                    if (Mathf.Abs(swipeSpeed) >= _minSwipeSpeed)
                    {
                        if (swipeSpeed > 0 && OnSwipeRight != null)
                        {
                            OnSwipeRight(swipeSpeed);
                            KillGesture();
                        }
                        else if (swipeSpeed < 0 && OnSwipeLeft != null)
                        {
                            OnSwipeLeft(swipeSpeed);
                            KillGesture();
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Called after a swipe here and by a rope when it is cut; the next gesture needs a new
        /// press.
        /// </summary>
        public void KillGesture()
        {
            _activeGesture = false;
            _touchHistory.Clear();
        }
	}
}
