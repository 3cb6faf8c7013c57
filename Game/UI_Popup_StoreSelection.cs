/*
 * Provides click handlers for two store buttons; both method bodies are empty.
 */
using UnityEngine;

public class UI_Popup_StoreSelection : MonoBehaviour
{
	public void BtnClicked_SapphireStore()
	{
	}

	public void BtnClicked_GemStore()
	{
	}
}
