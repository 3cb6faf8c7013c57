/*
 * A debug list row made of a label and an optional button. MStart enables the button only when
 * isButton is set and gives other rows a grey label and background. ShowStackTrace shows this
 * row's stack trace through UI_Debug.instance, and BtnClicked runs the callback if one is set.
 */
using UnityEngine;
using System;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DebugItem : ManagedBehaviour
{
	public UILabel label;
	public UIButton button;
	public bool isButton;
	public GameObject noButtonBG;
	public UIWidget widgetMain;
	public Transform transformScollBG;

	public Action callback;

	/// <summary>
	/// Not serialized, so these fields start as empty strings.
	/// </summary>
	[NonSerialized]
	public string stackTrace = string.Empty;
	[NonSerialized]
	public string category = string.Empty;

	public override void MStart()
	{
		base.MStart();
		button.enabled = isButton;
		
		if (!isButton)
		{
			label.color = SharedUtils.SetColor(107, 107, 107);
		}
		
		SharedUtils.SetActiveUI(noButtonBG, !isButton);
	}

    public void ShowStackTrace()
    {
        if (!UI_Debug.instance.stackTraceSelected)
        {
            UI_Debug.instance.StackTraceWindowToggle();
        }
        UI_Debug.instance.labelStackTrace.text = stackTrace;
    }

	public void BtnClicked()
	{
		if (callback != null)
		{
			callback();
		}
	}
}
