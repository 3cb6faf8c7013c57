/*
 * Popup whose button redeems the daily gift, then closes itself.
 */
using FENSANOR.NGUI;

public class UI_Popup_Birthday : UIPopup
{
  public void BtnClicked_RedeemGift()
  {
    GiftXtHandler.RedeemDailyGift();
    this.Close();
  }
}
