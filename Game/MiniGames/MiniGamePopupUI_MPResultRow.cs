using UnityEngine;

namespace MiniGames
{
	/// <summary>
	/// One player's row of a multiplayer round result: name, gems won, finishing place, and a
	/// highlight on the local player's row.
	/// </summary>
	public class MiniGamePopupUI_MPResultRow : MonoBehaviour
	{
		public UILabel labelName;
		public UILabel labelGems;
		public UILabel labelPlace;
		public GameObject highlightLocalPlayer;

		public void SetRowValues(string inName, int inGems, int inPlace, bool inIsLocalPlayer)
		{
			gameObject.SetActive(true);
			if (labelName != null)
				labelName.text = inName;
			if (labelGems != null)
				labelGems.text = inGems.ToString();
			if (labelPlace != null)
				labelPlace.text = inPlace.ToString();
			if (highlightLocalPlayer != null)
				highlightLocalPlayer.SetActive(inIsLocalPlayer);
		}
	}
}
