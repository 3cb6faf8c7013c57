/*
 * An obstacle that drifts toward the player along X and can be swiped away or destroyed. Each
 * frame Update either seeks the player or runs the fling started by a swipe. LateUpdate turns
 * touches recorded through OnTouch into a swipe once a frame passes without a touch. A qualifying
 * swipe makes the rigidbody dynamic and launches it, and UpdateFling ends the fling with an
 * explosion. HitBySeed and OnHit skip the fling and explode at once. OnEnable restores position
 * and state, so an instance can be re-enabled and run again.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class Proto : MonoBehaviour
    {
        public GameObject protoGFX;
        public GameObject protoExplodeFX;

        public float maxSwipeAngle = 30.0f;
        public float flingTime = 2.0f;
        public float extraGravity = 2.0f;       // Even with Rigidbody gravity, the Proto can sometimes hang in the air and we want it to drop faster so you can see it's death

        [Header("Seek Movement")]
        public float attractionRange;           // If the Proto is this close in X, start seeking
        public float attractionSpeed;
        public AnimationCurve attractionCurve;
        public float minHeight;
        public float maxHeight;

        [Header("Fling Values")]
        public float minFlingPower;
        public float maxFlingPower;

        private PhantomRunGameManager _game;
        private PhantomRunPlayer _player;
        /// <summary>
        /// Once set, Update runs the fling path and HandleInput ignores touches; OnEnable clears
        /// it.
        /// </summary>
        private bool _swiped;
        /// <summary>
        /// Marks that seeking moved the object, so OnEnable puts it back at _startingLocalPos.
        /// </summary>
        private bool _seeked;
        private float _flingTimer;

        /// <summary>
        /// Random height chosen on enable, used as an offset above the ground for seeking and for
        /// the landing test during a fling.
        /// </summary>
        private float _originalHeight;
        private Vector3 _startSwipePos;
        private Vector3 _lastSwipePos;
        /// <summary>
        /// Touch buffering: OnTouch sets _touchedThisFrame and HandleInput shifts it into
        /// _touchedLastFrame. A frame without a touch after a touched one ends the swipe.
        /// </summary>
        private bool _touchedThisFrame;
        private bool _touchedLastFrame;
        private float _swipeTime;

        private Vector3 _startingLocalPos;
        /// <summary>
        /// Set by a swipe or by FlingDone, and cleared at the end of OnEnable.
        /// </summary>
        public bool flung = false;

        private Rigidbody _rigidbody;
        private Collider _collider;

        void OnEnable()
        {
            Vector3 newPos = transform.localPosition;
            // On the very first enable Start has not run, so _startingLocalPos, _rigidbody and
            // _collider are still unset; only the current position and the null-guarded steps
            // apply.
            if (_swiped || _seeked)
            {
                newPos = _startingLocalPos;
            }
            // The height is always re-randomized between minHeight and maxHeight, whatever the
            // restored position.
            newPos.y = Random.Range(minHeight, maxHeight);
            _originalHeight = newPos.y;
            transform.localPosition = newPos;

            transform.rotation = Quaternion.identity;

            if (_rigidbody)
            {
                _rigidbody.maxAngularVelocity = 15.0f;
            }

            // Called with false to reset physics without exploding. It sets flung, so the flung =
            // false at the end of this method must come after it.
            FlingDone(false);

            _swiped = false;
            _seeked = false;
            _touchedLastFrame = false;

            protoGFX.SetActive(true);
            protoExplodeFX.SetActive(false);

            if (_collider)
            {
                _collider.enabled = true;
            }

            flung = false;
        }

        /*================================================
        ================================================*/
        void Start()
        {
            _game = PhantomRunGameManager.instance;
            _player = _game.player;

            // Captured after OnEnable has already applied its random height; the Y stored here is
            // overwritten on every later enable anyway.
            _startingLocalPos = transform.localPosition;
            _collider = GetComponent<Collider>();
            _rigidbody = GetComponent<Rigidbody>();

            if (_rigidbody)
            {
                _rigidbody.maxAngularVelocity = 15.0f;
            }

            PhantomRunAudio.StartProtoLoop(transform.position);
        }

        /*================================================
        ================================================*/
        void Update()
        {
            float groundHeight = FindGroundHeight();

            if (_swiped)
            {
                UpdateFling(groundHeight);
            }
            else
            {
                UpdateSeek(groundHeight);
            }
        }

        /*================================================
        ================================================*/
        private void LateUpdate()
        {
            HandleInput();
        }

        /*================================================
        ================================================*/
        float FindGroundHeight()
        {
            Vector3 aRayOrigin = transform.position;
            // The ray starts 50 units above and runs 100 units down, so ground up to 50 units
            // below is found.
            aRayOrigin.y += 50.0f;

            int aMask = LayerMask.GetMask("MiniGame");
            float returnValue = 0;

            RaycastHit[] aHits = Physics.RaycastAll(aRayOrigin, -Vector3.up, 100, aMask);
            for (int i=0; i<aHits.Length; i++)
            {
                // Only hits tagged Ground on the MiniGame layer count, and the highest wins. Hits
                // at y 2.0 and 3.5 give 3.5; no hit gives 0.
                if (aHits[i].collider.gameObject.CompareTag("Ground"))
                {
                    returnValue = Mathf.Max(returnValue, aHits[i].point.y);
                }
            }
            return returnValue;
        }

        /*================================================
        ================================================*/
        void UpdateFling(float inGroundHeight)
        {
            // Nothing happens once the timer has run out, which includes after FlingDone zeroes
            // it.
            if (_flingTimer > 0.0f)
            {
                Vector3 aVelocity = _rigidbody.velocity;
                // Adds extraGravity per second on top of the rigidbody's own gravity.
                aVelocity.y -= extraGravity * Time.deltaTime;
                _rigidbody.velocity = aVelocity;

                _flingTimer -= Time.deltaTime;

                float groundHeight = inGroundHeight + _originalHeight;
                // The fling ends when the timer expires, or when the object is falling and has
                // come down to its original height above the ground.
                if (_flingTimer <= 0.0f ||
                    (aVelocity.y < 0 && transform.position.y <= groundHeight))
                {
                    FlingDone(true);
                }
            }
        }

        /*================================================
        ================================================*/
        void UpdateSeek(float inGroundHeight)
        {
            // Seeking stops while the tutorial pause is active or no player is set.
            if (_player && !_game.tutorialPause)
            {
                // We want to lerp toward the player's height and a set X based on an initial spawn height
                float distX = Mathf.Abs(transform.position.x - _player.transform.position.x);
                if (distX < attractionRange)
                {
                    // t runs from 0 at the edge of attractionRange to 1 at the player's X. For
                    // example, range 10 and distance 5 give t = 0.5.
                    float t = 1.0f - Mathf.Clamp01((float)distX / attractionRange);
                    // Speed is attractionSpeed * (1 + 2 * curve(t)): with attractionSpeed 2 and
                    // curve(0.5) = 0.5 it is 4, and it reaches three times the base speed when the
                    // curve is 1.
                    float moveSpeed = attractionSpeed + (attractionSpeed * 2) * attractionCurve.Evaluate(t);

                    Vector3 newPos = transform.position;
                    newPos.x -= moveSpeed * Time.deltaTime;
                    // Height is the ground plus a blend from the spawn offset toward the player's
                    // Y, using the same curve value.
                    newPos.y = inGroundHeight + Mathf.Lerp(_originalHeight, _player.transform.position.y, attractionCurve.Evaluate(t));
                    transform.position = newPos;

                    _seeked = true;
                }
            }
        }

        /*================================================
        ================================================*/
        void FlingDone(bool disableGFX)
        {
            // Physics is stopped and the rigidbody made kinematic without gravity only if it was
            // dynamic; an unflung object keeps its state.
            if (_rigidbody && !_rigidbody.isKinematic)
            {
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.angularVelocity = Vector3.zero;
                _rigidbody.isKinematic = true;
                _rigidbody.useGravity = false;
            }

            _flingTimer = 0;

            // With true, the model is swapped for the explosion effect, the death sound plays and
            // the loop sound stops.
            if (disableGFX)
            {
                if (protoGFX)
                {
                    protoGFX.SetActive(false);
                }
                if (protoExplodeFX)
                {
                    protoExplodeFX.SetActive(true);
                }
                PhantomRunAudio.PlayProtoDeath();
                PhantomRunAudio.StopProtoLoop();
            }

            flung = true;
        }

        /*================================================
        ================================================*/
        public void HitBySeed()
        {
            if (_collider)
            {
                _collider.enabled = false;
            }
            // Marking it swiped stops both seeking and swipe handling before the explosion.
            _swiped = true;
            FlingDone(true);
        }

        /*================================================
        ================================================*/
        private void HandleInput()
        {
            // This is a bit convoluted because we're not sure which gui elements will listen to OnTouch / OnSwipe so we buffer everything
            if (_swiped)
            {
                return;
            }

            // A touch seen this frame only carries the gesture forward; the swipe is measured on
            // the first frame after touching stops.
            if (_touchedThisFrame)
            {
                _touchedLastFrame = true;
                _touchedThisFrame = false;
            }
            else if (_touchedLastFrame)
            {
                // On current touch, save pos
                _lastSwipePos = Input.mousePosition;

                // On last touch case, calculate trajectory angle and velocity
                Vector3 aVec = _lastSwipePos - _startSwipePos;
                // The signed angle from screen-up: a swipe leaning right is positive and one
                // leaning left is negative, because the cross product with up points along +Z or
                // -Z.
                float anAngle = AngleSigned(aVec, Vector3.up, Vector3.forward);

                // Only swipes within maxSwipeAngle of straight up fling the object; any other
                // swipe is dropped, and the touch state is still cleared.
                if (anAngle >= -maxSwipeAngle &&
                    anAngle <= maxSwipeAngle)
                {
                    // Speed is swipe length as a fraction of screen height per second. For
                    // example, 300 px on a 1200 px screen over 0.25 s gives 0.25 / 0.25 = 1.0.
                    float speed = (aVec.magnitude / Screen.height) / _swipeTime;
                    OnSwiped(anAngle, speed);
                }

                _touchedLastFrame = false;
            }
        }

        /*================================================
        ================================================*/
        public void OnTouch(Vector3 inScreenPos)
        {
            _touchedThisFrame = true;
            // A touch that doesn't continue the previous frame's gesture starts a new one,
            // resetting the start point and elapsed time.
            if (!_touchedLastFrame)
            {
                _startSwipePos = inScreenPos;
                _swipeTime = 0;
            }

            _lastSwipePos = inScreenPos;
            _swipeTime += Time.deltaTime;
        }

        /*================================================
        ================================================*/
        public void OnSwiped(float inAngle, float inSwipeSpeed)
        {
            // Without a rigidbody the swipe is ignored entirely, and the collider stays on.
            if (_rigidbody == null)
            {
                return;
            }

            if (_collider)
            {
                _collider.enabled = false;
            }

            // normalize impact, force it to be nice. iPhone 4 was giving enormous speeds.
            // iPhone 5 might give us less of a range
            // iPhone 6 seemed to max at 2.5 or so..? cool.
            inSwipeSpeed = Mathf.Clamp01((inSwipeSpeed - 0.5f) / 2.5f);

            _rigidbody.isKinematic = false;
            _rigidbody.useGravity = true;

            // Make a direction based on an angle
            float anAngleZ = maxSwipeAngle / 180.0f;

            // The X component works out to inAngle / 180, so a 15 degree swipe gives about 0.083.
            // Y stays 1 and Z stays 0.15.
            Vector3 aDir = new Vector3(inAngle / maxSwipeAngle * anAngleZ, 1.0f, 0.15f);

            Vector3 fling = aDir * Mathf.Lerp(minFlingPower, maxFlingPower, inSwipeSpeed);
            float playerSpeed = 0;
            // Outside the tutorial pause, half the mover's speed is added to X.
            if (!_game.tutorialPause)
            {
                playerSpeed = _game.gameMover.speed * 0.5f;
            }
            fling.x += playerSpeed;
            _rigidbody.velocity = fling;

            // Fling it with some spin since it does look better
            Vector3 angVel = Vector3.right;

            // Spin is mainly about X, with Y and Z tilted opposite to the swipe side: at
            // +maxSwipeAngle both are -0.5.
            float angYZ = -inAngle / maxSwipeAngle * 0.5f;

            angVel.z = angYZ;
            angVel.y = angYZ;

            _rigidbody.angularVelocity = angVel * maxFlingPower;    // Yeah, yeah, use maxFlingPower for no reason. Just means you need to change one value to change everything

            // A faster swipe flies longer: with flingTime 2 the timer runs from 1.5 s at speed 0
            // up to 2 s at speed 1.
            _flingTimer = Mathf.Lerp(flingTime * 0.75f, flingTime, inSwipeSpeed);
            PhantomRunAudio.PlayProtoFlick();
            _swiped = true;
            flung = true;
        }

        /*================================================
        ================================================*/
        public void OnHit()
        {
            if (_collider)
            {
                _collider.enabled = false;
            }
            // Same effect as HitBySeed.
            _swiped = true;
            FlingDone(true);
        }

        /*================================================*/
        float AngleSigned(Vector3 inVector1, Vector3 inVector2, Vector3 inNormal)
        {
            // Unity's Mathf.Sign returns 1 for zero, so parallel or zero vectors give a
            // non-negative angle.
            float angle = Vector3.Angle(inVector1, inVector2);
            float sign = Mathf.Sign(Vector3.Dot(Vector3.Cross(inVector1, inVector2), inNormal));
            return angle * sign;
        }
    }
}
