/*
 * Sets the label's text once, at managed start, to the localized string for defId. In the editor,
 * Reset fills label with the UILabel on the same object.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Label_Localize : ManagedBehaviour
{
    public UILabel label;
	
	[RootSelector("Def Name", "LocalizationChartData")]
	public string defId;
	public override void MStart()
	{
		base.MStart();
		
		label.text = LocalizationChartData.GetString(defId);
	}
	
	void Reset() {
		label = GetComponent<UILabel>();
	}
}
