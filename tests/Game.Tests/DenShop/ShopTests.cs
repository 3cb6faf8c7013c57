using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Shop: buying through StoreManager.PurchaseItem, the buy request and the currency update; bundles, the traveling salesman.</summary>
    public class ShopTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void BuyClothingWithGemsThenTheBalanceDrops()
        {
            // The shipped hat: 10 gems.
            AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID("24201");
            int gems = UserInfo.Me.Gems;
            ClothingBuyMessage bought = null;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => bought = m);

            StoreManager.PurchaseItem(hat, "1", 0);

            Assert.True(DenShopWorld.Wait(() => bought != null));
            Assert.True(bought.Success);
            Assert.Equal(gems - 10, bought.CurrencyBalance);
            Assert.Equal(gems - 10, UserInfo.Me.Gems);
        }

        [Fact]
        public void NotEnoughGemsAsksForGemsAndSendsNoBuy()
        {
            // The shipped crown costs more gems than a new player has.
            int gems = UserInfo.Me.Gems;
            bool replied = false;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => replied = true);

            StoreManager.PurchaseItem(AvatarAccessoryChartData.GetDefWithDefID("24204"), "1", 0);
            Player.Run(10);

            Assert.False(replied);
            Assert.Equal(gems, UserInfo.Me.Gems);
            AJPWWindowManager windows = AJPWWindowManager.instance;
            Assert.True(windows.DownloadingPopupId == "UI_Popup_NeedGems"
                || (windows.CurrentPopup != null && windows.CurrentPopup.name.Contains("UI_Popup_NeedGems"))
                || AJPWWindowManager.IsInPopupQueue("UI_Popup_NeedGems"));
        }
    }
}

