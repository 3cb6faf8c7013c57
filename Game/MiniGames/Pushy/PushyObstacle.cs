/*
 * Configures a pooled obstacle through init as small, large or prize, and moves it left along x
 * each frame; DoDive turns it into the diving type for the rest of its life. Small and large
 * obstacles move while the game runs, trade speeds with the obstacle ahead when they close on it,
 * and in LateUpdate set themselves as the pusher of either player in range, which
 * PushyInputHandler uses to shove that player. Once the game halts, an obstacle marked isPusher
 * keeps moving while the others play a final animation. Diving obstacles move and sink until past
 * the remove edge, then return to the pool or are destroyed; prizes wait for a player to touch
 * them.
 */
using UnityEngine;

namespace MiniGames.Pushy
{
    public class PushyObstacle : MonoBehaviour
    {
        /// <summary>
        /// Four visual variants, each with its own colour table; init activates exactly one for
        /// small and large obstacles.
        /// </summary>
        public Animator snorkleObstacle;
        public AccessoryColors[] snorkleColors;
        public Animator beachBallObstacle;
        public AccessoryColors[] beachBallColors;
        public Animator tubeObstacle;
        public AccessoryColors[] tubeColors;
        public Animator heavyObstacle;
        public AccessoryColors[] heavyShortsColors;
        
        public GameObject prize;
        public GameObject prizeFX;
               
        public float speed;
        /// <summary>
        /// Row coordinate passed to the game's edge functions for the on-screen and removal checks.
        /// </summary>
        [HideInInspector] public float positionFromBottomEdge;
        public float minSpeed = 3.0f;
        public float maxSpeed = 4.5f;
        public float largeScale = 2.4f;
        public float playerCollideDistance = 0.5f;
        /// <summary>
        /// Compared against squared distances, so it works as a squared radius. A small obstacle
        /// uses playerCollideDistance, e.g. 0.5, which is about 0.71 units; a large one uses 2.4 ×
        /// 0.5 = 1.2, which is about 1.1 units.
        /// </summary>
        [HideInInspector] public float collideDistance;
        [HideInInspector] public Transform mTransform;
        [HideInInspector] public Animator mAnimator;
        public string mName;
        public int prizeAmount;

        /// <summary>
        /// Set when a player falls while this obstacle is pushing them, so that it keeps moving
        /// during halting; init and DoDive clear it.
        /// </summary>
        [HideInInspector] public bool isPusher;
        
        /// <summary>
        /// The first init caches references, the base scale and the renderers of every variant.
        /// </summary>
        private bool _initialInitNeeded = true;
        /// <summary>
        /// Makes the final animation trigger only once per halt.
        /// </summary>
        private bool _phantomFailed;
        private bool _onScreen;
        private float _fallTime;
        /// <summary>
        /// Dive sink step per frame, which is not scaled by time, followed by the hang time in
        /// seconds before sinking and the sink limit in y.
        /// </summary>
        private float _diveSpeed = -0.03f;
        private float _diveHangTime = 0.25f;
        private float _diveDepth = -0.5f;
        
        private float _currentDiveHangTime;

        private PushyInputHandler _player;
        private PushyInputHandler _opponent;
        private PushyObstacle _forwardObstacle;
        private PushyGameManager _game;

        private Vector3 _baseScale;
        private Vector3 _dive;

        private Renderer[] _snorkleRenderer;
        private Renderer[] _beachBallRenderer;
        private Renderer[] _tubeRenderer;
        private Renderer[] _heavyRenderer;
        private Renderer[] _currentRenderer;
        private AccessoryColors _currentColors;
        private Material[] _materials;

        public enum EObstacleType
        {
            DIVING,
            SMALL,
            LARGE,
            PRIZE
        }
        public EObstacleType obstacleType { get; set; }


        /// <summary>
        /// Three colours written into the three colour channels of the accessory shader.
        /// </summary>
        [System.Serializable] public struct AccessoryColors
        {
            public Color redColor;
            public Color greenColor;
            public Color blueColor;
        }
        
        /// <summary>
        /// Re-runs on every reuse from the pool: it hides every variant and the prize, clears the
        /// flags and scale, then sets speed, radius, variant and colours for the requested type.
        /// </summary>
        public void init(EObstacleType inType, float inPositionFromBottomEdge = 0, PushyObstacle inForwardObstacle = null)
        {
            if (_initialInitNeeded)
            {
                _initialInitNeeded = false;
                mTransform = transform;
                _game = MiniGameBase<PushyGameManager, PushyGameData>.instance;
                _player = _game.localPlayer;
                _opponent = _game.otherPlayer;
                _baseScale = mTransform.localScale;
                
                // Each variant is switched on before its renderers are collected, because
                // GetComponentsInChildren skips inactive objects by default; all of them are
                // switched off again just below.
                snorkleObstacle.gameObject.SetActive(true);
                _snorkleRenderer = snorkleObstacle.GetComponentsInChildren<Renderer>();
                beachBallObstacle.gameObject.SetActive(true);
                _beachBallRenderer = beachBallObstacle.GetComponentsInChildren<Renderer>();
                tubeObstacle.gameObject.SetActive(true);
                _tubeRenderer = tubeObstacle.GetComponentsInChildren<Renderer>();
                heavyObstacle.gameObject.SetActive(true);
                _heavyRenderer = heavyObstacle.GetComponentsInChildren<Renderer>();
            }

            snorkleObstacle.gameObject.SetActive(false);
            beachBallObstacle.gameObject.SetActive(false);
            tubeObstacle.gameObject.SetActive(false);
            heavyObstacle.gameObject.SetActive(false);
            prize.SetActive(false);
            _onScreen = _phantomFailed = isPusher = false;

            _forwardObstacle = inForwardObstacle;
            obstacleType = inType;
            positionFromBottomEdge = inPositionFromBottomEdge;
            // Restored first because a large obstacle enlarges the scale.
            mTransform.localScale = _baseScale;
            if (obstacleType == EObstacleType.LARGE)
            {
                mTransform.localScale = _baseScale * largeScale;
                // Large obstacles always move at maxSpeed, which Update checks with an exact
                // comparison.
                speed = maxSpeed;
                collideDistance = largeScale * playerCollideDistance;
                mAnimator = heavyObstacle;
                mAnimator.gameObject.SetActive(true);
                  _currentRenderer = _heavyRenderer;
                _currentColors = heavyShortsColors[ Random.Range(0, heavyShortsColors.Length) ];
                setColors();
            }
            else if (obstacleType == EObstacleType.SMALL)
            {
                                // Small obstacles get a speed from minSpeed up to 0.1 below
                                // maxSpeed, e.g. 3.0 to 4.4, so they never equal maxSpeed unless
                                // they are sped up.
                                speed = Random.Range(minSpeed, maxSpeed - 0.1f);
                collideDistance = playerCollideDistance;

                // The integer Random.Range excludes its upper bound, so this picks 0, 1 or 2.
                switch (Random.Range(0, 3))
                {
                    case 0 :
                        mAnimator = snorkleObstacle;
                        _currentRenderer = _snorkleRenderer;
                        _currentColors = snorkleColors[Random.Range(0, snorkleColors.Length)];
                        break;
                    case 1:
                        mAnimator = beachBallObstacle;
                        _currentRenderer = _beachBallRenderer;
                        _currentColors = beachBallColors[Random.Range(0, beachBallColors.Length)];
                        break;
                    case 2: 
                        mAnimator = tubeObstacle;
                        _currentRenderer = _tubeRenderer;
                        _currentColors = tubeColors[Random.Range(0, tubeColors.Length)];
                        break;
                }
                
                mAnimator.gameObject.SetActive(true);

                setColors();
            }
            else // EObstacleType.PRIZE
            {
                prize.SetActive(true);
                // The integer Random.Range excludes its upper bound, so the +1 lets maxPrizeAmount
                // itself be drawn.
                prizeAmount = Random.Range(MiniGameBase<PushyGameManager, PushyGameData>.data.minPrizeAmount,
                    MiniGameBase<PushyGameManager, PushyGameData>.data.maxPrizeAmount + 1);
            }
        }

        /// <summary>
        /// Colours every material on the current variant that uses the accessory multi-colour
        /// shader, matched by name. Renderer.materials hands back per-renderer instances, so the
        /// colours stay on this obstacle.
        /// </summary>
        private void setColors()
        {
            for (int i = _currentRenderer.Length - 1; i >= 0; i--)
            {
                _materials = _currentRenderer[i].materials;
                for (int j = _materials.Length - 1; j >= 0; j--)
                {
                    if (_materials[j].shader.name == "Animal Jam Mobile/Accessory Multi Shader")
                    {
                        _materials[j].SetColor("_RedColor", _currentColors.redColor);
                        _materials[j].SetColor("_BlueColor", _currentColors.blueColor);
                        _materials[j].SetColor("_GreenColor", _currentColors.greenColor);
                    }
                }
            }
        }
        
        private void Update()
        {
            if (obstacleType == EObstacleType.PRIZE)
                return;

            if (obstacleType == EObstacleType.DIVING)
            {
                // A diving obstacle moves left at maxSpeed whatever the game state.
                _dive = Vector3.left * maxSpeed * Time.deltaTime;

                // During the hang time it only moves horizontally.
                if (_currentDiveHangTime > 0)
                {
                    _currentDiveHangTime -= Time.deltaTime;
                }
                else
                {
                    // The snorkel variant keeps sinking; the others stop once y falls to
                    // _diveDepth.
                    if (obstacleType == EObstacleType.LARGE || mAnimator == snorkleObstacle)
                        _dive.y = _diveSpeed;
                    else
                    {
                        if (mTransform.position.y > _diveDepth)
                            _dive.y = _diveSpeed;
                    }
                }

                mTransform.position += _dive;

                // Once past the remove edge, it goes back to the pool when obstacles come from
                // game data, and is destroyed otherwise.
                if (_game.PastRemoveEdge(mTransform.position.x, positionFromBottomEdge))
                {
                    if (_game.obstacleManager.obstacleUsage == PushyObstacleManager.EObstacleUsage.USE_GAMEDATA)
                    {
                        mAnimator.gameObject.SetActive(false);
                        _game.obstacleManager.objectPool.Despawn(gameObject);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
            else
            {
                if (_game.gameState == PushyGameManager.EgameState.gameRunning)
                {
                   mTransform.position += Vector3.left * speed * Time.deltaTime;

                    if (_forwardObstacle)
                    {
                        // When it closes on the obstacle ahead, a max-speed obstacle hands its
                        // speed forward; otherwise the two swap. For example, 4.0 behind 3.5
                        // becomes 3.5 behind 4.0, so they pull apart.
                        if ((_forwardObstacle.mTransform.position - mTransform.position).sqrMagnitude < collideDistance)
                        {
                            if (speed == maxSpeed)
                            {
                                _forwardObstacle.speed = speed;
                            }
                            else
                            {
                                var otherSpeed = speed;
                                speed = _forwardObstacle.speed;
                                _forwardObstacle.speed = otherSpeed;
                            }
                        }
                    }

                    // The voice line plays once, when the obstacle first crosses the right edge
                    // for its row.
                    if (_onScreen == false)
                    {
                        if (mTransform.position.x < _game.GetEdge(positionFromBottomEdge, _game.xTopRight,
                                _game.xBottomRight))
                        {
                            _onScreen = true;
                            if (obstacleType == EObstacleType.SMALL)
                                PushyAudio.PlayPhntmVOSmall();
                            else
                                PushyAudio.PlayPhntmVOLarge();
                        }
                        
    
                           
                        
                    }
                }
                else if (_game.gameState == PushyGameManager.EgameState.halting)
                {
                    // Only the obstacle that pushed a player over keeps moving after the halt;
                    // each other one plays its final animation once with a random offset and
                    // speed.
                    if (isPusher)
                    {
                        mTransform.position += Vector3.left * speed * Time.deltaTime;
                    }
                    else if (_phantomFailed == false)
                    {
                        _phantomFailed = true;
                        mAnimator.SetFloat("Offset", Random.Range(0.0f, 1.0f));
                        mAnimator.SetFloat("Speed", Random.Range(0.8f, 1.1f));
                        mAnimator.SetTrigger("final");
                    }
                }
            }
        }

        /// <summary>
        /// Sets this obstacle as the pusher of any player within range. The player's LateUpdate
        /// clears it each frame, so being in range on every frame is what keeps the push going.
        /// </summary>
        private void LateUpdate()
        {
            if (obstacleType == EObstacleType.DIVING || obstacleType == EObstacleType.PRIZE)
                return;
            
            if (_game.gameState != PushyGameManager.EgameState.gameRunning)
                return;

            if ((_player.mTransform.position - mTransform.position).sqrMagnitude < collideDistance)
            {
                _player.pusher = this;
            }

            if ((_opponent.mTransform.position - mTransform.position).sqrMagnitude < collideDistance)
            {
                _opponent.pusher = this;
            }
        }

        /// <summary>
        /// Changing the type to DIVING sends Update into its dive branch and makes LateUpdate and
        /// OnTriggerEnter ignore this obstacle.
        /// </summary>
        public void DoDive()
        {
            isPusher = false;
            speed = maxSpeed;
            mAnimator.SetTrigger("dive");
            _currentDiveHangTime = _diveHangTime;
            obstacleType = PushyObstacle.EObstacleType.DIVING; // stay in this state for the rest of this life
        }

        /// <summary>
        /// A large obstacle speeds any small one it touches up to the large obstacle's maxSpeed. A
        /// prize is used up by either player, but only the local player's touch adds gems and shows
        /// the point burst.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (obstacleType != EObstacleType.LARGE && obstacleType != EObstacleType.PRIZE)
                return;
            
            if (obstacleType == EObstacleType.LARGE)
            {
                var otherObstacle = other.GetComponent<PushyObstacle>();

                if (otherObstacle && otherObstacle.obstacleType == EObstacleType.SMALL)
                {
                    otherObstacle.speed = maxSpeed;
                }
            }
            else  if (obstacleType == EObstacleType.PRIZE)
            {
                var otherPlayer = other.GetComponent<PushyInputHandler>();

                if (otherPlayer)
                {
                    if (otherPlayer == _player)
                    {
                        _game.bonusGems += prizeAmount;
                        _game.uiManager.ShowPointBurst(mTransform.position, prizeAmount);
                    }

                    var fx = Instantiate(prizeFX, mTransform.position, mTransform.rotation);
                    Destroy(fx, 2.0f);
                    
                    prize.SetActive(false);
                    _game.obstacleManager.RemovePrize(this);

                    PushyAudio.PlayGemBagPickUp();
                }
            }
        }
    }
}
