using System;
using FENSANOR.NGUI;
using Game.Tests.Screens;
using Game.Tests.World;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// The traveling salesman, reached as a player does from the start's hub (ScreenWorld.Boot): the
    /// map to the beach, where the HUD's level start set him up (his chart rows), his store's
    /// entrance, a buy.
    /// </summary>
    public class TravelingSalesmanTests : IDisposable
    {
        public void Dispose()
        {
            ScreenWorld.Leave();
        }

        [Fact]
        public void AtTheBeachTheTravelingSalesmanSellsFromHisStore()
        {
            ScreenWorld.Boot();
            WorldMapTests.TravelByMap("1448");
            TravelingSalesman salesman = null;
            Assert.True(Player.RunUntil(() => (salesman = UnityEngine.Object.FindObjectOfType<TravelingSalesman>()) != null
                && salesman.GetComponentInChildren<InteractiveShop>() != null && salesman.GetComponentInChildren<UIButton>() != null, 600));
            Assert.Equal("9968", salesman.GetComponentInChildren<StoreManager2D>().storeChartDefID);

            // The avatar walks up into his volume and presses his store's entrance.
            BoxCollider volume = salesman.GetComponentInChildren<InteractiveShop>().GetComponent<BoxCollider>();
            WorldJobTests.Walk("Vertical", 1f, () => volume.bounds.Contains(Avatar_Local.instance.transform.position));
            UICamera.Click(salesman.GetComponentInChildren<UIButton>().gameObject);
            Assert.True(Player.RunUntil(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && UnityEngine.Object.FindObjectOfType<UI_ShopItem>() != null, 600));
            Assert.Equal("9968", UI_Shop.instance.storeDefID);

            // His first item (the chair, 20 gems) bought from its popup reaches the inventory.
            int gems = UserInfo.Me.Gems;
            UnityEngine.Object.FindObjectOfType<UI_ShopItem>().BtnClicked_Item();
            Assert.True(Player.RunUntil(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();
            Assert.True(Player.RunUntil(() => UserInfo.Me.User.denAccessories.Count == 1, 600));
            Assert.Equal("9501", UserInfo.Me.User.denAccessories[0].def.defID);
            Assert.Equal(gems - 20, UserInfo.Me.Gems);
        }
    }
}
