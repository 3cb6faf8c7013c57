/*
 * Checks Alice's mail handling against a server where Bob is a bare client. Bob sends commands
 * with _world.Bob and reads replies with _world.BobGets. Cards that Bob pushes with "es" show up
 * in Alice's list, _world.Jags. Alice's requests go through JagXtHandler. Results are read from
 * the list's state, from CoreMessageManager events, or from what Bob or the server received. Each
 * test gets its own SocialWorld, and Dispose tears it down.
 */
using System.Linq;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Mail (jags) between Alice (the program: JagXtHandler and JagManager) and Bob on the server
    /// stand-in: a pushed card, the inbox ("el"), reading ("er"), deleting ("ed"), and sending
    /// ("es") with the per-session limit for a player who is not a buddy, and answering a buddy-request card ("eb").
    /// </summary>
    public class MailTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ReceiveListReadDeleteAndTheSessionLimitOnSending()
        {
            _world.BobLogsIn();
            // Bob's "es" fields are the recipient, the two ids that Alice's own sends reuse below,
            // the message type as a number, and the text.
            _world.Bob("es", "Alice", "17388", "17387", ((int)JagInfo.JagMessageType.LIMITED).ToString(), "Hello there");
            Assert.True(_world.Wait(() => _world.Jags.JagList.Count == 1));
            JagInfo pushed = _world.Jags.JagList.First();
            Assert.Equal("Bob", pushed.SenderUserName);
            Assert.False(pushed.IsRead);
            // A card pushed this way is unread and raises the player's unread count to one.
            Assert.Equal(1, UserInfo.Me.NumUnreadJags);

            _world.Bob("es", "Alice", "17388", "17387", ((int)JagInfo.JagMessageType.LIMITED).ToString(), "Again");
            Assert.True(_world.Wait(() => _world.Jags.JagList.Count == 2));
            bool listed = false;
            // The listener is added before the request, so a quick reply cannot be missed.
            CoreMessageManager.AddListener("OnJagListUpdated", m => listed = true);
            JagXtHandler.RequestJagList();
            Assert.True(_world.Wait(() => listed));
            Assert.Equal(2, _world.Jags.JagList.Count);

            JagXtHandler.RequestJagRead(pushed.MessageID);
            // A read is awaited through the card's IsRead flag. After a delete, GetJagByID returns
            // null.
            Assert.True(_world.Wait(() => _world.Jags.GetJagByID(pushed.MessageID).IsRead));
            JagXtHandler.RequestDeleteJags(pushed.MessageID);
            Assert.True(_world.Wait(() => _world.Jags.GetJagByID(pushed.MessageID) == null));
            Assert.Single(_world.Jags.JagList);

            // Five cards a session to a player who is not a buddy; the sixth is refused here.
            JagXtHandler.ResetMessagedPlayers();
            bool? refused = null;
            // The nullable flag stays null until a Network.es message arrives. After that it holds
            // true if that message reports a failure.
            CoreMessageManager.AddListener("Network.es", m => refused = !m.GetParam<bool>("success"));
            for (int i = 0; i < 5; i++)
            {
                Assert.True(JagXtHandler.RequestSendJag("Bob", "17388", "17387", JagInfo.JagMessageType.LIMITED, "Hi " + i));
            }
            // The fifth card (text "Hi 4", field 7) must reach Bob before the sixth try, so all
            // five are counted first.
            Assert.True(_world.BobGets("ep", d => d[7] == "Hi 4"));
            // The sixth call returns false, yet a Network.es failure still reaches the listener.
            Assert.False(JagXtHandler.RequestSendJag("Bob", "17388", "17387", JagInfo.JagMessageType.LIMITED, "Hi again"));
            Assert.True(refused);
            // Bob must have received exactly five "ep" cards, so the refused one never went out.
            Assert.Equal(5, _world.BobGot.Count(d => d[0] == "ep"));
        }

        [Fact]
        public void TheInboxOpenedFromTheHudReadsTheNewestCardOnce()
        {
            _world.BobLogsIn();
            _world.Bob("es", "Alice", "17388", "17387", ((int)JagInfo.JagMessageType.LIMITED).ToString(), "Hello there");
            _world.Bob("es", "Alice", "17388", "17387", ((int)JagInfo.JagMessageType.LIMITED).ToString(), "Again");
            Assert.True(_world.Wait(() => _world.Jags.JagList.Count == 2));
            // The highest message id is the newest card.
            int newest = _world.Jags.JagList.Max(j => j.MessageID);
            bool listed = false;
            CoreMessageManager.AddListener("OnJagListUpdated", m => listed = true);
            UI_HUD.instance.BtnClicked_JagInbox();
            Assert.True(_world.Wait(() => listed && _world.Jags.GetJagByID(newest).IsRead && AJPWWindowManager.GetWindow<UI_Inbox>("UI_Window_Mail").IsOpen));
            // The condition never holds, so this always runs the full 300 and gives any extra read
            // requests time to show up.
            Network.ServerStandIn.RunUntil(() => false, 300);
            // Alice must have sent exactly one "er", for the newest card, so opening the inbox
            // reads only once.
            Assert.Equal(new[] { newest.ToString() }, _world.Server.Received.FindAll(r => r[0] == "Alice" && r[1] == "er").Select(r => r[2]));
        }

        [Fact]
        public void MailIsWrittenToABuddyFromTheBuddyCard()
        {
            _world.BobLogsIn();
            // Buddy setup: Alice asks, Bob sees "bar", and his "bac" with "1" makes them buddies.
            BuddyXtHandler.RequestBuddyAdd("Bob");
            Assert.True(_world.BobGets("bar"));
            _world.Bob("bac", "Alice", "1");
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("Bob")));

            UI_BuddyCard.Open("Bob");
            UI_BuddyCard card = null;
            Assert.True(_world.Wait(() => (card = UI_BuddyCard.instance) != null && card.IsOpen));
            card.BtnClicked_SendJag();
            UI_Window_Mail_Compose compose = null;
            // Sending only becomes possible once the compose window has enabled its send button.
            Assert.True(_world.Wait(() => (compose = UI_Window_Mail_Compose.instance) != null && compose.IsOpen && compose.buttonSend.isEnabled));
            // The first image tile and the first stamp tile are picked. Bob's "ep" must then carry
            // 18989 and 18990 in fields 4 and 5, with the text in field 7.
            UnityEngine.Object.FindObjectOfType<UI_Btn_JagImage>().BtnClicked_JagImage();
            UnityEngine.Object.FindObjectOfType<UI_Btn_JagStamp>().BtnClicked_JagStamp();
            compose.Message = "hello friend";
            compose.BtnClicked_SendMessage();
            Assert.True(_world.BobGets("ep", d => d[3] == "Alice" && d[4] == "18989" && d[5] == "18990" && d[7] == "hello friend"));
        }

        [Fact]
        public void ABuddyRequestCardAcceptedFromTheInboxMakesBuddies()
        {
            // Bob asks while Alice is away, so the request waits in her inbox as a buddy card.
            RealServerManager.instance.Disconnect();
            // Waiting until the connection is really down makes sure Bob's request arrives while
            // Alice is away.
            Assert.True(_world.Wait(() => !NetworkManager.IsConnected));
            _world.BobLogsIn();
            _world.Bob("ba", "Alice");
            Assert.True(_world.BobGets("ba"));
            LoginStatus? status = null;
            // The OnLogin listener is added before logging in, so the status cannot be missed.
            CoreMessageManager.AddListener("OnLogin", m => status = m.GetParam<LoginStatus>("status"));
            NetworkManager.Login("Alice", "secret");
            Assert.True(_world.Wait(() => status == LoginStatus.Success));
            // The card list is only requested once the hub has finished loading.
            Assert.True(_world.Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
            JagXtHandler.RequestJagList();
            Assert.True(_world.Wait(() => _world.Jags.JagList.Count == 1));
            JagInfo card = _world.Jags.JagList.First();
            Assert.Equal(JagInfo.JagMessageType.BUDDY, card.Type);
            Assert.Equal("Bob", card.SenderUserName);

            // What the inbox's Yes button sends ("eb": card id, 1 to accept).
            JagXtHandler.RequestBuddyJag(card.MessageID, true);
            // The server must receive the card id in field 2 and "1" for accepting in field 3.
            Assert.True(_world.ServerGot("eb", r => r[2] == card.MessageID.ToString() && r[3] == "1"));
            // Accepting both makes Bob a buddy and removes the card from Alice's list. Bob is then
            // sent "bac" naming Alice.
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("Bob") && _world.Jags.GetJagByID(card.MessageID) == null));
            Assert.True(_world.BobGets("bac", d => d[2] == "Alice"));
        }
    }
}
