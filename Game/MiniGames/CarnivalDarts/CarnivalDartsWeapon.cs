/*
 * Moves the launcher sideways by touch drag or keyboard, keeps the ammo count, and loads and fires
 * darts taken from the manager's object pool. Initialize sets ammo from the game data and
 * subscribes to the manager's events. Gameplay start runs the first Reload, and each Fire starts
 * the next one. Reset clears the weapon's state and drops its subscriptions. Ammo is spent when a
 * dart is loaded, so CurrentAmmo counts darts not yet loaded, and IsLoadedOrLoading lets the
 * manager tell when no shot is left. OnAmmoUpdated passes each new count to listeners such as the
 * ammo panel.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
    public class CarnivalDartsWeapon : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Used as x = lower and y = upper limit for the weapon's x position on both input paths.
        /// </summary>
        [SerializeField] private Vector2 _xBounds = Vector2.zero;
        [SerializeField] private AnimationCurve _speedFalloff = null;
        [SerializeField] private CarnivalDartsProjectile _projectilePrefab = null;
        [SerializeField] private Transform _projectileParent = null;
        [SerializeField] private ParticleSystem _fireFX = null;
        [Header("Animation")]
        [SerializeField] private Animator _anim = null;

        [SerializeField] private float _xSpeed = 2.0f;
        [SerializeField] private float _preReloadWait = 0.5f;
        [SerializeField] private float _postReloadWait = 0.5f;

        /// <summary>
        /// Only set on the touch path; it holds the clamped point the weapon eases toward.
        /// </summary>
        private Vector3 _targetPosition = Vector3.zero;
        private int _currentAmmo;
        private CarnivalDartsProjectile _loadedProjectile = null;
        /// <summary>
        /// Set only after the post-reload wait, while _isLoading covers the time from dart spawn
        /// until then.
        /// </summary>
        private bool _isLoaded = false;
        private bool _isLoading = false;
        private bool _gameplayStarted = false;
        private bool _isDragging = false;
        /// <summary>
        /// Touch is a struct, so this is a copy that UpdateCurrentTouch refreshes each frame while
        /// the finger is down.
        /// </summary>
        private Touch _currentTouch;

        private const string ANIMCONTROLLER_TRIGGER_FIRE = "Fire";
        private const string ANIMCONTROLLER_TRIGGER_RESET = "Reset";
        private const string ANIMCONTROLLER_TRIGGER_LOAD = "Load";

        /// <summary>
        /// Raised with the new count after each load, ammo pickup and phantom hit.
        /// </summary>
        public System.Action<int> OnAmmoUpdated = null;
		#endregion

		#region Properties
        public Vector2 XBounds => _xBounds;
        public int CurrentAmmo => _currentAmmo;
        public bool IsLoadedOrLoading => _isLoaded || _isLoading;
        #endregion

        #region Public Methods
        public void Initialize()
        {
            // Subscribes to events with the manager, which unsubscribes on reset. Initialize must
            // run again after each reset.
            _currentAmmo = CarnivalDartsGameManager.data.startingAmmo;
            

            CarnivalDartsGameManager.instance.OnGameplayStarted += OnGameplayStarted;
            CarnivalDartsGameManager.instance.OnGameplayEnded += OnGameplayEnded;
            CarnivalDartsGameManager.instance.OnGameplayReset += Reset;
            CarnivalDartsGameManager.instance.OnAmmoCollected += OnAmmoCollected;
            CarnivalDartsGameManager.instance.OnPhantomReachedPlayer += OnPhantomReachedPlayer;
        }

        /// <summary>
        /// Does nothing unless a dart is loaded, so fire input during a reload is dropped.
        /// </summary>
        public void Fire()
        {
            if (_isLoaded)
            {
                CarnivalDartsAudio.PlayBowFire();
                _fireFX.Play(true);
                _anim.SetTrigger(ANIMCONTROLLER_TRIGGER_FIRE);

                _loadedProjectile.Fire();
                _loadedProjectile = null;
                _isLoaded = false;
                // Reload runs only after firing, gameplay start, or ammo collected while empty.
                // With no ammo, the weapon stays empty.
                GCR.instance.StartCoroutine(Reload());
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Does nothing if a dart is already loaded. Ammo is spent when the dart spawns, not when
        /// it is fired. With startingAmmo 3, the first load leaves CurrentAmmo at 2 with one dart
        /// ready to fire.
        /// </summary>
        private IEnumerator Reload()
        {
            if (!_isLoaded)
            {
                if (_currentAmmo > 0)
                {
                    // Ammo is checked again after the wait, since a phantom hit during the wait
                    // can empty it.
                    yield return new WaitForSeconds(_preReloadWait);

                    if (_currentAmmo <= 0)
                    {
                        CarnivalDartsGameManager.instance.ReportAmmoExpended();
                        yield break;
                    }

                    _isLoading = true;
                    _anim.SetTrigger(ANIMCONTROLLER_TRIGGER_LOAD);

                    // The dart flies along its own forward axis once Fire unparents it, so the
                    // 180° y rotation under _projectileParent sets the firing direction.
                    _loadedProjectile = CarnivalDartsGameManager.instance.ObjectPool.Spawn(_projectilePrefab.gameObject, transform.position, Quaternion.identity).GetComponent<CarnivalDartsProjectile>();
                    _loadedProjectile.transform.SetParent(_projectileParent);
                    _loadedProjectile.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
                    _loadedProjectile.transform.localPosition = new Vector3(0.0f, -0.13f, -0.72f);

                    _currentAmmo--;

                    OnAmmoUpdated?.Invoke(_currentAmmo);

                    yield return new WaitForSeconds(_postReloadWait);

                    _isLoaded = true;
                    _isLoading = false;
                }
                else
                {
                    CarnivalDartsGameManager.instance.ReportAmmoExpended();
                }
            }
        }
        #endregion

        /// <summary>
        /// Input is read only between the gameplay start and end events.
        /// </summary>
        private void Update()
        {
            if (_gameplayStarted)
            {
                // On mobile the weapon moves only by dragging, and this method fires nothing. On
                // standalone, Space fires and the horizontal axis moves the weapon.
                if (CorePlatformUtils.IsMobile)
                {
                    if (_isDragging)
                    {
                        UpdateCurrentTouch();
                    }
                    else
                    {
                        CheckForDragStart();
                    }

                    if (_isDragging)
                    {
                        // The depth is the camera-to-weapon z gap, so the touch maps onto the
                        // weapon's plane.
                        Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(_currentTouch.position.x, _currentTouch.position.y, Camera.main.transform.position.z - transform.position.z));
                        _targetPosition = new Vector3(worldPos.x, transform.position.y, transform.position.z);
                        _targetPosition.x = Mathf.Clamp(_targetPosition.x, _xBounds.x, _xBounds.y);

                        float dist = Vector3.Distance(transform.position, _targetPosition);
                        // The dead zone of 0.25 stops jitter. The speed curve is sampled at half
                        // the distance.
                        if (dist >= 0.25f)
                        {
                            // MoveTowards never overshoots the target. With a gap of 2, the speed
                            // curve is read at 1 and scales _xSpeed.
                            transform.position = Vector3.MoveTowards(transform.position, _targetPosition, _xSpeed * _speedFalloff.Evaluate(dist / 2.0f) * Time.deltaTime);
                        }
                    }
                }
                else if (CorePlatformUtils.IsStandalone)
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        Fire();
                    }

                    // The axis is negated, so right input moves the weapon toward negative x.
                    transform.position += Vector3.right * Input.GetAxis("Horizontal") * Time.deltaTime * -_xSpeed;
                    // Clamping after the move keeps the weapon inside _xBounds even at high frame
                    // times.
                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, _xBounds.x, _xBounds.y), transform.position.y, transform.position.z);
                }
            }
        }

        #region Event Hooks
        /// <summary>
        /// Physics.Raycast returns the nearest hit, so a touch whose ray meets another collider in
        /// front of the weapon does not start a drag. The first qualifying touch wins.
        /// </summary>
        private void CheckForDragStart()
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Debug.Log(Input.touches[i].phase.ToString());

                Ray ray = Camera.main.ScreenPointToRay(Input.touches[i].position);

                // A drag starts only when the touch ray hits the weapon's own collider.
                if (Physics.Raycast(ray, out RaycastHit hit) && hit.collider.gameObject == gameObject)
                {
                    _isDragging = true;
                    _currentTouch = Input.touches[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Tracks the drag finger by fingerId. An ended or cancelled phase stops the drag. If that
        /// finger is missing from the list, the drag stays on and the last position is kept.
        /// </summary>
        private void UpdateCurrentTouch()
        {
            for (int i = 0; i < Input.touches.Length; i++)
            {
                if (Input.touches[i].fingerId == _currentTouch.fingerId)
                {
                    if (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)
                    {
                        _isDragging = false;
                    }
                    else
                    {
                        _currentTouch = Input.touches[i];
                    }

                    return;
                }
            }
        }

        private void OnAmmoCollected(int inAmmoToAdd)
        {
            _currentAmmo += inAmmoToAdd;
            OnAmmoUpdated?.Invoke(_currentAmmo);

            // True only when ammo was zero before this pickup and no load is in progress. Then no
            // reload is pending, so one is started.
            if (_currentAmmo == inAmmoToAdd && !_isLoading)
            {
                GCR.instance.StartCoroutine(Reload());
            }
        }

        private void OnPhantomReachedPlayer()
        {
            // Clamped at zero, so the deduction never makes ammo negative.
            _currentAmmo = Mathf.Max(0, _currentAmmo - CarnivalDartsGameManager.data.phantomAttackAmmoDeduction);
            OnAmmoUpdated?.Invoke(_currentAmmo);
        }

        /// <summary>
        /// The start and end handlers each remove themselves, so each runs once per Initialize.
        /// Initialize adds them again before the next round.
        /// </summary>
        private void OnGameplayEnded()
        {
            _gameplayStarted = false;
            CarnivalDartsGameManager.instance.OnGameplayEnded -= OnGameplayEnded;
        }

        /// <summary>
        /// Starting the first Reload here means the weapon is empty until gameplay begins.
        /// </summary>
        private void OnGameplayStarted()
        {
            _gameplayStarted = true;
            GCR.instance.StartCoroutine(Reload());
            CarnivalDartsGameManager.instance.OnGameplayStarted -= OnGameplayStarted;
        }

        /// <summary>
        /// Ammo is set to zero here and refilled from startingAmmo by the next Initialize.
        /// OnGameplayStarted and OnGameplayEnded are not removed here because they remove
        /// themselves.
        /// </summary>
        private void Reset()
        {
            _gameplayStarted = false;
            transform.localPosition = new Vector3(0.0f, transform.localPosition.y, transform.localPosition.z);
            _currentAmmo = 0;
            _isLoaded = false;
            _loadedProjectile = null;
            // Clearing this drops every UI listener. The ammo panel must re-subscribe through
            // InitializeAmmoPanel after each reset.
            OnAmmoUpdated = null;

            CarnivalDartsGameManager.instance.OnGameplayReset -= Reset;
            CarnivalDartsGameManager.instance.OnAmmoCollected -= OnAmmoCollected;
            CarnivalDartsGameManager.instance.OnPhantomReachedPlayer -= OnPhantomReachedPlayer;
        }
		#endregion
	}
}
