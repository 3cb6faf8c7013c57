/*
 * Shows a den name on a label and, when clicked with a non-empty label, asks RoomManager to load
 * that epic den level.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_EpicDenSelection : ManagedBehaviour
{
	public UILabel uiLabel;
	public UI_Btn_Master buttonMaster;

	public void Setup(string inName)
	{
		uiLabel.text = inName;
	}

	public void BtnClicked()
	{
		if (!string.IsNullOrEmpty(uiLabel.text))
		{
			SingletonManagerBase<RoomManager>.instance.LoadEpicDenLevel(uiLabel.text);
			return;
		}
	}
}
