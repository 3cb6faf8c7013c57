/*
 * Moves a pooled dart forward after Fire and takes it out of play on a hit or once it has flown
 * too far. Fire and Cleanup bracket the manager's in-flight count, which the manager uses to
 * decide when the round ends. After a non-destroying hit or running out of range, the dart stays
 * visible for four seconds before returning to the pool, unless gameplay ends first, which
 * despawns it at once.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
    public class CarnivalDartsProjectile : MonoBehaviour
    {
		#region Fields
		[SerializeField] private GameObject _trail = null;
        private bool _isFired = false;
        private float _distTraveled = 0.0f;
        private Coroutine _despawnCoroutine = null;
		#endregion

		#region Public API
		public void Fire()
        {
            _isFired = true;
            transform.SetParent(null);
            _trail.SetActive(true);
            CarnivalDartsGameManager.instance.ReportProjectileFired();
        }
        #endregion

        #region Event Handling
        private void OnEnable()
        {
            // Runs on each pool spawn: resets the distance and grows the dart from zero scale over
            // a quarter second.
            _distTraveled = 0.0f;
            transform.localScale = Vector3.zero;
            transform.DOScale(1.0f, 0.25f);
        }

        private void Update()
        {
            if (_isFired)
            {
                float dist = CarnivalDartsGameManager.data.projectileSpeed * Time.deltaTime;
                _distTraveled += dist;

                transform.localPosition += transform.forward * dist;

                // Past the maximum distance the dart stops and leaves the in-flight count at once,
                // but stays visible until the delayed despawn.
                if (_distTraveled > CarnivalDartsGameManager.instance.maxDartTravelDistance)
                {
                    _despawnCoroutine = GCR.instance.StartCoroutine(WaitAndDespawn());
                    Cleanup();
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            ICarnivalDartsTarget target = other.GetComponent<ICarnivalDartsTarget>();

            // Checking _isFired ignores contacts from a dart still held and from one already
            // spent, since Cleanup clears the flag.
            if (target != null && target.IsHittable() && _isFired)
            {
                target.OnHit(transform.position);

                // A destroyable target sends the dart back to the pool immediately; any other
                // target leaves it stopped where it hit until the delayed despawn.
                if (target.IsDestroyable())
                {
                    CarnivalDartsGameManager.instance.ObjectPool.Despawn(gameObject);
                }
                else
                {
                    _despawnCoroutine = GCR.instance.StartCoroutine(WaitAndDespawn());
                }

                Cleanup();
            }
        }
        #endregion

        #region Helpers
        private void Cleanup()
        {
            _trail.SetActive(false);
            _isFired = false;
            CarnivalDartsGameManager.instance.ReportProjectileDestroyed();
        }

        private IEnumerator WaitAndDespawn()
        {
            // Subscribing for the wait lets the end of gameplay cancel it; each path removes the
            // subscription once.
            CarnivalDartsGameManager.instance.OnGameplayEnded += OnGameplayEnded;
            yield return new WaitForSeconds(4f);
            CarnivalDartsGameManager.instance.OnGameplayEnded -= OnGameplayEnded;
            CarnivalDartsGameManager.instance.ObjectPool.Despawn(gameObject);
        }

		private void OnGameplayEnded()
		{
            if (_despawnCoroutine != null)
                GCR.instance.StopCoroutine(_despawnCoroutine);
            CarnivalDartsGameManager.instance.ObjectPool.Despawn(gameObject);
            CarnivalDartsGameManager.instance.OnGameplayEnded -= OnGameplayEnded;
		}
		#endregion
	}
}
