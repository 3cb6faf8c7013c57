/*
 * Makes a level object react when a collider tagged with one of collisionTriggerNames touches it,
 * either as a trigger or as a physical collision. The first match marks the object collided and
 * freezes its own rigidbody. It then runs the configured effect: scale down the other body's
 * velocity by a percentage, explode after a delay, or act as a gem. A gem plays a sound, notifies
 * the game manager and removes itself. hasCollided blocks further matches unless
 * allowMulitpleTrigger rearms it after half a second. Separately, any collision starts a short
 * check that hands a still-moving body to FixedUpdate, which damps it until it sleeps.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.PhantomBlast {
    public class PhantomBlastCollidableObject : MonoBehaviour
    {
        public enum CollideEffect
        {
            None,
            SlowDownPercent,
            Explode,
            Gem, 
            SpeedUp
        }

        public bool isTrigger;
        public bool allowMulitpleTrigger;
        
        public string[] collisionTriggerNames;
        
        public CollideEffect collideEffect;
        public float effectAmount;
        
        public GameObject meshObject;
        public GameObject explosionPrefab;
        public GameObject pickupFX;

        public float explosionDelayTime;
        public float despawnTime;

        private GameObject explosionFX;
        private bool hasCollided;
        private bool hasExploded;
        private bool isDestroyed;
        private Rigidbody _rbody;
        private bool isMoving = false;
        private Transform parentTrans;

        private void Start()
        {
            _rbody = GetComponent<Rigidbody>();
        }

        void OnTriggerEnter(Collider inCollider)
        {
            // The trigger path needs isTrigger, but the collision path below does not check it.
            if (isTrigger && !hasCollided && collisionTriggerNames.Length > 0)
            {
                for(int i=0; i<collisionTriggerNames.Length;i++){
                    if (inCollider.gameObject.CompareTag(collisionTriggerNames[i])) {
                        HasCollided(inCollider);
                    }    
                }
            }
        }

        private void OnCollisionEnter(Collision collision) {
            if (!hasCollided && collisionTriggerNames.Length > 0) {
                for (int i = 0; i < collisionTriggerNames.Length; i++) {
                    if (collision.gameObject.CompareTag(collisionTriggerNames[i])) {
                        HasCollided(collision.collider);
                    }
                }
            }

            // This check starts on every collision, whether or not the tag matched.
            if (_rbody != null) {
                StartCoroutine(MoveDelay());
            }
        }

        IEnumerator MoveDelay() {
            yield return new WaitForSeconds(0.25f);
            // After 0.25 s, only a body still faster than 0.1 is handed to the damping in
            // FixedUpdate.
            if (_rbody.velocity.magnitude > 0.1f) {
                isMoving = true;
            }
        }
        
        public void HasCollided(Collider inCollider)
        {
            hasCollided = true;
            if(_rbody != null){
                // A kinematic body stops reacting to further physics after the hit.
                _rbody.isKinematic = true;
            }

            StartCoroutine(CollisionEffects(inCollider.gameObject));
            if( allowMulitpleTrigger ) {
                StartCoroutine(EnableCollision());
            }
        }

        private IEnumerator CollisionEffects(GameObject inObj)
        {
            
            if (collideEffect == CollideEffect.SlowDownPercent)
            {
                // effectAmount is a percentage. For example, 30 gives a factor of 0.7, so a speed
                // of 10 becomes 7. The other object must have a Rigidbody.
                float _speedModifier = 1 - (effectAmount / 100);
                
                inObj.GetComponent<Rigidbody>().velocity *= _speedModifier;
                inObj.GetComponent<Rigidbody>().angularVelocity *= _speedModifier;
            }
            else if( collideEffect == CollideEffect.Explode) {
                // An explosion needs a prefab, and hasExploded stops it from firing again after it
                // has exploded.
                if( explosionPrefab != null && !hasExploded ) {
                    StartCoroutine(StartExplode(explosionDelayTime));
                }
            } else if( collideEffect == CollideEffect.Gem ) {
                // The gem hides its mesh and shows its pickup effect. RemoveObject then destroys
                // it after despawnTime.
                meshObject.SetActive(false);
                pickupFX.SetActive(true);
                PhantomBlastAudio.PlayGemCollected();

                if( PhantomBlastGameManager.instance ) {
                    PhantomBlastGameManager.instance.OnGemCollected();
                }
                
                RemoveObject();
            }
            yield return new WaitForSeconds(0.06f);
        }
        
        IEnumerator EnableCollision()
        {
            yield return new WaitForSeconds(0.5f);
            // Rearms contact detection 0.5 s after a hit, for objects that allow repeats.
            hasCollided = false;
        }

        IEnumerator StartExplode(float inDelay)
        {
            yield return new WaitForSeconds(inDelay);
            PlayExplode();
        }

        public virtual void PlayExplode()
        {
            hasExploded = true;
            explosionFX = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
            // Parenting the effect to this object means it is also destroyed when the object is
            // destroyed.
            explosionFX.transform.parent = transform;
            meshObject.SetActive(false);

            RemoveObject();
        }
        
        public void RemoveObject()
        {
            // isDestroyed ensures the Destroy calls are scheduled only once. The object outlives
            // its explosion effect by 0.1 s.
            if (!isDestroyed)
            {
                isDestroyed = true;
                if(explosionPrefab != null) {
                    Destroy(explosionFX, despawnTime);
                }
                Destroy(this.gameObject, despawnTime + 0.1f);
            }
        }

        private void FixedUpdate() {
            if (isMoving) {
                float mag = _rbody.velocity.magnitude;
                // Speeds of 1 and above are left alone. Between 0.1 and 1 the speed decays by 2%
                // each physics step, for example 0.5 to 0.49. Below 0.1 the body is stopped, put
                // to sleep and released from damping.
                if (mag < 1f) {
                    if (mag >= 0.1) {
                        _rbody.velocity *= 0.98f;
                    }
                    else {
                        _rbody.velocity = _rbody.angularVelocity = Vector3.zero;
                        _rbody.Sleep();
                        isMoving = false;
                    }
                }
            }
        }
    }
}
