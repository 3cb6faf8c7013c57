/*
 * On OK, sets user var "20515" to 1, which the map checks, then closes.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_TreasureHuntTutorial : UIWindow
{
    public void BtnClicked_OK()
    {
        UserInfo.Me.SetUserVar("20515", 1, true);
        this.Close();
    }
}
