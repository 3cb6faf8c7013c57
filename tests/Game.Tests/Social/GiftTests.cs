using FENSANOR.NGUI;
using System.Linq;
using Game.Tests.DenShop;
using Game.Tests.Screens;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Gifts on the server stand-in: a code redeemed as the code window does ("gc"), its gift pushed
    /// ("gp") and redeemed as the gift popup does ("gr" → the item in the inventory), then the same
    /// code again and an unknown one; a gift recycled in its popup ("gr" refused → its recycle value in
    /// gems, "gl" without it);
    /// the daily gift opened in the gift calendar ("gd"): today's gift of its chart, pushed as a
    /// gift and its user var bit set, only once.
    /// </summary>
    public class GiftTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ACodesGiftIsPushedAndRedeemedOnce()
        {
            _world.Server.AddGiftCode("FREECHAIR", (int)InventoryType.DenAccessory, "9501");
            GiftCodeRedemptionMessage code = null;
            CoreMessageManager.AddListener<GiftCodeRedemptionMessage>("Network.gc", m => code = m);
            NetworkManager.RedeemCode("FREECHAIR");
            Assert.True(_world.Wait(() => code != null));
            Assert.Equal(CodeRedemptionResponse.Success, code.Response);
            GiftInfo gift = Assert.Single(UserInfo.Me.gifts.Values);
            Assert.Equal(GiftFromType.Redemption, gift.fromType);

            GiftXtHandler.RedeemGift(gift.id, true);
            Assert.True(_world.Wait(() => UserInfo.Me.gifts.Count == 0));
            Assert.Equal("9501", Assert.Single(UserInfo.Me.User.denAccessories).def.defID);

            foreach (var again in new[] { new[] { "FREECHAIR", CodeRedemptionResponse.AlreadyEntered }, new[] { "NOSUCHCODE", CodeRedemptionResponse.ServerError } })
            {
                code = null;
                NetworkManager.RedeemCode(again[0]);
                Assert.True(_world.Wait(() => code != null));
                Assert.Equal(again[1], code.Response);
            }
        }

        [Fact]
        public void TodaysGiftIsOpenedFromTheCalendarOnce()
        {
            DailyGiftDef today = DailyGiftChartData.GetDailyGiftForToday();
            Assert.False(UserInfo.Me.HasRedeemedDailyGift(today));
            DailyGiftMessage daily = null;
            CoreMessageManager.AddListener<DailyGiftMessage>("Network.gd", m => daily = m);
            UI_HUD.instance.BtnClicked_DailyGifts();
            UI_Btn_DailyGift gift = null;
            Assert.True(_world.Wait(() => (gift = UnityEngine.Object.FindObjectOfType<UI_Btn_DailyGift>()) != null && gift.state == UI_Btn_DailyGift.State.UNCOLLECTED));
            gift.BtnCLicked();
            Assert.True(_world.Wait(() => daily != null && UserInfo.Me.HasRedeemedDailyGift(today) && UserInfo.Me.gifts.Count == 1));
            Assert.True(daily.Success);
            GiftInfo given = Assert.Single(UserInfo.Me.gifts.Values);
            Assert.Equal(GiftFromType.DailyGift, given.fromType);
            Assert.Equal(today.denAccessoryDefId, given.itemDefId);
            Assert.True(_world.Wait(() => AJPWWindowManager.GetWindow<UI_Popup_Gift>("UI_Popup_Gift") != null));

            daily = null;
            GiftXtHandler.RedeemDailyGift();
            Assert.True(_world.Wait(() => daily != null));
            Assert.False(daily.Success);
        }

        [Fact]
        public void ARecycledGiftPaysItsRecycleValue()
        {
            _world.Server.GiveGift("Alice", (int)InventoryType.DenAccessory, "9501", (int)GiftFromType.Moderator);
            UI_Popup_Gift popup = null;
            Assert.True(_world.Wait(() => (popup = AJPWWindowManager.GetWindow<UI_Popup_Gift>("UI_Popup_Gift")) != null && popup.IsOpen));
            GiftInfo gift = Assert.Single(UserInfo.Me.gifts.Values);
            int gems = UserInfo.Me.Gems;
            // No to the question keeps the gift.
            popup.BtnClicked_Recycle();
            ScreenWorld.Click(Network.ServerStandIn.WaitPopup("UI_Popup_YesNo"), "btn_no");
            Assert.True(_world.Wait(() => !AJPWWindowManager.GetWindow("UI_Popup_YesNo").IsOpen));
            Assert.True(popup.IsOpen);
            Assert.Single(UserInfo.Me.gifts);

            Recycle(popup, gems + ((PurchasableDef)gift.itemDef).RecycleValue);
            Assert.True(_world.ServerGot("gr", r => r[3] == "0"));
            Assert.Empty(UserInfo.Me.User.denAccessories);
        }

        /// <summary>
        /// The gift popup's Recycle, which asks "Recycle (name) for (value) gems?", and Yes: the gift is
        /// declined, and the balance the HUD shows becomes inGems.
        /// </summary>
        internal static void Recycle(UI_Popup_Gift inPopup, int inGems)
        {
            PurchasableDef def = (PurchasableDef)Assert.Single(UserInfo.Me.gifts.Values).itemDef;
            Assert.True(def.RecycleValue > 0);
            inPopup.BtnClicked_Recycle();
            FENSANOR.NGUI.UIPopup ask = Network.ServerStandIn.WaitPopup("UI_Popup_YesNo");
            Assert.Contains(LocalizationChartData.GetString(def.localizedNameID) + " for " + def.RecycleValue, ask.Message);
            ScreenWorld.Click(ask, "btn_yes");
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.gifts.Count == 0 && UserInfo.Me.Gems == inGems, 600));
            Assert.True(DenShopWorld.Wait(() => UnityEngine.Object.FindObjectOfType<UI_Currency>().labelGemCount.text == SharedUtils.FormatNumber(inGems)));
        }
    }

    /// <summary>
    /// A moderator's gift pushed ("gp") just as the login reaches the hub, while its first popups are
    /// still to come: the player closes them one by one and takes each gift the gift popup shows.
    /// </summary>
    public class FirstLoginGiftTests : System.IDisposable
    {
        readonly GameServerStandIn.GameServer _server = Screens.ScreenWorld.BootOnline("Alice");

        public void Dispose()
        {
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server.Dispose();
            Screens.ScreenWorld.Leave();
        }

        [Fact]
        public void AGiftPushedBeforeTheFirstPopupsIsShownAndTakenOnce()
        {
            _server.GiveGift("Alice", (int)InventoryType.AvatarAccessory, "24201", (int)GiftFromType.Moderator);
            int taken = 0, quiet = 0;
            while (quiet < 3)
            {
                UI_Popup_Gift gift = AJPWWindowManager.GetWindow<UI_Popup_Gift>("UI_Popup_Gift");
                FENSANOR.NGUI.AJPWWindow first = System.Array.Find(new[] { "UI_Window_JamaaJournal", "UI_Window_DailySpin", "UI_Window_DailyGifts" },
                    id => AJPWWindowManager.GetWindow(id) != null && AJPWWindowManager.GetWindow(id).IsOpen) is string open ? AJPWWindowManager.GetWindow(open) : null;
                if (gift != null && gift.IsOpen) { taken++; gift.BtnClicked_OK(); }
                else if (first != null) first.Close();
                quiet = gift != null && gift.IsOpen || first != null ? 0 : quiet + 1;
                Network.ServerStandIn.RunUntil(() => false, 500);
            }
            Assert.Equal(1, taken);
            Assert.Single(_server.Received.FindAll(r => r[0] == "Alice" && r[1] == "gr"));
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.avatarAccessories.Exists(c => c.def.defID == "24201")));
        }
    }

    /// <summary>
    /// The fake server's daily gift ("gd"): today's gift opened in the calendar is pushed as a gift, its
    /// popup's redeem puts it in the inventory (its recycle pays its gems), and after a relogin the calendar shows it collected.
    /// </summary>
    public class DailyGiftTests : System.IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        static UI_Btn_DailyGift TodaysGiftInTheCalendar(UI_Btn_DailyGift.State inState)
        {
            UI_HUD.instance.BtnClicked_DailyGifts();
            UI_Btn_DailyGift gift = null;
            Assert.True(DenShopWorld.Wait(() => (gift = UnityEngine.Object.FindObjectOfType<UI_Btn_DailyGift>()) != null && gift.state == inState, 600));
            return gift;
        }

        /// <summary>Redeemed, the chair is held; recycled, its recycle value is in the balance (and the save).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TodaysGiftIsOpenedFromTheCalendarRedeemedOrRecycledAndCollectedOnce(bool inRecycle)
        {
            DailyGiftDef today = DailyGiftChartData.GetDailyGiftForToday();
            TodaysGiftInTheCalendar(UI_Btn_DailyGift.State.UNCOLLECTED).BtnCLicked();
            UI_Popup_Gift popup = null;
            Assert.True(DenShopWorld.Wait(() => (popup = AJPWWindowManager.GetWindow<UI_Popup_Gift>("UI_Popup_Gift")) != null && popup.IsOpen, 600));
            Assert.True(UserInfo.Me.HasRedeemedDailyGift(today));
            GiftInfo given = Assert.Single(UserInfo.Me.gifts.Values);
            Assert.Equal(GiftFromType.DailyGift, given.fromType);
            int gems = UserInfo.Me.Gems + (inRecycle ? ((PurchasableDef)given.itemDef).RecycleValue : 0);
            string[] held = inRecycle ? new string[0] : new[] { today.denAccessoryDefId };
            if (inRecycle) GiftTests.Recycle(popup, gems);
            else popup.OnRedeemButton();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.gifts.Count == 0));
            Assert.Equal(held, UserInfo.Me.User.denAccessories.Select(d => d.def.defID));

            DenShopWorld.Relogin();
            Assert.Equal(held, UserInfo.Me.User.denAccessories.Select(d => d.def.defID));
            Assert.Equal(gems, UserInfo.Me.Gems);
            int logged = ScreenWorld.Logs.Count;
            UI_Btn_DailyGift collected = TodaysGiftInTheCalendar(UI_Btn_DailyGift.State.COLLECTED);
            // The collected cell shows the chair in its row's colours; a log out with the calendar open closes it.
            Assert.True(DenShopWorld.Wait(() => collected.modelParent.childCount > 0, 600));
            DenShopWorld.Relogin();
            Assert.DoesNotContain(ScreenWorld.Logs.Skip(logged), l => l.Contains("Exception"));
        }
    }
}
