/*
 * Drives trades between Alice, who works through her trade windows, and Bob, who sends raw
 * commands. The constructor gives Alice a 9502 chair and redeems it. It then logs Bob in, gives
 * him a 9501 chair, redeems it with "gr", and keeps the item id from that reply in _bobItem for
 * his lists and requests. Open<T> waits until a window with the given id is open. DenItemsInGrid
 * opens the den tab and returns only the tiles in the paged grid. A finished trade is checked by
 * Alice now holding a single 9501 chair and by Bob's "tc" mentioning 9502.
 */
using System.Linq;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Trade between Alice (the program, through its trade windows) and Bob (a bare client) on the
    /// server stand-in: Alice's trade list ("ts", "tl"), a request ("tr"), the owner's and then the
    /// asker's yes ("tra" each, "tc" moves the items), a no ("trr" → "trf"). Each starts with a
    /// chair gift redeemed on both sides.
    /// </summary>
    public class TradeTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();
        string _bobItem;

        public TradeTests()
        {
            // Alice must see exactly one gift before redeeming it and one den accessory after.
            _world.Server.GiveGift("Alice", (int)InventoryType.DenAccessory, "9502", (int)GiftFromType.Moderator);
            Assert.True(_world.Wait(() => UserInfo.Me.gifts.Count == 1));
            foreach (GiftInfo g in UserInfo.Me.gifts.Values) GiftXtHandler.RedeemGift(g.id, true);
            Assert.True(_world.Wait(() => UserInfo.Me.User.denAccessories.Count == 1));
            _world.BobLogsIn();
            string gift = _world.Server.GiveGift("Bob", (int)InventoryType.DenAccessory, "9501", (int)GiftFromType.Moderator).ToString();
            _world.Bob("gr", gift, "1");
            Assert.True(_world.BobGets("gr"));
            // Field 3 of Bob's "gr" reply is his new item's id, used later in his "ts" and "tr"
            // commands.
            _bobItem = _world.BobGot.Find(d => d[0] == "gr")[3];
        }

        public void Dispose() { _world.Dispose(); }

        T Open<T>(string inId) where T : FENSANOR.NGUI.AJPWWindow
        {
            T window = null;
            // The lambda assigns the window, so the value returned is the open one.
            Assert.True(_world.Wait(() => (window = AJPWWindowManager.GetWindow<T>(inId)) != null && window.IsOpen));
            return window;
        }

        /// <summary>The trade window's den item tab: Alice's own items in its grid (not yet on a list).</summary>
        UI_Trade_Item[] DenItemsInGrid(UI_Window_Trade inWindow)
        {
            inWindow.TabClicked_DenItems();
            UI_Trade_Item[] items = null;
            // Grid tiles have a UI_PageSystemItem parent, and tiles on a trade list do not, so
            // this leaves the lists out. The wait's result is not checked here; callers check the
            // count.
            _world.Wait(() => (items = inWindow.GetComponentsInChildren<UI_Trade_Item>().Where(i => i.GetComponentInParent<UI_PageSystemItem>() != null).ToArray()).Length > 0);
            return items;
        }

        [Fact]
        public void AliceListsHerFloorDeclinesBobsFirstRequestAndAcceptsTheNext()
        {
            UI_HUD.instance.BtnClicked_OpenTradeWindow();
            UI_Window_Trade window = Open<UI_Window_Trade>(UIWindowId.Trade);
            Assert.True(_world.Wait(() => window.myTradeList.gameObject.activeInHierarchy));
            // Clicking Alice's single grid tile moves it onto her own trade list.
            Assert.Single(DenItemsInGrid(window)).BtnClicked_Item();
            Assert.Single(window.myTradeList.tradeItems);
            window.BtnClicked_Close();
            // Closing the window sends the list as "ts". Bob's "tl" for Alice must then include
            // 9502.
            Assert.True(_world.ServerGot("ts"));
            _world.Bob("tl", "Alice");
            Assert.True(_world.BobGets("tl", d => d.Contains("9502")));

            string ask = ((int)TradeItemType.DenAccessory).ToString();
            // Bob asks Alice for her den accessory and offers _bobItem.
            _world.Bob("tr", "Alice", ask, "0", "0", "0", "1", "0", _bobItem);
            UI_Window_Trade_Requested requested = Open<UI_Window_Trade_Requested>("UI_Window_Trade_Requested");
            Assert.Equal("Bob", requested.labelFromUser.text);
            requested.BtnClicked_No();
            // Declining sends Bob "trf" with Rejected in field 2 and clears the current trade.
            Assert.True(_world.BobGets("trf", d => d[2] == ((int)TradeFailureType.Rejected).ToString()));
            Assert.Null(TradeManager.currentTrade);

            // A second request shows again; this one Alice takes, then Bob confirms.
            _world.Bob("tr", "Alice", ask, "0", "0", "0", "1", "0", _bobItem);
            requested = Open<UI_Window_Trade_Requested>("UI_Window_Trade_Requested");
            // Accepting sends Bob "tra", and his own "tra" completes the swap.
            requested.BtnClicked_Yes();
            Assert.True(_world.BobGets("tra"));
            _world.Bob("tra");
            Open<UI_Window_Trade_Success>("UI_Popup_Trade_Success");
            Assert.Equal("9501", Assert.Single(UserInfo.Me.User.denAccessories).def.defID);
            Assert.True(_world.BobGets("tc", d => d.Contains("9502")));
        }

        /// <summary>Bob lists his chair and joins Alice's room; she asks for it from his buddy card.</summary>
        UI_Window_Trade AskForBobsChair(out UI_Window_Trade_Request outRequest)
        {
            // Bob lists his chair and joins Alice's room, so his buddy card can show his avatar
            // and his list.
            _world.Bob("ts", "0", "1", ((int)TradeItemType.DenAccessory).ToString(), _bobItem);
            _world.Bob("rj", RoomManager.instance.CurrentRoomName, "0");
            Assert.True(_world.BobGets("rj"));
            UI_BuddyCard.Open("Bob");
            UI_BuddyCard card = Open<UI_BuddyCard>("UI_Window_BuddyCard");
            // The list is only toggled once the card's avatar has spawned.
            Assert.True(_world.Wait(() => UI_BuddyViewer.instance.spawnedBuddyCardAvatar != null));
            card.ToggleTradeList();
            UI_Trade_Item bobs = null;
            // The tile must be assigned its item before clicking it opens the request.
            Assert.True(_world.Wait(() => (bobs = card.GetComponentInChildren<UI_Trade_Item>()) != null && bobs.assigned));
            bobs.BtnClicked_Item();
            outRequest = Open<UI_Window_Trade_Request>("UI_Window_Trade_Request");
            // The trade window opens together with the request window, and callers use both.
            return Open<UI_Window_Trade>(UIWindowId.Trade);
        }

        [Fact]
        public void AliceAsksForBobsChairFromHisBuddyCardAndConfirmsHisYes()
        {
            UI_Window_Trade_Request request;
            UI_Window_Trade window = AskForBobsChair(out request);

            // Nothing offered yet: the request window says so and sends nothing.
            request.BtnClicked_Trade();
            Assert.True(_world.Wait(() => AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_OK") != null));
            Assert.DoesNotContain(_world.Server.Received, r => r[0] == "Alice" && r[1] == "tr");

            Assert.Single(DenItemsInGrid(window)).BtnClicked_Item();
            request.BtnClicked_Trade();
            Assert.True(_world.BobGets("tr", d => d[2] == "Alice" && d.Contains("9502")));
            _world.Bob("tra");
            // Bob's yes opens Alice's confirm window, and her yes there finishes the trade.
            Open<UI_Window_Trade_Confirm>("UI_Window_Trade_Confirm").BtnClicked_Yes();
            Open<UI_Window_Trade_Success>("UI_Popup_Trade_Success");
            Assert.Null(TradeManager.currentTrade);
            Assert.Equal("9501", Assert.Single(UserInfo.Me.User.denAccessories).def.defID);
            Assert.True(_world.BobGets("tc", d => d.Contains("9502")));
        }

        [Fact]
        public void ASeventhItemOfferedForBobsChairIsRefusedAndStaysInAlicesGrid()
        {
            // Six more gifts give Alice seven den items in all.
            for (int i = 0; i < 6; i++) _world.Server.GiveGift("Alice", (int)InventoryType.DenAccessory, "9502", (int)GiftFromType.Moderator);
            Assert.True(_world.Wait(() => UserInfo.Me.gifts.Count == 6));
            foreach (GiftInfo g in UserInfo.Me.gifts.Values.ToList()) GiftXtHandler.RedeemGift(g.id, true);
            Assert.True(_world.Wait(() => UserInfo.Me.User.denAccessories.Count == 7));
            UI_Window_Trade window = AskForBobsChair(out _);
            // Six passes: each waits until the grid holds left items and then offers the first.
            // Left goes from 7 down to 2.
            for (int left = 7; left > 1; left--)
            {
                Assert.True(_world.Wait(() => DenItemsInGrid(window).Length == left));
                DenItemsInGrid(window)[0].BtnClicked_Item();
            }
            Assert.Equal(6, window.myTradeRequestList.tradeItems.Count);

            // The offer is full (GlobalChartData 45811): the seventh is refused and stays where it was.
            Assert.True(_world.Wait(() => DenItemsInGrid(window).Length == 1));
            DenItemsInGrid(window)[0].BtnClicked_Item();
            Assert.True(_world.Wait(() => AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_OK") != null));
            // The offer still holds six, and the seventh tile stays in the grid, so a wait for an
            // empty grid fails within 1000.
            Assert.Equal(6, window.myTradeRequestList.tradeItems.Count);
            Assert.False(_world.Wait(() => window.GetComponentsInChildren<UI_Trade_Item>().All(i => i.GetComponentInParent<UI_PageSystemItem>() == null), 1000));
        }
    }
}
