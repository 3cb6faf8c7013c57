/*
 * A tutorial window that shows the player's pack name and, for unmoderated packs, a notice when
 * opened; on close it writes a flag into user variable "20515".
 */
using FENSANOR.NGUI;
using UnityEngine;



public class UI_Window_HideoutTutorial : AJPWWindow
{
	public UILabel labelTitle;
	public GameObject groupNotModerated;

	protected override void OnOpen()
	{
		base.OnOpen();
		labelTitle.text = PackManager.myPackInfo.NameForDisplay;
		groupNotModerated.SetActive( !PackManager.myPackInfo.IsModerated );
	}

	public override void MStart()
	{
		base.MStart();
	}

	protected override void OnClose()
	{
		base.OnClose();
		// UI_Window_IAP reads a bit of this same user variable.
		UserInfo.Me.SetUserVar( "20515", 16, true, false );
	}

	public void BtnClicked_OK()
	{
		Close();
	}
}
