using DG.Tweening;
using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// One suggestion button; Setup must run before a click, because OnClick uses the stored main
/// script without a null check.
/// </summary>
[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_PredictiveText : ManagedBehaviour
{
	/// <summary>
	/// A reference to the main script that controls this button
	/// </summary>
	private UI_Keyboard_PredictiveText _mainScript = null;

	/// <summary>
	/// The string on this button
	/// </summary>
	private string _text = string.Empty;

	/// <summary>
	/// Sets up this button with the needed string
	/// </summary>
	/// <param name="inString">The string</param>
	/// <param name="inMainScript">The main script.</param>
	public void Setup( string inString, UI_Keyboard_PredictiveText inMainScript )
	{
		// save the main script
		_mainScript = inMainScript;

		// save the text
		_text = inString;

		// set output string
		GetComponentInChildren<UILabel >().text = inString;
	}

	/// <summary>
	/// Sets the output text in the main script
	/// </summary>
	private void OnClick()
	{
		_mainScript.SetText( _text );
	}
}
