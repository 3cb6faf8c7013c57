/*
 * On start, calls SplitAllMaterials on this object, looks up the den accessory definition for
 * denDefId and, if one is found, applies one of its colors picked at random.
 */
using UnityEngine;

namespace MiniGames.Claw
{
    public class RandomColorFromDenAccessoryDef : MonoBehaviour
	{
		[RootSelector("Den Item", "DenAccessoryChartData", false, false)]
        public string denDefId;

		private void Start()
		{
			transform.SplitAllMaterials();

			DenAccessoryDef citem = DenAccessoryChartData.GetDefWithDefID(denDefId, true);
			if (citem != null)
			{
				// Integer Random.Range excludes the max, so 4 colors give an index from 0 to 3.
				int randomColor = Random.Range(0, citem.colors.Count);

				int colorDefId;
				SharedUtils.ChangeColor(gameObject, citem, randomColor, out colorDefId, true);
			}
		}
	}
}
