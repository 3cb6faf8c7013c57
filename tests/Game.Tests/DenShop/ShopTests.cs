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
        public void BuyClothingAtTheHubsClothingStoreThenTheBalanceDrops()
        {
            int gems = UserInfo.Me.Gems;
            // The hub's clothing store (StoreChartData 18101) through its entrance: it shows its name.
            GameObject.Find("Store_Clothing/EnterClothingStore").GetComponentInChildren<UI_Btn_EnterStore>().BtnClicked();
            UI_ShopItem item = null;
            Assert.True(DenShopWorld.Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && (item = UnityEngine.Object.FindObjectOfType<UI_ShopItem>()) != null, 600));
            Assert.Equal("Clothing Store", UI_Shop.instance.labelStoreName.text);
            item.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();

            // The shipped hat, the store's first item: 10 gems.
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.avatarAccessories.Count == 1));
            Assert.Equal("24201", UserInfo.Me.avatarAccessories[0].def.defID);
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

