/*
 * Moves a touch-pool creature around the NavMesh. It keeps picking random reachable points inside
 * ±xBoundary by ±zBoundary and walks to them, picking again when it arrives or when a two-second
 * check shows it barely moved. Frightened() reacts after a short delay: a hermit crab vanishes in
 * a particle burst and reappears at a spawn location from TouchPoolGame, while other types move
 * and animate faster for scaredDuration seconds. The _searchingForPosition flag lets only one
 * destination search run at a time, and Start, Update, the stuck check and the hermit-crab respawn
 * all share it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace MiniGames.TouchPool
{
    public class Creature : MonoBehaviour
    {
        public CreatureType creatureType;
        public int creatureID;
        public GameObject reward;
        public ParticleSystem scaredFxPrefab;

        public float hoverCaptureTime = 2f;
        public float creatureSpeed = 1f;
        public float frightenedSpeedMultiplier = 2f;
        /// <summary>
        /// Seconds a non-hermit-crab creature stays fast after a fright; a new fright restarts the
        /// count rather than adding to it.
        /// </summary>
        public float scaredDuration = 6f;
        public float xBoundary = 20;
        public float zBoundary = 10;

        private Rigidbody _rb;
        private NavMeshAgent _navAgent;
        /// <summary>
        /// Counts down in Update. While it is positive, agent speed is creatureSpeed times
        /// frightenedSpeedMultiplier (for example 1 × 2 = 2), and the animator runs at 1.5.
        /// </summary>
        private float scaredTimer = 0;
        private Animator _animator;
        private ParticleSystem _scaredFx;
        private bool _searchingForPosition = false;

        public NavMeshAgent navAgent { get { return _navAgent; } }
        /// <summary>
        /// Spawn point index assigned by CreatureManager at spawn; it goes back into the vacant
        /// list when the creature is captured.
        /// </summary>
        public int SpawnLocationIndex { get; set; }

        private void Start()
        {
            _navAgent = GetComponent<NavMeshAgent>();
            _animator = GetComponentInChildren<Animator>();
            PickDestination();

            if (scaredFxPrefab)
            {
                _scaredFx = Instantiate(scaredFxPrefab);
                // Parenting the effect to the creature keeps the effect with the creature.
                _scaredFx.transform.parent = transform;
            }

            StartCoroutine(StuckChecker());
        }

        private void PickDestination()
        {
            StartCoroutine(FindRandomNavMeshPosition());
        }

        private IEnumerator FindRandomNavMeshPosition()
        {
            // A second call while a search runs exits at once, so two searches never set
            // destinations together.
            if(_searchingForPosition)
            {
                yield break;
            }

            _searchingForPosition = true;

            bool searchState = false;

            while (!searchState)
            {
                Vector3 destination = transform.position;
                // Bit mask for the Walkable area. It is used only when there is no agent;
                // otherwise the agent's own area mask is taken.
                int areaMask = 1 << NavMesh.GetAreaFromName("Walkable");

                if (_navAgent)
                {
                    areaMask = navAgent.areaMask;
                    destination = new Vector3(UnityEngine.Random.Range(-xBoundary, xBoundary), 0, UnityEngine.Random.Range(-zBoundary, zBoundary));
                }

                for (int i = 0; i < 30; i++)
                {
                    NavMeshHit hit;

                    // Looks for the closest NavMesh point within 5 units of the random point. If
                    // the agent is disabled or absent, the creature is moved there directly
                    // instead of walking.
                    if (NavMesh.SamplePosition(destination, out hit, 5f, areaMask))
                    {
                        if (_navAgent)
                        {
                            if (_navAgent.enabled)
                            {
                                _navAgent.SetDestination(hit.position);
                            }
                            else
                            {
                                transform.position = hit.position;
                            }
                        }
                        else
                        {
                            transform.position = hit.position;
                        }

                        searchState = true;
                        break;
                    }
                }

                // Waits half a second after every pass, even a successful one, so the flag stays
                // set for 0.5 s after a destination is chosen.
                yield return new WaitForSeconds(0.5f);
            }

            _searchingForPosition = false;
        }

        private IEnumerator StuckChecker()
        {
            if (this._navAgent == null)
            {
                yield break;
            }

            var waitTime = new WaitForSeconds(2f);
            var lastCheckedPos = transform.position;
            while (true)
            {
                yield return waitTime;
                // Re-picks if the creature moved no more than half its agent speed in 2 s; at
                // speed 2 that is 1 unit or less.
                if (this.enabled && this._navAgent.enabled && !_searchingForPosition && Vector3.Distance(lastCheckedPos, transform.position) <= this._navAgent.speed * 0.5f)
                {
                    PickDestination();
                }

                lastCheckedPos = transform.position;
            }
        }

        private void Update()
        {
            if (_navAgent)
            {
                float speed = creatureSpeed;
                float speedScale = 1;

                if (scaredTimer > 0)
                {
                    scaredTimer -= Time.deltaTime;
                    speed *= frightenedSpeedMultiplier;
                    speedScale = 1.5f;
                }

                _navAgent.speed = speed;

                if (_animator)
                {
                    _animator.speed = speedScale;
                }

                Vector3 position = transform.position;
                // Heights are ignored, so a destination sampled at a different y still counts as
                // reached within 0.1 units.
                position.y = 0;

                Vector3 destination = _navAgent.destination;
                destination.y = 0;

                float dist = Vector3.Distance(position, destination);

                if (dist <= 0.1f && !_searchingForPosition)
                {
                    PickDestination();
                }
            }
        }

        public void Captured()
        {
        }

        public void Frightened()
        {
            // The reaction comes 0.33 s after the call.
            StartCoroutine(DoFrightened(0.33f));
        }

        private IEnumerator DoFrightened(float inDelay)
        {
            yield return new WaitForSeconds(inDelay);
            
            if (creatureType == CreatureType.HermitCrab)
            {
                if (_scaredFx)
                {
                    _scaredFx.transform.position = transform.position;
                    StartCoroutine(_scaredFx.EmitBurstCycle());
                }

                TouchPoolAudio.PlayPoof(transform.position);

                // The agent is disabled first so the transform can be moved directly.
                _navAgent.enabled = false;

                // Drops the crab 100 units down to hide it during the burst. The new spot is
                // chosen now, before the waits.
                transform.Translate(Vector3.down * 100, Space.Self);
                var newPos = TouchPoolGame.instance.GetSpawnLocation();

                yield return new WaitForSeconds(0.25f);

                if (_scaredFx)
                {
                    _scaredFx.transform.position = newPos;
                    StartCoroutine(_scaredFx.EmitBurstCycle());
                }

                yield return new WaitForSeconds(0.15f);

                transform.position = newPos;
                // The agent is re-enabled only after the move so it starts from the new spot, then
                // a fresh destination is searched for.
                _navAgent.enabled = true;

                PickDestination();
            }
            else
            {
                scaredTimer = scaredDuration;
            }
        }
    }
}
