/*
 * Aims and fires gems, and keeps a two-gem colour preview. Each frame, holding the mouse while the
 * pointer is off the UI sets a target angle from the pointer direction, clamped to
 * ±maxLaunchAngle, and the launcher turns toward it at launcherRotateSpeed. Otherwise a horizontal
 * axis drives it toward one limit at keyboard speed. PrepLauncher creates the loaded gem in
 * gemPreview1's colour and shifts the preview colours along. Launch fires that gem along the
 * launcher's up vector, and Clear destroys it if it was never fired; Launch returns null unless
 * PrepLauncher ran since the last launch.
 */
using DG.Tweening;
using UnityEngine;

namespace MiniGames.GemBreaker
{
    public class GemLauncher : MonoBehaviour
    {
        public GemBreakerGem gemPrefab;
        public GemLauncherTrajectory trajectory;
        public CoreAudioSource clickSound;
        /// <summary>
        /// Amount that the rotation's quaternion z component must change in total before a click
        /// plays; this is not measured in degrees.
        /// </summary>
        public float clickSoundMovementInterval = 0.5f;
        public bool useTrajectory = true;
        /// <summary>
        /// gemPreview1 holds the colour of the next gem to be loaded, and gemPreview2 holds the
        /// colour after that, as PrepLauncher passes colours from 2 to 1.
        /// </summary>
        public GemBreakerGem gemPreview1;
        public GemBreakerGem gemPreview2;
        public AnimationCurve previewToLauncherYCurve;
        public Animator launcherBaseAnimator;

        private GemBreakerGame _game;
        private GemBreakerGem _nextGem;
        /// <summary>
        /// Both are Z rotations in degrees: _targetAngle is where input points, and _lastAngle is
        /// the applied angle that chases it.
        /// </summary>
        private float _targetAngle;
        private float _lastAngle;
        private float _clickSoundMovementCur;
        private float _clickSoundRotationPrev;

        private const float tweenTime = 0.25f;

        /// <summary>
        /// Set while the horizontal axis steers and cleared by each Launch.
        /// </summary>
        private bool _hasUsedKeyboardInput = false;
        public bool HasUsedKeyboardInput { get { return _hasUsedKeyboardInput; } }

        void Start()
        {
            _game = MiniGameBase<GemBreakerGame, GemBreakerData>.instance;
            _clickSoundMovementCur = 0.0f;
        }

        void Update()
        {
            // Steering by pointer is allowed only when the UI camera's hovered object is the
            // fall-through object, so presses on widgets are ignored.
            bool allowTouch = (UICamera.hoveredObject == UICamera.fallThrough);
            if (_game && _game.gameCamera && Input.GetMouseButton(0) && allowTouch)
            {
                Vector3 screenPos = Input.mousePosition;
                // The depth is the negated camera local z, e.g. a camera at local z -10 projects
                // the pointer 10 units in front of it.
                screenPos.z = -_game.gameCamera.transform.localPosition.z;
                Vector3 worldPos  = _game.gameCamera.ScreenToWorldPoint(screenPos);
                Vector3 direction = worldPos - transform.position;
                // Vector3.Angle is unsigned (0 to 180), so a pointer to the right is made
                // negative; a pointer 45° right of up gives -45.
                _targetAngle = Vector3.Angle(Vector3.up, direction);
                if (direction.x > 0) {
                    _targetAngle *= -1;
                }

                float maxLaunchAngle = MiniGameBase<GemBreakerGame, GemBreakerData>.data.maxLaunchAngle;
                _targetAngle = Mathf.Clamp(_targetAngle, -maxLaunchAngle, maxLaunchAngle);

                // On the press frame the angle snaps to the target, so the launcher starts where
                // the player pressed instead of sweeping there.
                if (Input.GetMouseButtonDown(0)) {
                    _lastAngle = _targetAngle;
                }


                // Below the launcher the target still updates, but the rotation and animator hold.
                if (direction.y > 0)
                {
                    _lastAngle = Mathf.MoveTowardsAngle(_lastAngle, _targetAngle, MiniGameBase<GemBreakerGame, GemBreakerData>.data.launcherRotateSpeed * Time.deltaTime);
                    transform.localRotation = Quaternion.Euler (0.0f, 0.0f, _lastAngle);
                    // Maps the angle to 0..1: -max (right) gives 0, 0 gives 0.5, and +max (left)
                    // gives 1.
                    float lateralValue = Mathf.InverseLerp(-maxLaunchAngle, maxLaunchAngle, _lastAngle);
                    if (launcherBaseAnimator)
                    {
                        launcherBaseAnimator.SetFloat("LeftRight", lateralValue);
                    }
                }

                // Click sounds follow pointer steering only, not keyboard steering.
                UpdateClickSound();
            }
            else if (_game && _game.gameCamera && Input.GetAxisRaw("Horizontal") != 0)	
            {
                _hasUsedKeyboardInput = true;

                //Moving the launcher with the keyboard.
                float horizontalInput = Input.GetAxis("Horizontal");
                // Steers toward a limit, so the launcher keeps turning until the key is released.
                // Left (negative) gives +max, and a smoothed value of exactly 0 gives -max.
                _targetAngle = (horizontalInput < 0) ? (MiniGameBase<GemBreakerGame, GemBreakerData>.data.maxLaunchAngle) : (-MiniGameBase<GemBreakerGame, GemBreakerData>.data.maxLaunchAngle);
                
                _lastAngle = Mathf.MoveTowardsAngle(_lastAngle, _targetAngle, MiniGameBase<GemBreakerGame, GemBreakerData>.data.keyboardLauncherRotateSpeed * Time.deltaTime);
                transform.localRotation = Quaternion.Euler (0.0f, 0.0f, _lastAngle);
                float lateralValue = Mathf.InverseLerp(-MiniGameBase<GemBreakerGame, GemBreakerData>.data.maxLaunchAngle, MiniGameBase<GemBreakerGame, GemBreakerData>.data.maxLaunchAngle, _lastAngle);
                if (launcherBaseAnimator)
                {
                    launcherBaseAnimator.SetFloat("LeftRight", lateralValue);
                }
            }

            // Stored every frame, so UpdateClickSound compares against the previous frame's value.
            _clickSoundRotationPrev = transform.rotation.z;

        }

        void UpdateClickSound()
        {
            if (clickSound != null)
            {
                if (transform.rotation.z != _clickSoundRotationPrev)
                {
                    // For a rotation θ about Z, z equals sin(θ/2) when the parent is unrotated, so
                    // turning from 0 to 60° adds 0.5, which is one click at the default interval.
                    _clickSoundMovementCur += Mathf.Abs(_clickSoundRotationPrev - transform.rotation.z);

                    if (_clickSoundMovementCur >= clickSoundMovementInterval)
                    {
                        CoreAudioManager.PlaySound(clickSound);
                        // Reset to zero, so any overshoot past the interval is dropped.
                        _clickSoundMovementCur = 0.0f;
                    }
                }
            }
        }

        public GemBreakerGem Launch()
        {
            _hasUsedKeyboardInput = false;
            var returned = _nextGem;

            if (_nextGem)
            {
                _nextGem.transform.parent = null;
                // Speed comes from the game data, and the direction comes from the launcher's
                // current aim.
                Vector3 velocity = transform.up * MiniGameBase<GemBreakerGame, GemBreakerData>.data.launchSpeed;
                _nextGem.Launch(velocity);
                GemBreakerAudio.PlayGemLaunched();

                // Cleared, so a second Launch without PrepLauncher returns null and fires nothing.
                _nextGem = null;
            }

            return returned;
        }

        public void ShowTrajectory()
        {
            if (useTrajectory)
            {
                if (trajectory != null) trajectory.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unlike ShowTrajectory, this ignores useTrajectory, so hiding always works.
        /// </summary>
        public void HideTrajectory()
        {
            if (trajectory)
            {
                trajectory.gameObject.SetActive(false);
            }
        }

        public void PrepLauncher()
        {
            // Must come before gemPreview1 is recoloured, because CreateGem copies gemPreview1's
            // current colour.
            _nextGem = CreateGem();


            // From() moves the gem from gemPreview1's position to the launcher over 0.375 s. X and
            // Z use OutSine, and Y uses the curve to bend the path.
            _nextGem.transform.DOMoveX(gemPreview1.transform.position.x, 0.375f).From().SetEase(Ease.OutSine);
            _nextGem.transform.DOMoveZ(gemPreview1.transform.position.z, 0.375f).From().SetEase(Ease.OutSine);
            _nextGem.transform.DOMoveY(gemPreview1.transform.position.y, 0.375f).From().SetEase(previewToLauncherYCurve);
            _nextGem.PrepareForLaunch();

            gemPreview1.SetColor(gemPreview2.gemColor);
            gemPreview2.SetRandomColorForLaunch();


            // Kills running tweens, including the endless bob from the previous call, before the
            // positions are reset.
            gemPreview1.transform.DOKill();
            gemPreview2.transform.DOKill();
            gemPreview1.transform.localPosition = Vector3.up;
            gemPreview1.transform.localScale = gemPreview2.transform.localScale;
            // gemPreview1 slides from gemPreview2's current local y up to 1, and grows from
            // gemPreview2's scale to 1.
            gemPreview1.transform.DOLocalMoveY(gemPreview2.transform.localPosition.y, tweenTime).From().SetEase(Ease.OutSine);
            gemPreview1.transform.DOScale(1f, tweenTime).SetEase(Ease.OutSine);
            // After the slide it bobs between y 1 and 0.9 forever (loops -1, yoyo) until the next
            // DOKill.
            gemPreview1.transform.DOLocalMoveY(0.9f, 1f).SetEase(Ease.InOutSine).SetDelay(tweenTime).SetLoops(-1, LoopType.Yoyo);
            gemPreview2.transform.localPosition = Vector3.zero;
            // gemPreview2 rises from -0.9 to its slot at 0.
            gemPreview2.transform.DOLocalMoveY(-0.9f, tweenTime).From().SetEase(Ease.OutSine);
        }

        public void Clear()
        {
            if (_nextGem) Destroy(_nextGem.gameObject);
            _nextGem = null;
        }

        GemBreakerGem CreateGem()
        {
            GemBreakerGem newGem = Instantiate(gemPrefab) as GemBreakerGem;
            if (newGem)
            {
                newGem.transform.position = transform.position;
                newGem.SetColor(gemPreview1.gemColor);
            }
            return newGem;
        }

        public void SetupPreview(int allowedColors)
        {
            gemPreview1.allowedColors = allowedColors;
            gemPreview2.allowedColors = allowedColors;

            // The first gem from PrepLauncher takes gemPreview1's colour, so it comes from this
            // colour set.
            gemPreview1.SetRandomColorForLaunch();
            gemPreview2.SetRandomColorForLaunch();
        }
    }
}
