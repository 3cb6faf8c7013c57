using System;
using System.Linq;
using Game.Tests.Social;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Another player's den online (the start's program as Alice, Bob on the same server stand-in):
    /// Bob's den locked keeps the buddy card's visit button off and the server refuses the join;
    /// unlocked, the card's visit button takes Alice in and Bob's placed chair stands where he left it.
    /// </summary>
    public class DenVisitTests : IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ALockedDenTurnsAStrangerAwayAndAnOpenOneShowsItsOwnersPlacedItems()
        {
            _world.BobLogsIn();
            _world.Bob("dib", GameStart.Scenes.HUB_STORE, "9501");
            Assert.True(_world.BobGets("dib", d => d[2] == "1"));
            string chair = _world.BobGot.First(d => d[0] == "dib")[5];
            // Bob puts the chair at (3, 0, 4) and locks his den.
            _world.Bob("ds", "1", chair, "1", "300", "0", "400", "0", "0");
            Assert.True(_world.BobGets("ds"));
            _world.Bob("dps", "1", "0");

            UI_BuddyCard.Open("Bob");
            UI_BuddyCard card = null;
            Assert.True(_world.Wait(() => (card = UI_BuddyCard.instance) != null && card.IsOpen && _world.Server.Received.Exists(r => r[0] == "Alice" && r[1] == "dpg")));
            UnityEngine.Player.Run(5);
            Assert.False(card.buttonVisitDen.enabled);
            bool refused = false;
            CoreMessageManager.AddListener<RoomJoinFailedMessage>(NetworkManager.NETWORK_MESSAGE + "rj.fail", m => refused = true);
            RoomManager.instance.LoadDenLevel("Bob");
            Assert.True(_world.Wait(() => refused));
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);

            _world.Bob("dps", "0", "0");
            Assert.True(_world.Wait(() => _world.Server.Received.Exists(r => r[0] == "Bob" && r[1] == "dps" && r[2] == "0")));
            card.Close();
            Assert.True(_world.Wait(() => AJPWWindowManager.GetWindow("UI_Window_BuddyCard") == null));
            UI_BuddyCard.Open("Bob");
            Assert.True(_world.Wait(() => (card = UI_BuddyCard.instance) != null && card.IsOpen && card.buttonVisitDen.enabled));
            card.BtnClicked_EnterDen();
            Assert.True(_world.Wait(() => RoomManager.instance.CurrentDenUserName == "Bob" && !CoreLoadingManager.IsLoading, 15000));
            DenItem placed = null;
            Assert.True(_world.Wait(() => (placed = UnityEngine.Object.FindObjectsOfType<DenItem>().FirstOrDefault(i => i.denAccessoryInfo != null && i.denAccessoryInfo.invId.ToString() == chair)) != null));
            Assert.Equal(new UnityEngine.Vector3(3f, 0f, 4f), placed.transform.position);
        }
    }
}
