using UnityEngine;

/// <summary>
/// This is the "AnimalJammer" offshoot of UI_Window_AvatarCreate.
/// It's not a window that auto opens, it should be instanced by UI_Window_AvatarCreate
/// </summary>
public class UI_Window_AvatarCreate_AnimalJam : FENSANOR.NGUI.AJPWWindow
{
    //Used to reference the parent window that this window is spawned from
    public UI_Window_AvatarCreate createWindow;

    #region public api
    public void BtnClicked_Back()
    {
    }

    public void BtnClicked_AnimalJamAccount()
    {
    }
    public void BtnClicked_ContinueAsGuest()
    {
    }
    #endregion
}
