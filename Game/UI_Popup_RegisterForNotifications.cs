/*
 * Prompts the player to enable notifications. Closing it by any route stores 7 in user variable
 * "20515".
 */
using FENSANOR.NGUI;

public class UI_Popup_RegisterForNotifications : AJPWWindow
{
    protected override void OnClose()
    {
        base.OnClose();
        UserInfo.Me.SetUserVar("20515", 7);
    }

    public void BtnClicked_OK()
    {
        CoreNotificationManager.RegisterForNotifications();
        Close();
    }
}
