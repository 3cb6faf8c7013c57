/*
 * Welcome popup whose one button starts a pack through PackUtils.
 */
using FENSANOR.NGUI;

public class UI_Popup_PackWelcome : UIPopup
{
    public void BtnClicked_StartAPack()
    {
        PackUtils.StartPack();
    }
}
