/*
 * Camera controller for the e-book scene. It publishes itself as a static instance, limits the
 * camera to the e-book and 3D UI layers, and handles the back and close actions. The back handler
 * pushed in Start is popped in MOnDestroy. Pressing back queues a yes/no quit popup, and a
 * "btn_yes" answer loads the previous level, as the close button does directly.
 */
using UnityEngine;

public class EBookCamera3D : EBookObject
{
    public Camera cachedCamera;

    public static EBookCamera3D instance { get; private set; }

    public override void Start()
    {
        base.Start();
        instance = this;

        BackButtonHandler.Push(OnBackButton);

        // One bit per layer, so only objects on these two layers are rendered.
        int cullingMask = 0;
        cullingMask |= 1 << GetLayer.EBook(false);
        cullingMask |= 1 << GetLayer.UI3D(false);
        cachedCamera.cullingMask = cullingMask;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
        BackButtonHandler.Pop(OnBackButton);
    }

    public void BtnClicked_Close()
    {
        SingletonManagerBase<RoomManager>.instance.LoadPreviousLevel();
    }

    void OnBackButton()
    {
        string title = LocalizationChartData.GetString("27059");
        string desc = LocalizationChartData.GetString("27069");
        string leftBtn = LocalizationChartData.GetString("2550");
        string rightBtn = LocalizationChartData.GetString("2551");

        AJPWWindowManager.QueuePopupYesNo(title, desc, OnGlobalQuitConfirmationClosed, leftBtn, rightBtn);

        OnGlobalQuitConfirmationOpened();
    }

    protected virtual void OnGlobalQuitConfirmationClosed(string s)
    {
        if (s == "btn_yes")
        {
            SingletonManagerBase<RoomManager>.instance.LoadPreviousLevel();
        }
    }

    /// <summary>
    /// Empty hook for subclasses, called right after the quit popup is queued.
    /// </summary>
    protected virtual void OnGlobalQuitConfirmationOpened()
    {
    }
}
