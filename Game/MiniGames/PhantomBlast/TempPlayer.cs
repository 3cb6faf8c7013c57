/*
 * Drives a rolling ball from tilt input and a chase camera that trails it. Each physics step,
 * FixedUpdate pushes the ball's Rigidbody in camera-relative directions, raises drag when the
 * input pulls backwards, and moves the graphics to the body. It then calls UpdateCamera.
 * UpdateCamera keeps its own record of the last ball and camera positions and moves the camera
 * only once the ball gets far enough away. After placing the camera it adds a tilt orbit and a
 * roll. ResetCameraPosition returns the camera and graphics to their starting pose and resyncs
 * those records.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class TempPlayer : MonoBehaviour
    {
        #region Public Variables
        public bool UseLevelStartFollowSpeed { get; set; }
        public PlayerBall ball;
            
        //Player
        public GameObject playerGFX;
        public GameObject playerRotateNode;
        
        //Camera
        public GameObject followCam;
        public float followHeight;

        public float followSpeed;

        /// <summary>
        /// Strength of the pull that swings the camera behind the ball's direction of travel; the
        /// two speeds set the range of ball speed over which the speed-scaled form of that strength
        /// goes from zero to full.
        /// </summary>
        public float camCompensationStrength = 30;
        public float camCompensationMinSpeed = 18;
        public float camCompensationMaxSpeed = 50;
        
        public float minCamDistance;
        public float maxCamDistance;

        public float minCamDistanceSpeed;
        public float maxCamDistanceSpeed;

        public float moveForce;
        public float reverseDragMin;
        public float reverseDragMax;

        public float maxTiltAngle;
        public float tiltAdjustmentSpeed;

        public float levelStartFollowSpeed;

        /// <summary>
        /// Blend between a fixed compensation strength at 0 and one scaled by ball speed at 1.
        /// </summary>
        [Range(0f, 1f)]
        public float camCompensation;


        #endregion

        #region Private Variables
        private Vector3 _localCameraPosition;
        private Quaternion _localCameraRotation;

        private Vector3 _lastBallPos;
        /// <summary>
        /// _lastCamPos is the camera position the follow logic works from; it is saved before the
        /// tilt orbit is applied, so the orbit is redone from scratch each step and never
        /// accumulates.
        /// </summary>
        private Vector3 _lastCamPos;

        /// <summary>
        /// Tilt angles in degrees from the previous step: x drives the roll, y the orbit about the
        /// ball.
        /// </summary>
        private Vector2 _targetAngles;

        private float _maxRealDistance;

        private Rigidbody _ballRB;

        /// <summary>
        /// _easeOutTime counts down from 2 seconds once the camera starts following, and
        /// _minDistanceBuffer is 2 while the camera rests and 0 while it follows; together they
        /// give the follow a dead zone and a soft start.
        /// </summary>
        private float _easeOutTime;

        private float _minDistanceBuffer;
        #endregion

        #region Unity Methods
        /// <summary>
        /// Captures the camera's starting pose for ResetCameraPosition and the first positions
        /// UpdateCamera measures from; the 3D maximum is the hypotenuse of the widest horizontal
        /// distance and the height, so 8 and 6 give 10.
        /// </summary>
        void Start()
        {
            _localCameraPosition = followCam.transform.position;
            _localCameraRotation = followCam.transform.localRotation;
            _lastBallPos = ball.transform.position;
            _lastCamPos = followCam.transform.position;
            _targetAngles = Vector2.zero;

            
            if (ball)
            {
                _ballRB = ball.GetComponent<Rigidbody>();
            }
            
            //calculate maximum allowable 3d distance so we don't break the illusion of perspective
            _maxRealDistance = Mathf.Sqrt(maxCamDistance * maxCamDistance + followHeight * followHeight);

        }

        private void FixedUpdate()
        {
            if (_ballRB)
            {
                //add movement force
                var tilt = PhantomBlastInput.Axis;
                
                // Input x maps to sideways and y to forward, then becomes a camera-space direction
                // with the vertical part dropped so the push stays on the ground plane.
                var force = Vector3.zero;
                force.x = tilt.x;
                force.z = tilt.y;

                force = followCam.transform.TransformDirection(force);
                force.y = 0;
                
                force *= moveForce;

                _ballRB.AddForce(force);
                
                // Backward-pull amount: invNeg is 0 for any tilt.y at or above 0.4 and reaches 1
                // at tilt.y = -1, since 0.4 - (-1) = 1.4.
                var neg = tilt.y - 0.4f;
                
                var invNeg = Mathf.Abs(Mathf.Min(neg, 0) / 1.4f);
                
                //create ratio for x multiplier
                var xMult = 1f;
                // Sideways input weakens the drag: tilt (0.7, -1) gives neg -1.4, xMult 1 - 0.5 =
                // 0.5 and v 0.5, while (0, -1) gives v 1 and the full reverseDragMax.
                if (invNeg > 0)
                {
                    xMult = 1 - Mathf.Clamp01(Mathf.Abs(tilt.x) / Mathf.Abs(neg));
                }
                var v = invNeg * xMult;

                var startDrag = _ballRB.drag;
                var newDrag = Mathf.Lerp(reverseDragMin, reverseDragMax, v);

                // Drag rises at once but falls gradually, each step closing a Time.deltaTime
                // fraction of the gap toward the new value.
                if (newDrag > startDrag)
                {
                    _ballRB.drag = newDrag;
                }
                else
                {
                    //fade out to match
                    _ballRB.drag = Mathf.Lerp(startDrag, newDrag, Time.deltaTime);
                }

                
                if (playerGFX)
                {
                    // The graphics follow the body and face its horizontal velocity; the rotate
                    // node spins about its local x axis by ball.Speed degrees every physics step.
                    playerGFX.transform.position = _ballRB.position;

                    if (_ballRB.velocity.magnitude > 0)
                    {
                        var rot = _ballRB.velocity;
                        rot.y = 0;

                        var lookTarg = _ballRB.position + rot;
                        
                        playerGFX.transform.LookAt(lookTarg);
                    }
                    
                    
                    float speed = ball.Speed;
                    
                    playerRotateNode.transform.Rotate(Vector3.right, speed);
                }
            }

          
            UpdateCamera();

        }
        #endregion

        /// <summary>
        /// Runs once per physics step from FixedUpdate. realDistance is the true 3D gap to the last
        /// camera position; after both points are lifted to the same height, distance is the
        /// horizontal gap, compared with a limit that grows with ball speed from minCamDistance to
        /// maxCamDistance.
        /// </summary>
        void UpdateCamera()
        {
            if (ball != null && followCam != null)
            {
                var ballPos = ball.transform.position;
                var camPos = _lastCamPos;
                
                var realDistance = Vector3.Distance(ballPos, camPos);

                //drop player heights so they are always on same place
                ballPos.y += followHeight;
                camPos.y = ballPos.y;
             
                var t = Mathf.InverseLerp(minCamDistanceSpeed, maxCamDistanceSpeed, ball.Speed);
                var maxDistance = Mathf.Lerp(minCamDistance, maxCamDistance, t);

                var distance = Vector3.Distance(ballPos, camPos);
                
                // The camera follows only when the ball is past the limit plus the buffer, or past
                // the 3D maximum; once the camera rests, the buffer becomes 2, so the ball must
                // move two more units before it follows again.
                if (distance > maxDistance + _minDistanceBuffer
                    || realDistance > _maxRealDistance)
                {
                    _minDistanceBuffer = 0;

                    var timeBasedStrengthMult = 1f;

                    if (_easeOutTime > 0)
                    {
                        // Soft start: with _easeOutTime at 2 the multiplier is 1 - 1² = 0, at 1 it
                        // is 0.75, and it reaches 1 once the two seconds run out, scaling both the
                        // swing and the follow rate.
                        var invNormTime = Mathf.Clamp01(_easeOutTime / 2);

                        timeBasedStrengthMult = 1 - (invNormTime * invNormTime);
                        _easeOutTime -= Time.deltaTime;
                    }
                    
                    // Points from the raised ball position back toward where it was last step, so
                    // negating it below aims ahead of the ball.
                    var vectorPtoC = _lastBallPos - ballPos;

                    var camCompensationSpeed = Mathf.Clamp01(Mathf.InverseLerp(camCompensationMinSpeed, camCompensationMaxSpeed, ball.Speed));

                    var staticCompensation = camCompensationStrength;
                    var speedCompensation = camCompensationStrength * camCompensationSpeed;

                    // Example: strength 30 and speed 34, with speeds 18 to 50, give
                    // speedCompensation 15; camCompensation 0.5 then gives 22.5.
                    var compStrength = Mathf.Lerp(staticCompensation, speedCompensation, camCompensation);

                    // A point ahead of the ball along its motion; the target is then placed
                    // exactly maxDistance from the ball on the far side of that point, which
                    // swings the camera behind the direction of travel.
                    var straightTarg = ballPos + vectorPtoC.normalized * ball.Speed * Time.deltaTime * timeBasedStrengthMult  * -compStrength;

                    var vectorCtoT = camPos - straightTarg;

                    var finalTarg = ballPos + vectorCtoT.normalized * maxDistance;

                    var camSpeed = UseLevelStartFollowSpeed ? levelStartFollowSpeed : followSpeed;
                    
                    // Moves a camSpeed * deltaTime * multiplier fraction of the way, so
                    // UseLevelStartFollowSpeed only changes the rate.
                    followCam.transform.position = Vector3.Lerp(_lastCamPos, finalTarg, camSpeed * Time.deltaTime * timeBasedStrengthMult);

                    _lastCamPos = followCam.transform.position;
                }
                else
                {
                    _minDistanceBuffer = 2f;
                    _easeOutTime = 2;
                    //if not changing, make sure it stays still
                    followCam.transform.position = _lastCamPos;
                }

                //control height
                //use positional interpolating to weaken the vertical input

                var newPos = followCam.transform.position;
                // Height is handled apart from the follow, whichever branch ran, moving at most 3
                // units per second toward followHeight above the ball.
                newPos.y = Mathf.MoveTowards(newPos.y, ball.transform.position.y + followHeight, Time.deltaTime * 3);

                followCam.transform.position = newPos;
                _lastCamPos = newPos;
                
                
                var tilt = PhantomBlastInput.Axis;

                // Stored with followHeight already added, matching the ballPos used for next
                // step's direction.
                _lastBallPos = ballPos;
                
                //tilt camera around circle that goes straight through ball on y axis
                followCam.transform.LookAt(ball.transform);

                // Direction from the camera to the raised ball point; crossing it with up gives a
                // horizontal axis for pitching the camera about the ball.
                var xAngClamp = (ballPos - _lastCamPos).normalized;
                
                
                var oldY = _targetAngles.y;
                _targetAngles.y = maxTiltAngle * tilt.y;

                var tiltAxis = Vector3.Cross(xAngClamp, Vector3.up);
                
                
                // MoveTowards starts from last step's target, not from the applied angle, so the
                // new target is used unless the input changed by more than tiltAdjustmentSpeed *
                // deltaTime degrees in one step.
                var lerpY = Mathf.MoveTowards(oldY, _targetAngles.y, tiltAdjustmentSpeed * Time.deltaTime);
                followCam.transform.RotateAround(ballPos, tiltAxis, lerpY);

                var oldX = _targetAngles.x;
                
                _targetAngles.x = maxTiltAngle * tilt.x;

                var tilt2 = Mathf.MoveTowards(oldX, _targetAngles.x, tiltAdjustmentSpeed * Time.deltaTime);

                // Rolls the camera about its own forward axis by the x tilt angle.
                followCam.transform.Rotate(0, 0, tilt2);
            }
        }

        /// <summary>
        /// Restores the stored camera pose and graphics transforms and resets the saved ball and
        /// camera positions, so the next UpdateCamera does not treat the jump as ball motion.
        /// </summary>
        public void ResetCameraPosition()
        {
            followCam.transform.localPosition = _localCameraPosition;
            followCam.transform.localRotation = _localCameraRotation;
            
            _lastBallPos = ball.transform.position;
            _lastCamPos = followCam.transform.position;
            
            playerGFX.transform.localPosition = Vector3.zero;
            playerGFX.transform.localRotation = Quaternion.identity;
            
            playerRotateNode.transform.localRotation = Quaternion.identity;
        }
    }
}
