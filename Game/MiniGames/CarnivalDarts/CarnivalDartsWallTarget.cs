/*
 * Static board that is always hittable and never destroyable; each hit plays the impact sound and
 * moves the single hit effect to the hit point, then activates it.
 */
namespace MiniGames.CarnivalDarts
{
	using UnityEngine;

	public class CarnivalDartsWallTarget : MonoBehaviour, ICarnivalDartsTarget
	{
		[SerializeField]
		private GameObject _hitFX;

		public void OnHit(Vector3 inHitPos) {
			CarnivalDartsAudio.PlayBoardImpact();
			_hitFX.transform.position = inHitPos;
			_hitFX.gameObject.SetActive(true);
		}

		public bool IsHittable() {
			return true;
		}

		public bool IsDestroyable() {
			return false;
		}
	}
}
