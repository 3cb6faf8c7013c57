/*
 * Sets the title and message labels of one IAP title variant, hiding the title when it is empty
 * and the message when it equals "-1".
 */
using DG.Tweening;
using UnityEngine;

public class UI_Btn_IAP_Title : MonoBehaviour
{
    public UILabel labelTitle;

    public UILabel labelMessage;

    public Type type;

    public void SetLabel(string inTitle, string inMessage)
	{
		labelTitle.text = string.Empty;
		labelMessage.text = string.Empty;
		SharedUtils.SetActiveUI(labelTitle, !string.IsNullOrEmpty(inTitle));
		// An empty message leaves the label active but blank, because only "-1" hides it.
		SharedUtils.SetActiveUI(labelMessage, inMessage != "-1");
		if (!string.IsNullOrEmpty(inTitle))
		{
			labelTitle.text = inTitle;
		}
		if (!string.IsNullOrEmpty(inMessage))
		{
			labelMessage.text = inMessage;
		}
	}

	public enum Type
	{
		DEFAULT = 0,
		SMALL = 1,
		MEDIUM = 2,
		LARGE = 3,
		XL = 4
	}
}
