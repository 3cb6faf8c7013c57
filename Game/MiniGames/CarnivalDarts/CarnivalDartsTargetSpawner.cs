/*
 * Keeps at most one pooled target under this spawner. SpawnTarget creates one only if none is
 * held, and DespawnTarget asks the held one to despawn. DisconnectTarget and OnTargetDespawned
 * drop the reference so a new target can spawn.
 */
using UnityEngine;

namespace MiniGames.CarnivalDarts
{
	public class CarnivalDartsTargetSpawner : MonoBehaviour
	{
		#region Fields
		[SerializeField] private CarnivalDartsSpawnedTarget _targetPrefab = null;
		private CarnivalDartsSpawnedTarget _spawnedTarget = null;
		#endregion

		#region Public Methods
		public void SpawnTarget()
		{
			if (_spawnedTarget == null && _targetPrefab != null)
			{
				_spawnedTarget = CarnivalDartsGameManager.instance.ObjectPool.Spawn(_targetPrefab.gameObject, transform.position,
					Quaternion.identity).GetComponent<CarnivalDartsSpawnedTarget>();

				// Parenting makes the target travel with the spawner as the group moves it.
				_spawnedTarget.transform.SetParent(transform);
				_spawnedTarget.Init(this);
			}
		}

		public void DespawnTarget()
		{
			if (_spawnedTarget != null)
			{
				_spawnedTarget.Despawn();
			}
		}

		public void DisconnectTarget()
		{
			_spawnedTarget = null;
		}
        #endregion

        #region Event Handling
        private void OnTargetDespawned()
        {
            _spawnedTarget = null;
        }
        #endregion
    }
}
