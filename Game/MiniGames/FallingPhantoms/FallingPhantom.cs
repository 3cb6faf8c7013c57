/*
 * A pooled falling phantom. SpawnPhantom takes an object from the pool, and Init sets it up:
 * velocity, a tilt matched to its travel direction, scale, a random idle animation, a spawn sound
 * chosen by size and a trail chosen by scale. A trigger contact with the ground makes it die: it
 * hides, stops, plays a death sound, spawns an explosion and returns to the pool 1.5 s later. A
 * contact with either player tag is passed to the game manager as a hit. SetRenderQueue stacks its
 * depth prepass, trails and mesh in consecutive render queues.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
    public class FallingPhantom : MiniGameObject
    {
        public GameObject[] phantomTrailFX;
        private FallingPhantomsGameManager _gameManager;
        private CapsuleCollider _collider;
        private Animator _animator;

        [SerializeField]
        private SkinnedMeshRenderer skinnedPhantomGFX;

        [SerializeField]
        private SkinnedMeshRenderer skinnedPhantomDepthPrePass;
        private Transform _phantomGFXRoot;
        private int _renderQueue;
        private GameObject _activePhantomTrail;
        private Rigidbody _rigidbody;
        public float maxRotationAngle = 20f;

        /// <summary>
        /// Looks up the Rigidbody on first use and caches it, so the property works even if it is
        /// read before any setup has run.
        /// </summary>
        public Rigidbody fpRigidbody
        {
            get
            {
                if (_rigidbody == null)
                {
                    _rigidbody = GetComponent<Rigidbody>();
                }
                return _rigidbody;
            }
        }

        /// <summary>
        /// Caches the collider on first use, so other code can read the radius before MStart has
        /// run.
        /// </summary>
        public float Radius
        {
            get
            {
                if (_collider == null)
                {
                    _collider = GetComponent<CapsuleCollider>();
                }
                return _collider.radius;
            }
        }

        public static GameObject SpawnPhantom(Vector3 inPosition, Vector3 inVelocity, float inScale)
        {
            GameObject phantom = FallingPhantomsPool.instance.Spawn(inPosition);
            // An empty pool that may not grow gives no phantom; nothing spawns this time.
            if (phantom == null)
            {
                return null;
            }
            // The component check lets a pooled object without this script still spawn; it is
            // simply not initialised.
            FallingPhantom fp = phantom.GetComponent<FallingPhantom>();
            if (fp)
            {
                fp.Init(inVelocity, inScale);
            }
            return phantom;
        }

        public override void MStart()
        {
            _gameManager = FallingPhantomsGameManager.instance;
            _collider = GetComponent<CapsuleCollider>();
        }

        public void Init(Vector3 inVelocity, float inScale)
        {
            // The graphics root is looked up by name on every Init, and its rotation is what gets
            // tilted below.
            _phantomGFXRoot = transform.FindChildByName("PhantomFP", false);

            var phantomGFXRootObj = skinnedPhantomGFX.transform.parent.gameObject;
            if (_collider)
            {
                _collider.enabled = true;
            }
            phantomGFXRootObj.SetActive(true);
            if (fpRigidbody)
            {
                fpRigidbody.velocity = inVelocity;
            }
            // The tilt follows the direction of travel: straight down is -90° and gives range (−90
            // + 135) / 90 = 0.5, hence no tilt; -135° gives +maxRotationAngle and -45° gives
            // -maxRotationAngle, and Lerp clamps any angle outside that span.
            float zRotation = Mathf.Atan2(inVelocity.y, inVelocity.x) * Mathf.Rad2Deg;
            float zRotationRange = (zRotation + 135.0f) / 90.0f;
            zRotation = Mathf.Lerp(maxRotationAngle, -maxRotationAngle, zRotationRange);
            Vector3 rot = _phantomGFXRoot.localEulerAngles;

            // The tilt is written to the y axis, on top of a half turn.
            rot.y = zRotation + 180.0f;
            _phantomGFXRoot.localEulerAngles = rot;

            Vector3 localScale = gameObject.transform.localScale;

            localScale = CoreSharedUtils.One * inScale;

            transform.localScale = localScale;

            if (_animator == null)
            {
                _animator = GetComponentInChildren<Animator>();
            }
            if (_animator)
            {
                // The integer Range excludes its upper bound, so the idle state is one of 0 to 5.
                int idleClip = UnityEngine.Random.Range(0, 6);
                _animator.SetInteger("IdleState", idleClip);
            }

            _gameManager = FallingPhantomsGameManager.instance;
            // About two thirds of spawns play the flame sound, and the rest play the fall sound.
            bool isFlameSFX = UnityEngine.Random.value > 0.333f;
            // Die compares transform.localScale.x against this same threshold, so a phantom's
            // spawn sound and death sound match in size.
            if (inScale < _gameManager.largePhantomScaleThreshold)
            {
                //small
                if (isFlameSFX)
                {
                    FallingPhantomsAudio.PlayFlameSmall();
                }
                else
                {
                    FallingPhantomsAudio.PlayFallSmall();
                }
            }
            else
            {
                //large
                if (isFlameSFX)
                {
                    FallingPhantomsAudio.PlayFlameLarge();
                }
                else
                {
                    FallingPhantomsAudio.PlayFallLarge();
                }
            }

            //Disable all trails other than current
            if (phantomTrailFX != null)
            {
                for (int i = 0; i < phantomTrailFX.Length; ++i)
                {
                    phantomTrailFX[i].SetActive(false);
                }
                // Maps scale to a trail index across the min to max scale range. With 3 trails and
                // a range of 1 to 2, a scale of 1.5 gives floor(1.5) = 1. A scale equal to
                // maxPhantomScale would give an index of Length, so it is capped at the last trail.
                int currentTrail = Mathf.Min(Mathf.FloorToInt((inScale - _gameManager.minPhantomScale) / (_gameManager.maxPhantomScale - _gameManager.minPhantomScale) * phantomTrailFX.Length), phantomTrailFX.Length - 1);
                phantomTrailFX[currentTrail].SetActive(true);
                // A pooled object can still hold particles from its last use, so the chosen trail
                // is cleared before it shows.
                phantomTrailFX[currentTrail].GetComponent<ParticleSystem>().Clear(true);
                // Remembered so that StopFireTrail stops only this trail when the phantom dies.
                _activePhantomTrail = phantomTrailFX[currentTrail];
            }
        }

        /// <summary>
        /// Order from back to front: the depth prepass at queue, the trails at queue + 1 and the
        /// mesh at queue + 2; the value is kept so the death explosion can be drawn at the trail
        /// level.
        /// </summary>
        public void SetRenderQueue(int queue)
        {
            SetRenderQueueForRenderer(skinnedPhantomDepthPrePass, queue);
            SetRenderQueueForParticles(phantomTrailFX, queue + 1);
            SetRenderQueueForRenderer(skinnedPhantomGFX, queue + 2);
            _renderQueue = queue;
        }

        private void SetRenderQueueForRenderer(Renderer inRenderer, int inQueue)
        {
            // Writing through materials changes this renderer's own material instances, not the
            // shared asset.
            for (int i = 0; i < inRenderer.materials.Length; ++i)
            {
                inRenderer.materials[i].renderQueue = inQueue;
            }
        }

        private void SetRenderQueueForParticles(GameObject[] inParticleObjects, int inQueue)
        {
            for (int i = 0; i < inParticleObjects.Length; ++i)
            {
                SetRenderQueueForParticles(inParticleObjects[i], inQueue);
            }
        }

        private void SetRenderQueueForParticles(GameObject inParticleObject, int inQueue)
        {
            ParticleSystemRenderer[] renderers = inParticleObject.GetComponentsInChildren<ParticleSystemRenderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].material.renderQueue = inQueue;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // The ground is checked first; either player tag counts as a hit on a player.
            if (other.gameObject.CompareTag("Ground"))
            {
                Die();
            }
            else if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("LocalPlayer"))
            {
                HitPlayer(other.gameObject);
            }
        }

        private void Die()
        {
            StartCoroutine(DespawnPhantom(gameObject));
            if (transform.localScale.x < _gameManager.largePhantomScaleThreshold)
            {
                FallingPhantomsAudio.PlayDeathSmall();
            }
            else
            {
                FallingPhantomsAudio.PlayDeathLarge();
            }

            GameObject phantomExplosion = FallingPhantomsPool.instance.SpawnPhantomExplosion(transform.position);
            // The explosion takes the same queue as the trails, so it layers like this phantom's
            // other particles.
            SetRenderQueueForParticles(phantomExplosion, _renderQueue + 1);
        }

        private IEnumerator DespawnPhantom(GameObject inPhantom)
        {
            //Disable Phantom
            GameObject phantomGfxRoot = skinnedPhantomGFX.transform.parent.gameObject;
            phantomGfxRoot.SetActive(false);
            // Turning off the collider stops any more trigger contacts while the object waits to
            // go back to the pool.
            _collider.enabled = false;
            //Reset velocity so that other phantoms don't a) hit the hidden phantom. b) push the hidden phantom causing a break when the new phantom is spawned c) have momentum from the phantom pre-spawn.
            if (fpRigidbody)
            {
                fpRigidbody.velocity = Vector3.zero;
            }

            StopFireTrail();
            // The wait lets the stopped trail particles fade out before the object is reused.
            yield return new WaitForSeconds(1.5f);
            FallingPhantomsPool.instance.Despawn(inPhantom);
        }

        private void HitPlayer(GameObject player)
        {
            _gameManager.PlayerHit(player);
        }

        private void StopFireTrail()
        {
            var fireTrails = _activePhantomTrail.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < fireTrails.Length; ++i)
            {
                fireTrails[i].Stop();
            }
        }
    }
}
