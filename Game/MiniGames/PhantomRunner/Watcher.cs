/*
 * Extends a beam from this object down its local negative Y axis toward endPoint. The beam stops
 * just past any ground, shortens where a touch blocks it, and zaps the first player within its
 * length. Update finds the ground depth by raycasting the MiniGame layer, and OnTouch records a
 * blocking point. LateUpdate then picks the beam length from those values, moves endPoint and the
 * visuals, and raycasts the Player layer. The touch flag lasts one LateUpdate, so the beam stays
 * blocked only while a touch is reported every frame.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class Watcher : MonoBehaviour
    {
        public GameObject endPoint = null;
        public float beamLength = 0;
        public float beamSpeed = 10.0f;
        public float beamLengthScale = 1.0f;
        public ParticleSystem beamFX = null;

        public GameObject beamCollisionFX = null;
        public GameObject fingerCollisionFX = null;

        private ParticleSystemRenderer _beamFXRenderer = null;
        private LineRenderer _beam = null;
        /// <summary>
        /// The full beam length, taken from endPoint's starting offset; it caps the ground raycast
        /// and is the limit when no ground is hit.
        /// </summary>
        private float _maxBeamLength = 0.0f;
        private float _touchBeamLength = 0.0f;
        /// <summary>
        /// _realGroundBeamLength is the depth of the ground hit below this object, and
        /// _groundBeamLength adds 0.25 to it so the beam ends slightly past the surface.
        /// </summary>
        private float _groundBeamLength = 0.0f;
        private float _realGroundBeamLength = 0.0f;

        private bool _touchedThisFrame = false;
        /// <summary>
        /// Set once the beam zaps a player, so only one hit is reported until OnEnable clears it.
        /// </summary>
        private bool _hitPlayer = false;

        void OnEnable()
        {
            _hitPlayer = false;
            _touchedThisFrame = false;
            
            MuteWatcherBlockedLoop();
        }

        void Start()
        {
            _beam = GetComponentInChildren<LineRenderer>();
            // endPoint must be assigned here, and the beam starts fully extended.
            _maxBeamLength = Mathf.Abs(endPoint.transform.localPosition.y);
            beamLength = _maxBeamLength;
            _touchBeamLength = _maxBeamLength;
            _groundBeamLength = _maxBeamLength;

            if(beamFX)
            {
                _beamFXRenderer = beamFX.GetComponent<ParticleSystemRenderer>();
            }

            StartWatcherLoop();
            StartWatcherBlockedLoop();
        }

        void Update()
        {
            Ray ray = new Ray(this.transform.position, (endPoint.transform.position - this.transform.position));
            int layerMask = LayerMask.GetMask("MiniGame");
            RaycastHit[] hits;
            hits = Physics.RaycastAll(ray, _maxBeamLength, layerMask);
            bool hitGround = false;
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.gameObject.CompareTag("Ground"))
                {
                    Vector3 down = new Vector3(0, -1, 0);
                    // Projecting the local hit point onto down gives its depth below this object;
                    // a hit at local y = -3 gives 3, so the beam limit becomes 3.25.
                    _realGroundBeamLength = Vector3.Dot(this.transform.InverseTransformPoint(hits[i].point), down);
                    _groundBeamLength = _realGroundBeamLength + 0.25f;

                    hitGround = true;
                    break;
                }
            }

            if(!hitGround)
            {
                // With no ground in reach, the beam may grow to its full length.
                _groundBeamLength = _maxBeamLength;
            }
        }

        void LateUpdate()
        {
            // While blocked, the beam snaps straight to the touch depth instead of growing.
            if (_touchedThisFrame)
            {
                _touchedThisFrame = false;
                beamLength = _touchBeamLength;

                if (beamCollisionFX)
                {
                    beamCollisionFX.transform.localPosition = Vector3.zero;
                    beamCollisionFX.SetActive(true);
                }

                if (fingerCollisionFX)
                {
                    fingerCollisionFX.SetActive(true);
                }


                UnMuteWatcherBlockedLoop(this.transform.position);

            }
            else
            {
                // When unblocked, the beam regrows at beamSpeed units per second up to the ground
                // limit; at speed 10 and a 0.02 s frame it adds 0.2.
                beamLength += Time.deltaTime * beamSpeed;

                if (beamLength > _groundBeamLength)
                {
                    beamLength = _groundBeamLength;
                }

                if(beamCollisionFX)
                {
                    if(beamLength >= _realGroundBeamLength)
                    {
                        // Places the effect at the gap between the ground surface and the
                        // overshooting beam end, which is 0.25 after a ground hit.
                        Vector3 collisionPos = new Vector3(0, Mathf.Abs(_realGroundBeamLength - _groundBeamLength), 0);
                        beamCollisionFX.transform.localPosition = collisionPos;
                        beamCollisionFX.SetActive(true);
                    }
                    else
                    {
                        beamCollisionFX.SetActive(false);

                        MuteWatcherBlockedLoop();
                    }
                }

                if (fingerCollisionFX)
                {
                    fingerCollisionFX.SetActive(false);
                }
            }

            // endPoint sits beamLength below this object in local space, and the line's second
            // vertex and the particle length follow it.
            Vector3 newEndPos = new Vector3(0, -beamLength, 0);
            endPoint.transform.localPosition = newEndPos;

            if (_beam)
            {
                _beam.SetPosition(1, endPoint.transform.localPosition);
            }

            if(_beamFXRenderer)
            {
                _beamFXRenderer.lengthScale = beamLength * beamLengthScale;
            }


            if (!_hitPlayer)
            {
                Ray ray = new Ray(this.transform.position, (endPoint.transform.position - this.transform.position));
                int layerMask = LayerMask.GetMask("Player");
                RaycastHit[] hits;
                // Only colliders within the current, possibly shortened length count, so a touch
                // that is closer than the player shields it.
                hits = Physics.RaycastAll(ray, beamLength, layerMask);

                for (int i = 0; i < hits.Length; i++)
                {
                    GameObject hitGO = hits[i].collider.gameObject;
                    PhantomRunPlayer player = hitGO.GetComponent<PhantomRunPlayer>();
                    if(player)
                    {
                        player.PlayerHit();
                        _hitPlayer = true;
                        PhantomRunAudio.PlayShock();
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Records a world-space touch point whose depth below this object becomes the beam length
        /// at the next LateUpdate.
        /// </summary>
        public void OnTouch(Vector3 inTouchPos)
        {
            _touchedThisFrame = true;
            Vector3 down = new Vector3(0, -1, 0);
            _touchBeamLength = Vector3.Dot(this.transform.InverseTransformPoint(inTouchPos), down);
        }

        void StartWatcherLoop()
        {
            PhantomRunAudio.StartWatcherLoop(this.transform.position);
        }

        void StartWatcherBlockedLoop()
        {
            PhantomRunAudio.StartWatcherBlockedLoop();
        }

        void UnMuteWatcherBlockedLoop(Vector3 inPos)
        {
            PhantomRunAudio.UnMuteWatcherBlockedLoop(inPos);
        }

        void MuteWatcherBlockedLoop()
        {
            PhantomRunAudio.MuteWatcherBlockedLoop();

        }
    }
}
