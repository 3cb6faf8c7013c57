using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Trade between Alice (the program, through TradeXtHandler and TradeManager) and Bob (a bare
    /// client) on the server stand-in: trade lists ("ts", "tl"), a request ("tr") and its answer
    /// ("tra" → "tc" moves the items, "trr" → "trf"). Each starts with a chair gift redeemed.
    /// </summary>
    public class TradeTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();
        DenAccessoryInfo _aliceItem;
        string _bobItem;

        public TradeTests()
        {
            _world.Server.GiveGift("Alice", (int)InventoryType.DenAccessory, "9502", (int)GiftFromType.Moderator);
            Assert.True(_world.Wait(() => UserInfo.Me.gifts.Count == 1));
            foreach (GiftInfo g in UserInfo.Me.gifts.Values) GiftXtHandler.RedeemGift(g.id, true);
            Assert.True(_world.Wait(() => UserInfo.Me.User.denAccessories.Count == 1));
            _aliceItem = UserInfo.Me.User.denAccessories[0];
            _world.BobLogsIn();
            string gift = _world.Server.GiveGift("Bob", (int)InventoryType.DenAccessory, "9501", (int)GiftFromType.Moderator).ToString();
            _world.Bob("gr", gift, "1");
            Assert.True(_world.BobGets("gr"));
            _bobItem = _world.BobGot.Find(d => d[0] == "gr")[3];
        }

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void BobsListedChairForAlicesFloorAccepted()
        {
            _world.Bob("ts", "0", "1", ((int)TradeItemType.DenAccessory).ToString(), _bobItem);
            Assert.True(_world.Wait(() => _world.Server.Received.Exists(r => r[0] == "Bob" && r[1] == "ts")));
            UserInfo bob = UserInfo.Create("Bob", UserNameStatus.Moderated);
            TradeXtHandler.RequestTradeList("Bob");
            Assert.True(_world.Wait(() => bob.tradeItems != null && bob.tradeItems.Count == 1));
            Assert.Equal("9501", bob.tradeItems[0].defId);

            bool? success = null;
            CoreMessageManager.AddListener("Network.tresp", m => success = m.GetParam<bool>("success"));
            TradeManager.RequestTrade(bob, bob.tradeItems[0], new List<TradeItem> { TradeItem.CreateFromInfo(_aliceItem) });
            Assert.True(_world.BobGets("tr", d => d[2] == "Alice" && d[10] == "9502"));
            _world.Bob("tra");
            Assert.True(_world.Wait(() => TradeManager.currentTrade == null));
            Assert.True(success);
            Assert.Equal("9501", Assert.Single(UserInfo.Me.User.denAccessories).def.defID);
            Assert.True(_world.BobGets("tc", d => d[7] == "9502"));
        }

        [Fact]
        public void AliceRefusesBobsRequest()
        {
            TradeXtHandler.RequestSetTrade(new List<TradeItem> { TradeItem.CreateFromInfo(_aliceItem) }, new List<TradeItem>());
            Assert.True(_world.ServerGot("ts"));
            TradeInfo asked = null;
            CoreMessageManager.AddListener("OnTradeRequest", m => asked = m.GetParam<TradeInfo>("trade"));
            _world.Bob("tr", "Alice", ((int)TradeItemType.DenAccessory).ToString(), "0", "0", "0", "1", "0", _bobItem);
            Assert.True(_world.Wait(() => asked != null));
            Assert.Equal(_aliceItem.invId, asked.requestedItem.invId);
            Assert.Equal("9501", asked.offeredItems[0].defId);

            TradeManager.CancelOrRejectTrade();
            Assert.True(_world.BobGets("trf", d => d[2] == ((int)TradeFailureType.Rejected).ToString()));
            Assert.Null(TradeManager.currentTrade);
            Assert.Single(UserInfo.Me.User.denAccessories);
        }
    }
}
