/*
 * Shows the HUD loading state and opens UI_Window_DailyGifts, both from a click and from TouchTap.
 * UI_HUD.instance must exist.
 */
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnterDailyGiftsButton : ManagedBehaviour
{
    public void BtnClicked()
    {
        UI_HUD.instance.Loading(true);

        AJPWWindowManager.OpenWindow<UI_Window_DailyGifts>("UI_Window_DailyGifts");
    }

    public void TouchTap(Touchable inTouchable)
    {
        BtnClicked();
    }
}
