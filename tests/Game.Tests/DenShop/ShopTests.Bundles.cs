using System;
using System.Linq;
using Game.Tests.Screens;
using Game.Tests.World;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Bundles from the start (offline, in the hub): a touch on the featured bundle sign opens the
    /// bundle list (ListChartData 34392), a bundle's button its details, whose Buy sends the bundle buy:
    /// the price is paid and the bundle's items reach the inventory; a bundle dearer than the gems
    /// held asks for gems and sends no buy.
    /// </summary>
    public class BundleTests : IDisposable
    {
        public BundleTests()
        {
            ScreenWorld.Boot();
            DenShopWorld.CloseTheLoginWindows();
        }

        public void Dispose() { ScreenWorld.Leave(); }

        /// <summary>Taps the hub's sign, then the list's button of the bundle of this name: its details window.</summary>
        static UI_Window_IAP_Details OpenBundle(string inName)
        {
            GameObject sign = GameObject.Find("FeaturedBundle");
            InteractiveTests.TapAt(sign.transform.position);
            ScreenWorld.WaitOpen<UI_Window_Bundles>("UI_Window_Bundles");
            UI_Btn_Bundle[] buttons = null;
            Assert.True(DenShopWorld.Wait(() => (buttons = UnityEngine.Object.FindObjectsOfType<UI_Btn_Bundle>()).Length == 2));
            UICamera.Click(buttons.Single(b => b.labelBundleName.text == inName).gameObject);
            return ScreenWorld.WaitOpen<UI_Window_IAP_Details>("UI_Window_IAP_Details");
        }

        [Fact]
        public void BuyABundleAtTheHubsSign()
        {
            int gems = UserInfo.Me.Gems;
            UI_Window_IAP_Details details = OpenBundle("Starter Bundle");

            ScreenWorld.Click(details, "Buy");

            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems - 100 && !details.IsOpen));
            Assert.Equal("9501", UserInfo.Me.User.denAccessories.Single().def.defID);
            Assert.Equal("24201", UserInfo.Me.User.avatarAccessories.Single().def.defID);
        }

        [Fact]
        public void ABundleDearerThanTheGemsHeldAsksForGemsAndSendsNoBuy()
        {
            int gems = UserInfo.Me.Gems;
            bool replied = false;
            CoreMessageManager.AddListener<BundleBuyMessage>("Network.$bb", m => replied = true);
            UI_Window_IAP_Details details = OpenBundle("Grand Bundle");

            ScreenWorld.Click(details, "Buy");

            ScreenWorld.WaitOpen<UI_Popup_NeedGems>("UI_Popup_NeedGems");
            Player.Run(10);
            Assert.False(replied);
            Assert.Equal(gems, UserInfo.Me.Gems);
            Assert.Empty(UserInfo.Me.User.denAccessories);
        }
    }
}
