/*
 * Helper button that shows a label and, once Setup has given it the chat window, passes that label
 * text back on click.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_ChatHelper : ManagedBehaviour
{
	public UILabel label;

	private UI_Window_Chat window;

	public void Setup(UI_Window_Chat inWindow, string inLabel)
	{
		window = inWindow;
		label.text = inLabel;
	}

	public void BtnClicked()
	{
		window.HelperButtonClicked(label.text);
	}
}
