/*
 * Fills the free-ticket label from a global value whenever the tutorial window opens, and sets a
 * user variable when it closes.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Tutorial_Carnival : AJPWWindow
{
    public UILabel labelEnjoyFreeXTickets = null;
    protected override void OnOpen()
    {
        base.OnOpen();

        GlobalDef globalDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("39004", true);
        int numFreeTickets = globalDef.intValue;
        labelEnjoyFreeXTickets.text = LocalizationChartData.Format("39001", numFreeTickets);
    }

    protected override void OnClose()
    {
        base.OnClose();

        // let the server know I've seen the window
        UserInfo.Me.SetUserVar("20515", 13, true, false);
    }
}
