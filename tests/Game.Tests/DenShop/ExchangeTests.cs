/*
 * Drives a gems-for-tickets exchange through the real UI while offline, from the HUD's gems button
 * to the store popup's Buy, then checks both balances. Each test boots the screen world and closes
 * the login windows first, and Dispose leaves it again.
 */
using System;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Currency exchange from the start (offline): the HUD's gems button asks for gems, its Buy More
    /// opens the exchange store, whose exchange trades gems for tickets.
    /// </summary>
    public class ExchangeTests : IDisposable
    {
        public ExchangeTests()
        {
            ScreenWorld.Boot();
            DenShopWorld.CloseTheLoginWindows();
        }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void ExchangeGemsForTicketsFromTheGemsButton()
        {
            int gems = UserInfo.Me.Gems;
            int tickets = UserInfo.Me.Tickets;
            UnityEngine.Object.FindObjectOfType<UI_Currency>().BtnClicked_Gems();
            ScreenWorld.WaitOpen<UI_Popup_NeedGems>("UI_Popup_NeedGems").BtnClicked_BuyMore();
            UI_ShopItem item = null;
            // The assignment inside the condition captures the first shop item once the shop is
            // open, so it can be clicked below.
            Assert.True(DenShopWorld.Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && (item = UnityEngine.Object.FindObjectOfType<UI_ShopItem>()) != null, 600));
            item.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();

            CurrencyExchangeDef exchange = CurrencyExchangeChartData.GetDefWithDefID("9101");
            // Ten tickets are what the test expects from the exchange with def ID 9101, and the
            // gem loss must equal that def's cost.
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Tickets == tickets + 10, 600));
            Assert.Equal(gems - exchange.GetCost(), UserInfo.Me.Gems);
        }
    }
}
