/*
 * Window that enables a serialized collider when opened and disables it when closed; _inputBlocker
 * must be assigned.
 */
using UnityEngine;

public class UI_Window_Fade : FENSANOR.NGUI.AJPWWindow
{
    [SerializeField]
    protected Collider _inputBlocker;

    protected override void OnOpen()
    {
        base.OnOpen();

        _inputBlocker.enabled = true;
    }

    protected override void OnClose()
    {
        base.OnClose();
        _inputBlocker.enabled = false;
    }

    public void OnPress()
    {
    }

    public void BtnCLicked_Log()
    {
    }
}
