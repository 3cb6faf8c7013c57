/*
 * A click queues an OK popup with the localized errorMessage and errorTitle, then calls
 * SharedUtils.QueueRegisterForNotificationsPopupIfNeverSeen.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Help_Button : ManagedBehaviour
{
    [RootSelector("Message", "LocalizationChartData")]
    public string errorMessage;

    [RootSelector("Title","LocalizationChartData")]
    public string errorTitle;
    
    public void BtnClicked_Help()
    {
        AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString(errorMessage), LocalizationChartData.GetString(errorTitle));
        SharedUtils.QueueRegisterForNotificationsPopupIfNeverSeen();
    }
}
