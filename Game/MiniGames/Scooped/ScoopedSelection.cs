/*
 * Plays a tap effect on a scoop: it emits one particle if the effect object is active, otherwise
 * it activates the object.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
	public class ScoopedSelection : MonoBehaviour
	{
		public ScoopedSelectionType selectionType;
		public ParticleSystem selectedFX;

		public void Selected()
		{
			if (selectedFX)
			{
				if (selectedFX.gameObject.activeSelf)
				{
					selectedFX.Emit(1);
				}
				else
				{
					selectedFX.gameObject.SetActive(true);
				}
			}
		}
	}
}
