using Game.Tests.DenShop;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Trade, logged in offline: another player's trade list ("tl"), a trade asked of this player
    /// ("tr") and its end ("trf"), pushed as the server sends them (no stand-in keeps a second
    /// player's items), through the router and the program's TradeManager to the trade windows'
    /// "Network.tresp".
    /// </summary>
    public class TradeTests : System.IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); TradeManager.currentTrade = null; }

        [Fact]
        public void TradeListThenARequestThatFails()
        {
            TradeManager.currentTrade = null;
            UserInfo seller = UserInfo.Create("Trader", UserNameStatus.Moderated);
            UserInfo listed = null;
            CoreMessageManager.AddListener("Network.tl", m => listed = m.GetParam<UserInfo>("userInfo"));

            // tl: user, counts (avatar, pet, den item, den audio), then each item.
            SocialWorld.Push(new[] { "tl", "-1", "Trader", "1", "0", "0", "1",
                "500", "31", "1", "2", "3", "4", "600", "32" });
            Assert.Same(seller, listed);
            Assert.Equal(2, seller.tradeItems.Count);
            Assert.Equal(TradeItemType.DenAudio, seller.tradeItems[1].type);
            Assert.Equal(31, seller.tradeItems[0].invId);

            // tr: Trader asks for my item 9 and offers a den item.
            object asked = null;
            CoreMessageManager.AddListener("OnTradeRequest", m => asked = m.GetParam<TradeInfo>("trade"));
            SocialWorld.Push(new[] { "tr", "-1", "Trader", "2", ((int)TradeItemType.AvatarAccessory).ToString(), "9",
                "0", "0", "1", "0", "700", "44", "1", "1", "1", "1" });
            Assert.NotNull(TradeManager.currentTrade);
            Assert.Same(TradeManager.currentTrade, asked);
            Assert.False(TradeManager.currentTrade.isInitiator);
            Assert.Equal("Trader", TradeManager.currentTrade.otherUsername);
            Assert.Equal(9, TradeManager.currentTrade.requestedItem.invId);
            Assert.Equal("700", TradeManager.currentTrade.offeredItems[0].defId);

            TradeFailureType? failure = null;
            bool? success = null;
            CoreMessageManager.AddListener("OnTradeFailed", m => failure = m.GetParam<TradeFailureType>("failureType"));
            CoreMessageManager.AddListener("Network.tresp", m => success = m.GetParam<bool>("success"));
            SocialWorld.Push(new[] { "trf", "-1", ((int)TradeFailureType.Busy).ToString() });
            Assert.Equal(TradeFailureType.Busy, failure);
            Assert.False(success);
            Assert.Null(TradeManager.currentTrade);
            Assert.Equal("Trader", TradeManager.lastTradeUsername);
        }
    }
}
