using System;
using UnityEngine;
using UnityEngine.Purchasing;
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
        readonly DenShopWorld _world = new DenShopWorld();
        IAPManager _iap;

        public IAPTests()
        {
            FakeStore.ClearPurchases();
            DenShopWorld.Chart<IAPDef, IAPChartData>(
                "DefID,Name,LocalizedName,Cost,CurrencyType,IAPName,GooglePlayProductId,Sapphires,Type\n9401,SapphirePack,-1,0,1,-1,sapphires_small,50,0\n");
            // In the hub level, as a purchase happens in the game.
            UnityEngine.SceneManagement.SceneManager.SceneLoader = GameStart.Scenes.Load;
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.CurrentLevelDef != null && !RoomManager.instance.IsLoadingLevel, 600));
            var loading = new GameObject("loading");
            loading.AddComponent<UI_Loading>();
            _iap = new GameObject("iap").AddComponent<IAPManager>();
            Player.Run(3);
            // The server's list of the products on sale starts the billing set-up.
            CoreMessageManager.SendMessage<IAPAvailableListMessage>("Network.yil", new IAPAvailableListMessage(new[] { "yil", "-1", "9401" }));
            Assert.True(DenShopWorld.Wait(() => _iap.IsInitialized));
        }

        public void Dispose()
        {
            FakeStore.ClearPurchases();
            _world.Dispose();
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
    }
}
