/*
 * Shows one subscription product and buys it after a parent challenge. Open loads the bundled
 * window, calls Setup with the product, and closes the subscription list. BtnClicked_Buy opens the
 * parent challenge with this window. ParentChallengeSuccess_Purchase registers listeners for the
 * purchase response and for a deferral and then starts the purchase. Each handler removes its own
 * listener and hides the loading indicator.
 */
using System;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Subscription_Details : AJPWWindow
{
    public GameObject groupLoading;
    public UILabel labelTitle;
    public UILabel labelPrice;
    public UITexture texture;

    public IAPDef iapDef { get; private set; }

    public static void Open(IAPDef inIAPDef)
    {
        Action<AJPWWindow> onLoaded = (AJPWWindow window) =>
        {
            UI_Window_Subscription_Details detailsWindow = AJPWWindowManager.GetWindow("UI_Window_Subscription_Details") as UI_Window_Subscription_Details;
            detailsWindow.Setup(inIAPDef);
            AJPWWindowManager.CloseWindow("UI_Window_Subscription", true);
        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Subscription_Details", onLoaded));
    }

    private void Setup(IAPDef inIAPDef)
    {
        // A null def leaves the window unfilled and iapDef unset.
        if (inIAPDef == null)
        {
            return;
        }
        iapDef = inIAPDef;
        string title = LocalizationChartData.GetString(iapDef.localizedNameID);
        labelTitle.text = title;
        string price = "BUY $99.99";
        labelPrice.text = price;
        // The loading indicator stays visible until OnTextureDownloaded reports the image.
        Loading(true);
        SharedUtils.SetIconUsingImageDefID(iapDef.detailsImageRef, texture, SharedUtils.EImageQuality.DeviceHigh, OnTextureDownloaded, true, true, true);
    }

    private void OnTextureDownloaded(Texture2D inTexture)
    {
        Loading(false);
    }

    public void BtnClicked_Buy()
    {
        string challengeText = LocalizationChartData.GetString("28276");
        UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.ACCESS, this, challengeText);
    }

    public void ParentChallengeSuccess_Purchase()
    {
        Loading(true);
        // Both listeners are registered before Purchase starts, so a reply is not missed.
        CoreMessageManager.AddListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", OnPurchaseResponse, string.Empty);
        CoreMessageManager.AddListener<IAPPurchaseDeferredMessage>("OnIAPDeferral", OnPurchaseDeferred, string.Empty);
        SingletonManagerBase<IAPManager>.instance.Purchase(iapDef.Product.definition.id);
    }

    private void OnPurchaseResponse(IAPPurchaseResponseMessage inMessage)
    {
        // Only this listener is removed here; the deferral listener stays registered.
        CoreMessageManager.RemoveListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", OnPurchaseResponse, string.Empty);
        if (inMessage.Success)
        {
            // A successful purchase closes both the list window and this window.
            AJPWWindowManager.CloseWindow("UI_Window_Subscription", true);
            Close();
            OnPurchaseSuccessful();
        }
        else
        {
            // Each failure reason gets its own popup, except a cancel by the user, which shows
            // none.
            switch (inMessage.FailureReason)
            {
                case IAPFailureReason.UNREDEEMED:
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("33435"), string.Empty, null, null);
                    break;
                case IAPFailureReason.COULD_NOT_CONNECT_TO_ITUNES_STORE:
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("33796"), string.Empty, null, null);
                    break;
                case IAPFailureReason.USER_CANCELLED:
                    break;
                default:
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21826"), string.Empty, null, null);
                    break;
            }
        }
        // Runs for success and failure alike.
        Loading(false);
    }

    private void OnPurchaseSuccessful()
    {
    }

    private void OnPurchaseDeferred(IAPPurchaseDeferredMessage inMessage)
    {
        CoreMessageManager.RemoveListener<IAPPurchaseDeferredMessage>("OnIAPDeferral", OnPurchaseDeferred, string.Empty);
        AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32571"), string.Empty, null, null);
        Loading(false);
    }

    public void BtnClicked_Close()
    {
        Close();
    }

    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
