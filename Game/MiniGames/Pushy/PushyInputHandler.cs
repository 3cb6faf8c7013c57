/*
 * Drives one player avatar in the pushing mini-game, steered either by the local mouse or by
 * positions received over the network. Each LateUpdate, an obstacle that PushyObstacle has set as
 * this avatar's pusher carries it left while the avatar is at a smaller x than the obstacle. After
 * that, the local mover walks toward the point where the mouse ray meets a horizontal plane, and
 * the networked mover walks toward the last received position. Local positions are sent at most
 * once per networkUpdateDelay while the mouse is held. Crossing the game's fall edge starts the
 * fall coroutine, which ends by deactivating the object until reset reactivates it. Init has to
 * run before Start and the first LateUpdate, because Start reads the mover type and LateUpdate
 * uses the references Init sets.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MiniGames.Pushy
{
    public class PushyInputHandler : MonoBehaviour
    {
        public GameObject splashFX;
        /// <summary>
        /// Cached in Init; PushyObstacle reads it for its distance checks against this avatar.
        /// </summary>
        [HideInInspector] public Transform mTransform;
        public Transform localHighlight;
        /// <summary>
        /// A networked avatar past the fall edge only starts falling once this is set, or in fake
        /// server mode; reset clears it.
        /// </summary>
        public bool opponentFell;

        private PushyGameManager _game;
        private Plane _intersectPlane;
        private EMoverType _moverType;
        public float moveSpeed = 1.0f;
        public float turnSpeed = 1.0f;
        public float distanceMovedInterval = 0.25f;
        public float fallTime = 1.0f;
        public float networkUpdateDelay = 0.25f;
        public float fallSpeed = 4.5f;
        private float _frameTime;
        /// <summary>
        /// Only the local mover sets this, in move; it is passed to the game's fall-edge test.
        /// </summary>
        private float _positionFromBottomEdge;
        /// <summary>
        /// Decaying measure of recent movement, kept between 0 and 1, that drives the run
        /// animation; a nonzero value means StopMoving has not run yet.
        /// </summary>
        private float _distanceMoved;
        /// <summary>
        /// Countdown to the next allowed position send, refilled from networkUpdateDelay.
        /// </summary>
        private float _networkUpdateDelay;
        private float _fallSpeed;
        /// <summary>
        /// Length of each of the two fall phases, half of fallTime.
        /// </summary>
        private float _waitTime;
        private float _speedAdjust;
        private bool _falling;
        private ActorMesh _actor;

        private Vector3 _dir;
        private Vector3 _lastPos;
        private Vector3 _lastNetworkPosition;
        private Vector3 _hitPoint;
        private Vector3 _lastPosition;
        private Vector3 _newPos;
        private Vector3 _dirToPusher;

        /// <summary>
        /// Lerping euler angles from a start y above 90 toward 270 turns one way, and from a start
        /// y of 90 or below toward -90 turns the other way, e.g. 180 goes to 270 and 0 goes to -90.
        /// </summary>
        private Vector3 _clockwise = new Vector3(0, 270, 0);
        private Vector3 _counterClockwise = new Vector3(0, -90, 0);
        /// <summary>
        /// Set each frame by a nearby obstacle and cleared at the end of LateUpdate here, so it
        /// stays non-null only while an obstacle keeps setting it.
        /// </summary>
        [HideInInspector] public PushyObstacle pusher;
        private Ray _ray;

        public enum EMoverType
        {
            LOCAL,
            NETWORKED
        }

        
        private void Start()
        {
            // Only the local mover raycasts the mouse, against a horizontal plane at height 0.838.
            if (_moverType == EMoverType.LOCAL)
                _intersectPlane = new Plane(Vector3.up, new Vector3(0, 0.838f, 0));

            _waitTime = fallTime / 2;
        }

        /// <summary>
        /// Links the avatar to its actor mesh, the running game instance and its own transform, and
        /// clears any pusher.
        /// </summary>
        public void Init(EMoverType inMoverType, Transform inTrans)
        {
            _actor = inTrans.GetComponentInChildren<ActorMesh>();

            _game = MiniGameBase<PushyGameManager, PushyGameData>.instance;

            _moverType = inMoverType;

            if (_moverType == EMoverType.NETWORKED)
            {
                // The highlight marks the local player, so a networked avatar hides it.
                localHighlight.gameObject.SetActive(false);
            }

            mTransform = transform;
            pusher = null;
        }

        public void reset(Vector3 inMyStartPosition)
        {
            // The fall coroutine ends by deactivating the object, so a fallen avatar has to be
            // switched back on here.
            if (_falling)
                gameObject.SetActive(true);
            _falling = false;
            opponentFell = false;
            _fallSpeed = fallSpeed;
            mTransform.localPosition = Vector3.zero;
            // Matching the network target to the start position keeps a networked mover from
            // walking back to an old target.
            _lastNetworkPosition = mTransform.position = inMyStartPosition;

            mTransform.eulerAngles = new Vector3(0, 180, 0);
            _networkUpdateDelay = networkUpdateDelay;
        }

        /// <summary>
        /// Zeroes the movement measure and the animation speed; with inSendPosition the current
        /// position is recorded and sent so the remote copy stops in the same place.
        /// </summary>
        public void StopMoving(bool inSendPosition)
        {
            _distanceMoved = 0;
            SetAnimationSpeed(0);

            if (inSendPosition)
            {
                _lastNetworkPosition = mTransform.position;
                SendPosition();
            }
        }
        
        /// <summary>
        /// Runs in two phases of _waitTime each. In the first, the avatar slides along +x with
        /// growing speed while it turns to the end rotation. In the second, after the splash and
        /// with half the speed, it keeps sliding along +x, sinks at 3 units per second, and speeds
        /// up three times as fast. Movement uses _game.dTime, but phase progress uses
        /// Time.deltaTime, e.g. fallTime 1 gives two 0.5 s phases.
        /// </summary>
        private IEnumerator fall()
        {
            var  startRotation = mTransform.localEulerAngles;
            var  endRotation = startRotation.y > 90 ? _clockwise : _counterClockwise;
            
            SetAnimationSpeed(0);
            _actor.PlayAnim("Minigame_Hit", true);

            float f = 0;
            while (f < 1)
            {
                mTransform.position += new Vector3(_fallSpeed * _game.dTime, 0, 0);
                mTransform.localEulerAngles = Vector3.Lerp(startRotation  , endRotation, f);
                _fallSpeed += _game.dTime;
                
                yield return null;
                f += Time.deltaTime / _waitTime;
            }

            var splash = Instantiate(splashFX, mTransform.position, mTransform.rotation);
            Destroy(splash, 2.0f);
            
            _fallSpeed *= 0.5f;
            
            
            
            f = 0;
            while (f < 1)
            {
                mTransform.position += new Vector3(_fallSpeed * _game.dTime, -3.0f * _game.dTime, 0);
                _fallSpeed += _game.dTime * 3.0f;
                yield return null;
                f += Time.deltaTime / _waitTime;
            }
                
            yield return null;
            gameObject.SetActive(false);
            
        }

        /// <summary>
        /// Sends x and z with at most two decimals in invariant culture, so the separator is always
        /// a dot, e.g. 3.14159 becomes "3.14" and 2.5 becomes "2.5".
        /// </summary>
        private void SendPosition()
        {
            if (!NetworkManager.IsFakeServerMode)
            {
                MinigameXtHandler.SendMessage(_game.miniGameID, "move",
                    _lastNetworkPosition.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture),
                    _lastNetworkPosition.z.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public void SetAnimationSpeed(float inSpeed)
        {
            _actor.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, inSpeed);
        }
        
        /// <summary>
        /// Stores the opponent's reported position; LateUpdate then walks the networked avatar
        /// toward it through move.
        /// </summary>
        public void OpponentGoHere(Vector3 inWhere)
        {
            _networkUpdateDelay = networkUpdateDelay;
            
            _lastNetworkPosition = inWhere;
        }

        private void LateUpdate()
        {
            // The && binds tighter than ||, so the method returns while falling or when the state
            // is neither running nor halting.
            if (_falling || _game.gameState != PushyGameManager.EgameState.gameRunning && _game.gameState != PushyGameManager.EgameState.halting)
                return;

            // While the avatar is at a smaller x than its pusher, it is carried left at the
            // pusher's speed. A networked target is shifted by the same amount so move does not
            // pull the avatar back.
            if (pusher && mTransform.position.x < pusher.mTransform.position.x)
            {
                mTransform.position += Vector3.left * pusher.speed * Time.deltaTime;
                if (_moverType == EMoverType.NETWORKED)
                    _lastNetworkPosition += Vector3.left * pusher.speed * Time.deltaTime;
                PushyAudio.PlaySlideLP();
            }
            else
            {
                PushyAudio.StopSlideLP();
            }

            // During halting the local player can no longer steer but can still be pushed; the
            // networked avatar keeps following its target in both states.
            if (_moverType == EMoverType.LOCAL && _game.gameState == PushyGameManager.EgameState.gameRunning)
                HandlePlayerInput();
            else if (_moverType == EMoverType.NETWORKED)
                move(_lastNetworkPosition);

            if (_falling == false) // could be falling now if we hit something
            {
                if (_game.PastFallEdge(mTransform.position.x, _positionFromBottomEdge))
                {
                    // The local player falls at once, reports a position 5 units lower in x than
                    // where it stands, and tells the game. Marking the pusher makes that obstacle
                    // keep moving while the game halts.
                    if (_moverType == EMoverType.LOCAL)
                    {
                        _falling = true;
                        StartCoroutine(fall());
                        _lastNetworkPosition = mTransform.position;
                        _lastNetworkPosition.x -= 5.0f;
                        SendPosition();
                        _game.SomeoneFell(true);
                        if (pusher)
                            pusher.isPusher = true;
                    }
                    else
                    {
                        // The networked copy waits at the edge until opponentFell is set, unless
                        // in fake server mode.
                        if (opponentFell || NetworkManager.IsFakeServerMode)
                        {
                            _falling = true;
                            StartCoroutine(fall());
                            _game.SomeoneFell(false);
                            if (pusher)
                                pusher.isPusher = true;
                        }
                    }
                }
            }
            
            pusher = null; // just in case
        }

        /// <summary>
        /// Gives +1 when the target lies to the right of forward seen from above, or when the two
        /// are parallel, and -1 when it lies to the left. For example, Cross(forward, right).y is
        /// 1.
        /// </summary>
        private float getAngleSign(Vector3 inForwardDir, Vector3 inTargetDir)
        {
            return Vector3.Cross(inForwardDir, inTargetDir).y < 0 ? -1 : 1;
        }

        /// <summary>
        /// Does nothing but stop within 0.1 units of the target. Otherwise it steps at moveSpeed
        /// per second in the xz plane and turns by up to turnSpeed degrees per second. StopMoving
        /// is called without sending, so a networked avatar reaching its target sends nothing.
        /// </summary>
        private void move(Vector3 inMoveTo)
        {
            if (Vector3.Distance(inMoveTo, mTransform.position) > 0.1f)
            {
                _dir = inMoveTo - mTransform.position;
                inMoveTo.y = _dir.y = 0; // we only want movement in two dimensions

                _lastPosition = mTransform.position;

                _newPos = _lastPosition + (_dir.normalized * moveSpeed * Time.deltaTime);

                mTransform.rotation = Quaternion.RotateTowards(mTransform.rotation,
                    Quaternion.LookRotation(inMoveTo - mTransform.position), turnSpeed * Time.deltaTime);

                if (_moverType == EMoverType.LOCAL && pusher)
                {
                    // collideDistance is compared with a squared distance. Near the pusher, the
                    // step is turned 70 degrees away from the pusher's side and scaled by the
                    // angle to it over 90, clamped to 1. Heading straight at it gives no movement,
                    // and at 45 degrees the step is half length.
                    if ((_newPos - pusher.mTransform.position).sqrMagnitude < pusher.collideDistance)
                    {
                        _dirToPusher = (pusher.mTransform.position - _newPos);

                        float angleDiffer = Mathf.Lerp(0.0f, 1.0f, (Vector3.Angle(_dir, _dirToPusher) / 90.0f));
                        if (getAngleSign(_dir, _dirToPusher) < 0)
                        {
                            _newPos = _lastPosition + ((Quaternion.Euler(0, 70.0f, 0) * _dir).normalized *
                                                       moveSpeed * Time.deltaTime * angleDiffer);
                        }
                        else
                        {
                            _newPos = _lastPosition + ((Quaternion.Euler(0, -70.0f, 0) * _dir).normalized *
                                                       moveSpeed * Time.deltaTime * angleDiffer);
                        }

                        // If the deflected step is not open space, the avatar stays where it was.
                        if (_game.obstacleManager.inOpenSpace(_newPos, pusher) == false)
                        {
                            _newPos = _lastPosition;
                        }
                    }
                }

                if (_moverType == EMoverType.LOCAL)
                {
                    // The local avatar is kept between the z borders, and its x is capped at the
                    // right edge for its row.
                    _newPos.z = Mathf.Clamp(_newPos.z, _game.zBottomBorder, _game.zTopBorder);
                    _positionFromBottomEdge = _game.getPositionFromBottomEdge(_newPos.z);
                    // we need more precision in the game than over the wire, so send the next input x pos we'll need to fall
                    _newPos.x = Mathf.Min(_newPos.x,
                        _game.GetEdge(_positionFromBottomEdge, _game.xTopRight, _game.xBottomRight));
                }
                mTransform.position = _newPos;

                // Each frame the measure loses deltaTime/distanceMovedInterval of itself and gains
                // the distance just moved. For example, with an interval of 0.25 and a deltaTime
                // of 0.02, it decays by 8% per frame; the animation speed then runs from 0 to 1.5.
                _distanceMoved -= (_distanceMoved * Time.deltaTime) / distanceMovedInterval;
                _distanceMoved += Vector3.Distance(mTransform.position, _lastPosition);
                _distanceMoved = Mathf.Clamp01(_distanceMoved);
                SetAnimationSpeed(_distanceMoved * 1.5f);
            }
            else
            {
                if (_distanceMoved != 0)
                    StopMoving(false);
            }
        }

        /// <summary>
        /// While the button is held and the ray hits the plane, the avatar walks to the hit point
        /// unless it is within 1 unit of it. The send countdown only runs in that case, and a
        /// position is sent only if it changed since the last send. Letting go, or being close
        /// enough, stops the avatar and sends its position.
        /// </summary>
        private void HandlePlayerInput()
        {
            if (Input.GetMouseButton(0))
            {
                _ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                if (_intersectPlane.Raycast(_ray, out var distance))
                {
                    _networkUpdateDelay -= Time.deltaTime;
                    _hitPoint = _ray.GetPoint(distance);
                    if (Vector3.Distance(_hitPoint, mTransform.position) > 1.0f)
                    {
                        move(_hitPoint);
                        
                        if (_networkUpdateDelay <= 0.0f)
                        {
                            _networkUpdateDelay = networkUpdateDelay;
                            if (mTransform.position != _lastNetworkPosition)
                            {
                                _lastNetworkPosition = mTransform.position;
                                SendPosition();
                            }
                        }
                    }
                    else
                    {
                        if (_distanceMoved != 0)
                            StopMoving(true);
                    }
                }
     
             }
            else
            {
                if (_distanceMoved != 0)
                    StopMoving(true);
            }
        }
    }
    
}
