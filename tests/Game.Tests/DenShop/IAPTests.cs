using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Game.Tests.Screens;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// In-app purchase through IAPManager and the billing stand-in: a real-money purchase ends
    /// unpaid and no receipt goes to the server; only a purchase a test sets itself reaches the
    /// receipt check (yiv).
    /// </summary>
    public class IAPTests : IDisposable
    {
        IAPManager _iap;

        public IAPTests()
        {
            FakeStore.ClearPurchases();
            // The program as the start runs it, in the hub: the login's product list (yil) sets up the billing.
            ScreenWorld.Boot();
            _iap = SingletonManagerBase<IAPManager>.instance;
            Assert.True(DenShopWorld.Wait(() => _iap.IsInitialized));
        }

        public void Dispose()
        {
            FakeStore.ClearPurchases();
            ScreenWorld.Leave();
        }

        [Fact]
        public void ARealMoneyPurchaseEndsUnpaidAndSendsNoReceipt()
        {
            IAPPurchaseResponseMessage response = null;
            bool verified = false;
            CoreMessageManager.AddListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", m => response = m);
            CoreMessageManager.AddListener<IAPVerificationMessage>("Network.yiv", m => verified = true);

            _iap.Purchase("sapphires_small");

            Assert.True(DenShopWorld.Wait(() => response != null));
            Assert.False(response.Success);
            Player.Run(10);
            Assert.False(verified);
            Assert.Equal(0, UserInfo.Me.Sapphires);
            Assert.False(UserInfo.Me.User.isMember);
        }

        [Fact]
        public void TheMembershipOfferReadsItsNameInItsListAndDetails()
        {
            // The HUD's membership button lists the offers (ListChartData 36782: IAPChartData 9402).
            UI_HUD.instance.BtnClicked_Subscription();
            UI_Window_Subscription list = null;
            UI_Btn_Subscription offer = null;
            Assert.True(DenShopWorld.Wait(() => (list = AJPWWindowManager.GetWindow<UI_Window_Subscription>("UI_Window_Subscription")) != null && (offer = list.grid.GetComponentInChildren<UI_Btn_Subscription>()) != null));
            Assert.Equal("Membership for a Month", offer.labelName.text);

            offer.BtnClicked();
            UI_Window_Subscription_Details details = null;
            Assert.True(DenShopWorld.Wait(() => (details = AJPWWindowManager.GetWindow<UI_Window_Subscription_Details>("UI_Window_Subscription_Details")) != null && details.IsOpen));
            Assert.Equal("Membership for a Month", details.labelTitle.text);
        }

        [Fact]
        public void ADeferredPurchaseWaitsUnpaid()
        {
            FakeStore.SetDeferred("sapphires_small");
            bool deferred = false;
            IAPPurchaseResponseMessage response = null;
            CoreMessageManager.AddListener<IAPPurchaseDeferredMessage>("OnIAPDeferral", m => deferred = true);
            CoreMessageManager.AddListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", m => response = m);

            _iap.Purchase("sapphires_small");

            Assert.True(DenShopWorld.Wait(() => deferred));
            Player.Run(10);
            Assert.Null(response);
            Assert.Equal(0, UserInfo.Me.Sapphires);
        }

        [Fact]
        public void APurchaseTheTestSetsReachesTheReceiptCheck()
        {
            FakeStore.SetPurchase("sapphires_small", "{\"receipt\":\"test\"}");
            IAPPurchaseResponseMessage response = null;
            CoreMessageManager.AddListener<IAPPurchaseResponseMessage>("OnIAPPurchaseResponse", m => response = m);

            _iap.Purchase("sapphires_small");

            Assert.True(DenShopWorld.Wait(() => response != null));
            Assert.True(response.Success);
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Sapphires == 50));
        }

        [Fact]
        public void APurchaseMadeWhileTheDenLoadsIsOfferedWhenTheLoadingEnds()
        {
            // Bought while the HUD's den button loads the den: held back; once the den is up, the
            // question to redeem it, answered yes, sends it to the receipt check.
            FakeStore.SetPurchase("sapphires_small", "{\"receipt\":\"test\"}");
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => CoreLoadingManager.IsLoading));
            _iap.Purchase("sapphires_small");
            Assert.True(DenShopWorld.Wait(() => _iap.HasUnredeemedPurchases));
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            ScreenWorld.Click(ScreenWorld.WaitOpen<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo"), "btn_yes");
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Sapphires == 50));
        }
    }
}
