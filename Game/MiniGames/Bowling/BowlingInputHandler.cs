using UnityEngine;
using DG.Tweening;

namespace MiniGames.Bowling
{
	/// <summary>
	/// Drives the ball through its turn: slides it between the side limits while positioning,
	/// records a drag on the touch plane, and throws on release.
	/// </summary>
	public class BowlingInputHandler : MonoBehaviour
	{
		BowlingGameManager _game;
		bool _touchDown = false;
		Vector3 _originalPosition;              // original position of the ball for reset
		Vector3 _lastTouchPosition;             // last position of touch
		Vector3 _originalTouchPosition;         // position of first touch
		Vector3 _currentTouchPosition;          // current position of touch
		float   _touchStart;                    // start time of touch when dragging
		bool    _ballMovingRight = false;

		[Header("Game Public Variables")]
		public GameObject _leftRightPaw;
		public float _throwForce;
		public float _leftRightVelocity;

		Rigidbody _rigidbody;

		void Start()
		{
			_game = BowlingGameManager.instance;		// get instance of game script for easier access
			_touchDown = false;							// make sure touchDown is false at the start

			// find the ball body child and its rigidbody
			_rigidbody = transform.FindChildByName("BallBody").GetComponent<Rigidbody>();

			_originalPosition = _rigidbody.position;	// store position to reset later if needed
			_rigidbody.maxAngularVelocity = 50.0f;		// set max angular velocity lower to prevent ball from spinning away
		}

		void Update()
		{
			// A touch counts as released once no mouse button is held; pausing holds the release
			// back, so a drag that ends during a pause is handled after it.
			if (_touchDown && !_game.IsPaused() && !Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0)) {
                HandleTouchUp();
            }
            else {
                switch (_game.PlayerTurnState()) {
                    case (int)BowlingGameManager.BowlingPlayerState.POSITION_BALL:
                        // Positioning Ball ( moving left and right )
                        Vector3 newPos = _rigidbody.position;
                        float newVelocity = _leftRightVelocity;

                        // Moving right uses a negative velocity, so the flag's meaning is the
                        // opposite of the x direction it applies.
                        if (_ballMovingRight) {
                            newVelocity *= -1;
                        }

                        newPos.x += (newVelocity * Time.deltaTime );

                        // The limits are not symmetric (-4.0 to 3.4); reaching either clamps the
                        // ball there and reverses its direction.
                        if (newPos.x < -4.0f) {
                            newPos.x = -4.0f;
                            _ballMovingRight = !_ballMovingRight;
                            BowlingAudio.PlayWallBounceSound();
                        }
                        else if (newPos.x > 3.4f) {
                            newPos.x = 3.4f;
                            _ballMovingRight = !_ballMovingRight;
                            BowlingAudio.PlayWallBounceSound();
                        }

                        _rigidbody.position = newPos;

                        // If left mouse is down or getting pulled down then we handle the touch
                        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
                        {
                            var isTouchHolding = GetTouchPoint(Input.mousePosition);        // check if touch is down and get coordinate of touch

                            if (isTouchHolding)
                            {
                                HandleThisTouch();                                          // then handle the touch by dragging
                            }

                        }
                        break;


                    case (int)BowlingGameManager.BowlingPlayerState.WAITING_FOR_THROW:
                        // If left mouse is down or getting pulled down then we handle the touch
                        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
                        {
                            if ( !_game.IsPaused() )
                            {
                                var isTouchHolding = GetTouchPoint(Input.mousePosition);    // check if touch is down and get coordinate of touch

                                if (isTouchHolding)
                                {
                                    HandleThisTouch();                                      // then handle the touch by dragging
                                }
                            }
                        }
                        break;
                }
            }
		}

        /// <summary>
        /// Resets the ball and pushes it toward the given point; on a miss it aims at (-5, -1)
        /// instead.
        /// </summary>
        public void ThrowBall(bool bHitPin, Vector3 ballPositionWhenHitFirstPin) {
            ResetBall();

            // if we dont hit a pin, throw it left or right
            if ( !bHitPin ) {
                ballPositionWhenHitFirstPin.x = -5.0f;
                ballPositionWhenHitFirstPin.z = -1.0f;
            }

            // we want to throw the ball via the front of the ball.  Subtract the ballBody position from
            // touch pos to determine direction the ball should travel
            Vector3 newPos = _rigidbody.position;
            Vector3 newVec = Vector3.zero;

            newVec.x = ballPositionWhenHitFirstPin.x - newPos.x;
            newVec.z = ballPositionWhenHitFirstPin.z - newPos.z;
            // Normalizing makes the force depend only on _throwForce and mass, not on how far away
            // the target is.
            newVec.Normalize();

            newVec.x *= (_throwForce * _rigidbody.mass);
            newVec.z *= (_throwForce * _rigidbody.mass);
            _rigidbody.AddForce(newVec);
            _rigidbody.AddTorque(10.0f * _rigidbody.mass, 0, 0, ForceMode.Impulse);     // also give the ball some twist

            // Reusing _touchStart as the throw start lets BallComplete measure the 10 second limit
            // from here.
            _touchStart = _game.GameTime;

            BowlingAudio.PlayTossBowlingBallSound();

		}

		/// <summary>
		/// Done when the ball is asleep, or after 10 seconds with squared speed under 2 (about 1.41
		/// units/s), or once it has fallen below y = -5.
		/// </summary>
		public bool BallComplete() {
            float ballSpeed = _rigidbody.velocity.sqrMagnitude;         // check if ball is motionless, which means it is done

            // if time since start of throw is more than 10 seconds and velocity is pretty low, then we are done
            if ( (((_game.GameTime - _touchStart) > 10.0f) && (ballSpeed < 2.0f)) || _rigidbody.IsSleeping() ) {
                return true;
            }

            if (_rigidbody.transform.position.y < -5.0f)
                return true;

            return false;
        }

        /// <summary>
        /// This also disables this component, so Update stops running until something enables it
        /// again.
        /// </summary>
        public void ResetBall() {
            // reset the position, velocity, angular velocity and rotation of the object
            _ballMovingRight = false;
            _rigidbody.position = _originalPosition;                    // put ball back to original 
            _rigidbody.velocity = Vector3.zero;                         // zero velocity so we dont carry over any velocity
            _rigidbody.angularVelocity = Vector3.zero;                  // zero angular velocity
            _rigidbody.rotation = Quaternion.identity;                  // restore rotation resetting the look direction and up vector to normal
            _rigidbody.Sleep();                                         // go to sleep

            //Micro move to wake up the ball so it gets proper touch events
            Vector3 pos = _rigidbody.position;
            pos.x += 0.001f;
            _rigidbody.position = pos;

            this.enabled = false;
        }

        /// <summary>
        /// On release, a drag in WAITING_FOR_THROW turns into a throw.
        /// </summary>
        public void HandleTouchUp() {
			this._touchDown = false;

			switch (_game.PlayerTurnState()) {
                case (int)BowlingGameManager.BowlingPlayerState.POSITION_BALL: {
					_game.HandlePositionBall();
                    break;
				}
                case (int)BowlingGameManager.BowlingPlayerState.WAITING_FOR_THROW: {

                    Vector3 newPos = _rigidbody.position;
					Vector3 newVec = Vector3.zero;

					// Determine direction of throw using the left & right line
					Vector3 launchDirection = _lastTouchPosition - _originalTouchPosition;     // direction the user wants the ball launched

                    // A forward component of at least 0.1 keeps the ball from going backwards and
                    // keeps the divisions below from dividing by zero.
                    if (launchDirection.z < 0.1f) {
                        launchDirection.z = 0.1f;
                    }

                    // if direction > 1, lets normalize so the angle is < 45 dregrees
                    if ( (launchDirection.x / launchDirection.z) < -1.0f) {
                        launchDirection.x = -launchDirection.z;
                    } else if ((launchDirection.x / launchDirection.z) > 1.0f) {
                        launchDirection.x = launchDirection.z;
                    }

                    // calculate a penalty based on the amount of time between touch down and touch up
                    float dragTime = _game.GameTime - _touchStart;
                    // Reset here so the same value is not reused as a drag time later.
                    _touchStart = _game.GameTime;

                    if (dragTime < 0.0f)
                        dragTime = 0.0f;
                    else if (dragTime > 2.5f)
                        dragTime = 2.5f;

                    launchDirection.Normalize();
					newVec.x = launchDirection.x;
					newVec.x *= ( _throwForce * _rigidbody.mass);
                    // Slower drags throw more weakly: the scale is 1 - t/3, with t clamped to
                    // 0..2.5, so a 1.5 s drag gives 0.5 of the force and the weakest throw is
                    // about 0.17.
                    newVec.x *= (1.0f - (dragTime / (3.0f)));
                    newVec.z = launchDirection.z;
					newVec.z *= ( _throwForce * _rigidbody.mass );
                    newVec.z *= (1.0f - (dragTime / (3.0f)));
                    _rigidbody.AddForce(newVec);

					_rigidbody.AddTorque( 10.0f * _rigidbody.mass, 0, 0, ForceMode.Impulse);	// also give the ball some twist

					_game.HandleThrowBall(newPos, newVec);

                    BowlingAudio.PlayTossBowlingBallSound();
                    break;
				}
			}
		}

		// we get a touch or get a drag, so record start of touch and notify the game
		void HandleThisTouch() {
			// Only the first frame of a drag sets the start point and time; later frames update
			// the last position only.
			if (!_touchDown && !_game.IsPaused()) {
				// New touch so we want to record start of touch
				_originalTouchPosition = _currentTouchPosition;		// record original touch position
				_touchStart = _game.GameTime;						// record start of the touch so we can determine move later

				_touchDown = true;									// it's a new dragging touch down

				_game.HandleTouchDown();						    // notify the game of the new touch
			}

			_lastTouchPosition = _currentTouchPosition;				// record latest drag position to use in touch up when ball is thrown
		}

		// Determine if the user is currently touching a location within the front wall/camera view range
		bool GetTouchPoint(Vector3 inTouchPos) {
			Ray ray = _game.gameCamera.ScreenPointToRay(inTouchPos);		// we want a ray from camera through the mouse
			float rayLength = _game.gameCamera.farClipPlane;          // we use an invisible raycast plane to lock for just the place we wnat to touch

			int mask = LayerMask.GetMask("TouchCollision");				// mask to tell raycast only hit touchplane layer
            RaycastHit hit;                                             // we need a rayhit to determine where we collided with invisible object

            if (Physics.Raycast(ray, out hit, rayLength, mask)) {       // if we collided this means we have moved finger over the game table plane
                _currentTouchPosition = hit.point;						// so store that location so we can access it from other places
                return true;
            }
            else
                return false;
		}
	}

}	// namespace MiniGames.Bowling
