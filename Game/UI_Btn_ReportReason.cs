using DG.Tweening;
using UnityEngine;

[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_ReportReason : ManagedBehaviour
{
	public UILabel labelReason = null;
	/// <summary>
	/// This field is static, so every reason button calls into the window most recently passed to
	/// Setup.
	/// </summary>
	private static UI_Window_Report mainWindow = null;

	public ReportPlayerRule Rule { get; private set; }

	public void Setup( string inLabel, ReportPlayerRule inRule, UI_Window_Report inWindow )
	{
		// set the label
		labelReason.text = inLabel;

		// savet he reason
		Rule = inRule;

		// save the main window
		mainWindow = inWindow;
	}

	/// <summary>
	/// The reason is chosen, then the selection window closes.
	/// </summary>
	public void BtnClicked()
	{
		// change the main windows label
		mainWindow.SetReason( this );

		// close this window
		AJPWWindowManager.CloseWindow( "window_selectReportReason" );
	}
}
