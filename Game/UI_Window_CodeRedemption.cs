/*
 * Runs the gift code entry window. The submit button stays off until more than one character is
 * typed, and submitting strips dashes before sending the code. The window listens for the
 * "Network.gc" reply only between OnOpen and OnClose. OnCodeRedemption hides the loading group and
 * then either waits for the gift popups to close, when more gifts follow, or picks an error popup
 * by response code. Most of these error popups re-enable the button through EnableButton.
 */
using UnityEngine;
using System;
using FENSANOR.NGUI;

public class UI_Window_CodeRedemption : AJPWWindow
{
    [SerializeField]
    private UIInput CodeInputIOS;

    public GameObject groupLoading;

    public UIButton buttonSubmit;

    public string EnteredCode {
        get { return CodeInputIOS.value; }
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        buttonSubmit.isEnabled = false;

        CoreMessageManager.AddListener<GiftCodeRedemptionMessage>("Network.gc", OnCodeRedemption);
    }

    protected override void OnClose()
    {
        base.OnClose();
        CoreMessageManager.RemoveListener<GiftCodeRedemptionMessage>("Network.gc", OnCodeRedemption);
        // Also unhooks the gift popup handler in case the window closes before OnGiftPopupClosed
        // runs.
        UI_Popup_Gift.AllPopupGiftsClosed -= OnGiftPopupClosed;
    }

    public void BtnClicked_SubmitCode()
    {
        Loading(true);
        // Stays off while waiting, until the input changes or a reply popup calls EnableButton.
        buttonSubmit.isEnabled = false;

        // Strip dashes from the code, they're only there for legibility.
        NetworkManager.RedeemCode(EnteredCode.Replace("-", ""));
    }

    public void OnCodeRedemption(GiftCodeRedemptionMessage inMessage)
    {
        Loading(false);

        // A success does not re-enable the button here. With MoreGifts, the button comes back only
        // after the follow-up popup from OnGiftPopupClosed is dismissed.
        if (inMessage.Response == "200")
        {
            if (inMessage.MoreGifts)
            {
                UI_Popup_Gift.AllPopupGiftsClosed += OnGiftPopupClosed;
            }
        }
        else
        {
            string body = string.Empty;

            switch (inMessage.Response)
            {
                case "500":
                    // internal server error...gift code doesnt exist in the system
                    body = LocalizationChartData.GetString("36735");
                    SharedUtils.QueuePopup(body, LocalizationChartData.GetString("28988"), EnableButton);
                    break;
                case "422":
                    // gift code used more than max uses
                    body = LocalizationChartData.GetString("29167");
                    SharedUtils.QueuePopup(body, LocalizationChartData.GetString("28988"), EnableButton);
                    break;
                case "405":
                    // Non-guests get the parent permission window and guests get the account
                    // creation upsell. Neither path re-enables the button, and neither does the
                    // "409" case.
                    if(!UserInfo.Me.IsGuest)
                    {
                        // parent email not verified
                        body = LocalizationChartData.GetString(UserInfo.Me.IsGuest ? "37219" : "37218");
                        AJPWWindowManager.QueuePopup("UI_Window_ParentPermission", message: body);
                    }
                    else
                    {
                        UI_Window_Upsell.Open(UI_Window_Upsell.ETYPE.CREATEACCOUNT, UI_Window_Upsell.ECreateAccountFocus.CODEREDEMPTION);
                    }
                    break;
                case "409":
                    // parents only gifts
                    body = LocalizationChartData.GetString(UserInfo.Me.IsGuest ? "37221" : "37220");
                    AJPWWindowManager.QueuePopup("UI_Popup_OnlyOnAJ", message: body);
                    break;
                default:
                    // general 'unable to redeem gift' popup
                    body = LocalizationChartData.GetString("29168");
                    SharedUtils.QueuePopup(body, LocalizationChartData.GetString("28988"), EnableButton);
                    break;
            }
        }
    }

    private void OnGiftPopupClosed()
    {
        // Unhooks itself first, so it runs once per redemption that had more gifts.
        UI_Popup_Gift.AllPopupGiftsClosed -= OnGiftPopupClosed;
        string body;
        if (UserInfo.Me.IsGuest)
        {
            body = LocalizationChartData.GetString("36697"); // create account
        }
        else
        {
            body = LocalizationChartData.Format("36585", UserInfo.Me.UserName);// standard gift code message;
        }
        AJPWWindowManager.QueuePopupCodeRedemptionMoreGifts(LocalizationChartData.GetString("28988"), body, EnableButton);
    }

    void EnableButton(string inButton)
    {
        buttonSubmit.isEnabled = true;
    }

    public void OnInputChanged()
    {
        // For example, "A" leaves the button off and "AB" turns it on. Dashes count toward this
        // length even though submitting strips them.
        buttonSubmit.isEnabled = EnteredCode.Length > 1;
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
