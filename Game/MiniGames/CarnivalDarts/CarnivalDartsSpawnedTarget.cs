/*
 * Base for pooled darts targets. Init resets position, the spawner link, the despawn delay and the
 * despawned flag. Despawn detaches from the spawner, marks the target despawned and, after
 * _actualDespawnDelay seconds on a coroutine, returns the object to the manager's pool. A hit
 * despawns by default, and a despawned target no longer counts as hittable.
 */
namespace MiniGames.CarnivalDarts
{

	using System.Collections;

	using UnityEngine;

	public abstract class CarnivalDartsSpawnedTarget : ManagedBehaviour, ICarnivalDartsTarget 
	{
		/// <summary>
		/// Subclasses set this before calling base.Despawn, for example 1 s after a hit; Init
		/// resets it to 0.
		/// </summary>
		protected float _actualDespawnDelay;

		private bool _despawned;

		private CarnivalDartsTargetSpawner _spawner;

		public bool Despawned
		{
			get
			{
				return _despawned;
			}
		}

		public virtual void Init(CarnivalDartsTargetSpawner inSpawner)
		{
			transform.localPosition = Vector3.zero;

			_spawner = inSpawner;
			_actualDespawnDelay = 0f;
			_despawned = false;
		}

		public virtual void Despawn()
		{
			DisconnectFromSpawner();
			_despawned = true;
			GCR.instance.StartCoroutine(WaitAndReturnToPool());
		}

		public virtual void OnHit(Vector3 inHitPos) {
			Despawn();
		}

		public bool IsHittable()
		{
			return (!_despawned);
		}

		public bool IsDestroyable()
		{
			return true;
		}

		/// <summary>
		/// Acts only while a spawner is linked, so a second call (for example an attack's
		/// disconnect followed by Despawn) does nothing, and unparenting happens only on that first
		/// call.
		/// </summary>
		protected void DisconnectFromSpawner(bool unparent = false)
		{
			if (_spawner != null)
			{
				_spawner.DisconnectTarget();
				_spawner = null;

				if (unparent)
				{
					transform.SetParent(null);
				}
			}
		}

		private IEnumerator WaitAndReturnToPool()
		{
			yield return new WaitForSeconds(_actualDespawnDelay);

			MiniGameBase<CarnivalDartsGameManager, CarnivalDartsGameData>.instance.ObjectPool.Despawn(this.gameObject);
		}
	}
}
