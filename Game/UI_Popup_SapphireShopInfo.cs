/*
 * Explains the sapphire shop and links to the premium shop or to treasure hunts. Closing it stores
 * 8 in user variable "20515".
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_SapphireShopInfo : UIPopup
{

    protected override void OnClose()
    {
        base.OnClose();
        UserInfo.Me.SetUserVar("20515", 8);
    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
        // Hides the shop's loading group once this popup has fully opened.
        if (UI_Shop.instance != null)
        {
            SharedUtils.SetActiveUI(UI_Shop.instance.groupLoading, false);
        }
    }

    public void BtnClicked_OpenPremiumShop()
    {
        UI_Window_IAP.Open(UI_Window_IAP.Mode.SAPPHIRES);
        Close();
    }

    public void BtnClicked_TreasureHunts()
    {
        UI_HUD.instance.BtnClicked_TreasureHunts();
        Close();
    }
}
