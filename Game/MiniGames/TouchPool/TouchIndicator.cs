/*
 * Sets the fill fraction of an optional sprite, doing nothing when none is assigned.
 */
using UnityEngine;

namespace MiniGames.TouchPool
{
	public class TouchIndicator : MonoBehaviour
	{
		[SerializeField]
		private UISprite fillSprite;

		public void SetFill(float inFill)
		{
			if(fillSprite)
			{
				fillSprite.fillAmount = inFill;
			}
		}
    }
}
