/*
 * Keeps a boulder's intact or destroyed look. A boom seed entering its trigger makes it Explode
 * and also detonates that seed. Explode and Hit both hide the listed objects and mark the boulder
 * destroyed, each with a different effect. OnEnable shows everything again and clears the effects.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
    public class Boulder : MonoBehaviour
    {
        public GameObject[] objectsToHideWhenHit;
        
        public GameObject   boulderExplosionFX;
        public GameObject   boulderHitFX;
        /// <summary>
        /// Set by HideBoulder and cleared only in OnEnable.
        /// </summary>
        public bool         isDestroyed = false;
        private GameObject  _activeFX;
        
        private void OnEnable()
        {
            ShowBoulder();
            
            // Both effect objects start inactive, so a reused boulder shows neither.
            boulderExplosionFX.SetActive(false);
            boulderHitFX.SetActive(false);
            isDestroyed = false;
        }
        
        private void OnTriggerEnter(Collider otherCollider)
        {
            GameObject otherObject = otherCollider.gameObject;
            if (otherCollider.attachedRigidbody != null)
            {
                // A collider on a child of a rigidbody is resolved to the rigidbody's object, so
                // the type lookup sees the seed's root.
                otherObject = otherCollider.attachedRigidbody.gameObject;
            }
            
            PhantomRunObject.PhantomRunObjectType type = PhantomRunObject.GetType(otherObject);
            if (type == PhantomRunObject.PhantomRunObjectType.BoomSeed)
            {
                Explode();
                
                BoomSeed boomSeed = otherObject.GetComponent<BoomSeed>();
                if (boomSeed)
                {
                    boomSeed.Explode();
                }
            }
        }
        
        private void OnCollisionEnter(Collision otherCollision)
        {
            
        }
        
        private void HideBoulder()
        {
            for(int o = 0; o < objectsToHideWhenHit.Length; o++)
            {
                objectsToHideWhenHit[o].SetActive(false);
            }
            isDestroyed = true;
        }
        
        private void ShowBoulder()
        {
            for(int o = 0; o < objectsToHideWhenHit.Length; o++)
            {
                objectsToHideWhenHit[o].SetActive(true);
            }
        }
        
        public void Explode()
        {
            boulderExplosionFX.SetActive(true);
			PhantomRunAudio.PlayBoulderExplode();
            HideBoulder();
        }
		
		/// <summary>
		/// Gives the same result as Explode but enables the hit effect instead of the explosion
		/// effect.
		/// </summary>
		public void	Hit()
		{
			boulderHitFX.SetActive(true);
			PhantomRunAudio.PlayBoulderExplode();
			HideBoulder();
		}
    }
}
