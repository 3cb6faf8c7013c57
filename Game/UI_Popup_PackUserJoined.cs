/*
 * Shows a short-lived popup announcing that another user joined, with their name tinted, and
 * closes it after three seconds. OpenWindow starts a coroutine that loads the bundled window and
 * then calls Setup on it. Setup stores the user and arms a countdown that MUpdate decrements each
 * frame until it closes the window. Clicking the label opens that user's buddy card, so Setup must
 * have run first.
 */
using FENSANOR.NGUI;
using UnityEngine;
using System;

public class UI_Popup_PackUserJoined : UIPopup
{
    private const string _windowId = "UI_Popup_PackUserJoined";
    public static void OpenWindow(UserInfo inUserInfo)
    {
        Action<AJPWWindow> callback = (window) =>
        {
            UI_Popup_PackUserJoined tmpWindow = window as UI_Popup_PackUserJoined;
            tmpWindow.Setup(inUserInfo);
        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(_windowId, callback));
    }

    public static void CloseWindow()
    {
        AJPWWindowManager.CloseWindow(_windowId);
    }

    private float _timer = 0;

    public UILabel labelMessage;

    private UserInfo _userInfo;
    private float _timeToClose = 3f;

    private void Setup(UserInfo inUser)
    {
        _userInfo = inUser;
        // The NGUI color tag tints the name, and "[-]" restores the previous color after it.
        string name = "[D4D4D4FF]" + _userInfo.GetUserName(true) + "[-]";
        // The tinted name is inserted into localized string 43231.
        this.labelMessage.text = LocalizationChartData.Format("43231", name);
        _timer = _timeToClose;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // Checking the timer first means CloseWindow runs only once, on the frame the countdown
        // reaches zero. After that the timer stays non-positive and this block is skipped.
        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                CloseWindow();
            }
        }
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
    }

    public void BntClicked_Label()
    {
        UI_BuddyCard.Open(_userInfo.GetUserName(false));
    }
}
