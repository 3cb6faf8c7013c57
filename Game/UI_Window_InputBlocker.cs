/*
 * Counts taps on the scrim since the window last opened: OnOpen resets tapCount to zero and each
 * BtnClicked_Scrim call adds one.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_InputBlocker : AJPWWindow
{
    #region Properties

    public int tapCount { get; private set; }

    
    #endregion

    
    #region Monobehaviour

    protected override void OnOpen()
    {
        base.OnOpen();
        
        tapCount = 0;
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    #endregion

    
    #region Window Interface

    public void BtnClicked_Scrim()
    {
        tapCount++;
    }

    #endregion
}
