using UnityEngine;

namespace MiniGames.PVPWoodChop
{
	/// <summary>
	/// Returns pooled effects after a fixed time, timed again from each enable.
	/// </summary>
	public class PVPWoodChopWaitAndDespawn : MonoBehaviour
	{
		[SerializeField] private float _waitDuration = 2.0f;
		private float _spawnTime;

		/// <summary>
		/// This function is called when the object becomes enabled and active.
		/// </summary>
		private void OnEnable()
		{
			// Level-load time is stamped on enable, so the timer restarts on every reuse from the
			// pool.
			_spawnTime = Time.timeSinceLevelLoad;
		}

		/// <summary>
		/// This method is called every frame.
		/// </summary>
		private void Update()
		{
			if ( Time.timeSinceLevelLoad - _spawnTime >= _waitDuration )
			{
				MiniGameBase<PVPWoodChopGameManager, PVPWoodChopData>.instance.Pool.Despawn( gameObject );
			}
		}
	}
}
