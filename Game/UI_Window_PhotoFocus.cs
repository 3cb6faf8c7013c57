/*
 * Shows one photo texture in a focus window and drops the reference once closing completes.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_PhotoFocus : AJPWWindow
{
    public UITexture textureFocus;

    public void SetupPhoto(Texture photoTexture)
    {
        textureFocus.mainTexture = photoTexture;
    }

    protected override void OnCloseComplete()
    {
        // Cleared before the base close completes, so the window does not keep the texture after
        // closing.
        textureFocus.mainTexture = null;
        base.OnCloseComplete();
    }
}
