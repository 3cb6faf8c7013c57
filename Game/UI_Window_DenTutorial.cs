/*
 * Den tutorial popup that turns on its effects once opening completes and sets user variable
 * "20515" to 0 whenever it closes.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_DenTutorial : AJPWWindow
{
	public GameObject groupFX = null;
	
	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();
		SharedUtils.SetActiveUI(groupFX, true);
	}
	
	protected override void OnClose()
	{
		base.OnClose();
		
		UserInfo.Me.SetUserVar("20515", 0, true, false);
	}
	
	public void BtnClicked_OK()
	{
		Close();
	}
	
	public void BtnClicked_DenCustomize()
	{
		UI_HUD.instance.BtnClicked_Mode_Customize();
		Close();
	}
}
