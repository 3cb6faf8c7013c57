/*
 * Sends its filter type to the pack chat feed filter on click. SetSelected shows the unselected
 * overlay, and Awake starts it unselected.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_PackFeedFilter : ManagedBehaviour {

	public GameObject groupUnselected;
	public UI_PackFeedFilter.Type type;

	public override void MAwake ()
	{
		base.MAwake ();
		SetSelected(false);
	}

	void OnClick() {
		UI_Window_Packs.instance.packChat.feedFilter.Filter(type);
		Debug.LogError("Filter: " + type);
	}

	public void SetSelected(bool inValue) {
		SharedUtils.SetActiveUI(groupUnselected, !inValue);
	}
}
