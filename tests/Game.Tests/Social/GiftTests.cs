using Game.Tests.DenShop;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Gifts, offline: the daily gift asked of the fake server ("gd"), a gift list pushed by the
    /// server ("gl") and its redemption ("gr" → the item in the inventory), and a code's answer
    /// ("gc"), through GiftXtHandler and the router's gift handler.
    /// </summary>
    public class GiftTests : System.IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void DailyGiftGiftListRedeemAndCode()
        {
            DailyGiftMessage daily = null;
            CoreMessageManager.AddListener<DailyGiftMessage>("Network.gd", m => daily = m);
            GiftXtHandler.RedeemDailyGift();
            Assert.True(DenShopWorld.Wait(() => daily != null));
            Assert.False(daily.Success);

            // gl: one den song gift (type, item def, gift id, from type, from id, no item yet).
            bool listed = false;
            CoreMessageManager.AddListener<GiftListMessage>("Nework.gl", m => listed = true);
            SocialWorld.Push("gl", "-1", "1", ((int)InventoryType.DenAudio).ToString(), "900", "41", "0", "-1", "-1");
            Assert.True(listed);
            Assert.True(UserInfo.Me.gifts.ContainsKey(41));
            Assert.Null(UserInfo.Me.User.GetDenAudioByInvId(77));

            GiftXtHandler.RedeemGift(41, true);
            SocialWorld.Push("gr", "-1", "41", "77");
            Assert.False(UserInfo.Me.gifts.ContainsKey(41));
            Assert.NotNull(UserInfo.Me.User.GetDenAudioByInvId(77));

            GiftCodeRedemptionMessage code = null;
            CoreMessageManager.AddListener<GiftCodeRedemptionMessage>("Network.gc", m => code = m);
            GiftXtHandler.RedeemCode("FREEHAT");
            SocialWorld.Push("gc", "-1", "1", CodeRedemptionResponse.AlreadyEntered, "0");
            Assert.Equal(CodeRedemptionResponse.AlreadyEntered, code.Response);
            Assert.False(code.MoreGifts);
        }
    }
}
