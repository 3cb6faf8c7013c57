/*
 * When this popup closes, it stores the value 5 in user variable "20515".
 */
using FENSANOR.NGUI;

public class UI_Popup_IAPNotification : UIPopup
{
	//---------------------------------------------------------------------
	protected override void OnClose()
	{
		base.OnClose();
		UserInfo.Me.SetUserVar("20515", 5, true, false);
	}
}
