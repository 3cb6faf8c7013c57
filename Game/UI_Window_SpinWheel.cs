/*
 * Popup holding a prize wheel: the spin button sets the wheel spinning, and a lost server
 * connection closes and deactivates the popup.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_SpinWheel : UIPopup
{
    public Transform wheelParent;
    public InteractivePrizeWheel prizeWheel;
    public UIButton spinButton;
    public UIButton closeButton;
    public GameObject groupCloseButton;

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Added on every enable and removed only in LogoutHandler; a new delegate for the same
        // method and instance compares equal, so the removal matches.
        CoreMessageManager.AddListener("Network.OnSfsConnectionLost", new Action<Message>(LogoutHandler), string.Empty);
    }

    public void BtnClicked_SpinPrizeWheel()
    {
        prizeWheel.SetSpinning(true);
    }

    private void LogoutHandler(Message inMessage)
    {
        Close();
        CoreMessageManager.RemoveListener("Network.OnSfsConnectionLost", new Action<Message>(LogoutHandler), string.Empty);
        CoreSharedUtils.SetActive(gameObject, false);
    }
}
