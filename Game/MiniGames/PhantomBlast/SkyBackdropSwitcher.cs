/*
 * Activates the backdrop matching an environment type and deactivates the rest; an out-of-range
 * index leaves every backdrop as it was.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
	public class SkyBackdropSwitcher : MonoBehaviour {
		[EnumList(typeof(EnvironmentType), 0.35f)]
		public GameObject[] backdrops;

		public void SwitchBackdrops(EnvironmentType inBackdropType) {
			int typeIndex = EnumListAttribute.EnumValueToIndex(inBackdropType);

			if (typeIndex >= 0 && typeIndex < backdrops.Length) {
				for (int i = 0; i < backdrops.Length; ++i) {
					backdrops[i].SetActive(i == typeIndex);
				}
			}
		}
	}
}
