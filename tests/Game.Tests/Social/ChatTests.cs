using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xt;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Chat offline: typed text through the program's local word filter (ChatManager over the
    /// shipped Chat chart and the super-naughty words of the Global chart), and the player's own
    /// typed line in the start's chat history.
    /// </summary>
    public class ChatTests
    {
        [Fact]
        public void TypedChatIsFilteredLocallyAndBlockedWordsAreFlagged()
        {
            Screens.ScreenWorld.Boot();
            try
            {
                ChatManager chat = ChatManager.instance;
                List<ChatManager.ChatWordValidationResult> ok = chat.AdjustText("Helo friend!", 12, true, CommunicationMethod.Chat);
                Assert.Equal(new[] { "Hello", "friend!" }, ok.Select(r => r.text));
                Assert.All(ok, r => Assert.Equal(ChatAdjustResult.Valid, r.result));

                List<ChatManager.ChatWordValidationResult> unknown = chat.AdjustText("hi zqxjv", 8, true, CommunicationMethod.Chat);
                Assert.Equal(ChatAdjustResult.Invalid, unknown[1].result);

                List<ChatManager.ChatWordValidationResult> blocked = chat.AdjustText("hi badword", 10, true, CommunicationMethod.Chat);
                Assert.Single(blocked);
                Assert.Equal(ChatAdjustResult.SuperNaughty, blocked[0].result);
            }
            finally
            {
                Screens.ScreenWorld.Leave();
            }
        }

        [Fact]
        public void OwnTypedChatFromTheRoomLandsInTheChatHistoryAndItsRepostList()
        {
            Screens.ScreenWorld.Boot();
            try
            {
                // The player types: the line is sent and the avatar's own bubble shows.
                Avatar_Local.instance.Chat("hello friend", ChatType.Safe);
                Assert.Null(Player.LastException);
                Assert.NotEqual(UI_Actor.BubbleState.Off, Avatar_Local.instance.ActorUI.CurrentBubbleState);
                // The room's "uc" with the player's own typed line: the start's chat history adds its row.
                XtRouter.OnStringMessage(new[] { "uc", "-1", UserInfo.Me.User.sfsUserId.ToString(), "hello friend", ((int)ChatType.Safe).ToString() });
                UI_Item_ChatHistory row = Assert.Single(UI_ChatHistory.instance.historyLog);
                Assert.Equal("hello friend", row.labelMessage.text);
                Assert.True(row.IsMe);
                Assert.Equal("hello friend", UI_ChatHistory.instance.repostChatList[0].message);
            }
            finally
            {
                Screens.ScreenWorld.Leave();
            }
        }
    }
    /// <summary>
    /// Chat on the server stand-in with Bob in the room: typed chat, the bubble chat window's
    /// phrases and the emotes window's emotes reach the room; a player who blocked Bob no longer
    /// hears him.
    /// </summary>
    public class RoomChatTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        void BobJoinsAlice()
        {
            _world.BobLogsIn();
            _world.Bob("rj", RoomManager.instance.CurrentRoomName, "0");
            Assert.True(_world.BobGets("rj"));
        }

        [Fact]
        public void TypedChatReachesTheRoomAndComesBackToTheSender()
        {
            BobJoinsAlice();
            string me = UserInfo.Me.User.sfsUserId.ToString();
            var typed = new List<string>();
            CoreMessageManager.AddListener<ChatTypedMessage>("Network.uct", m => typed.Add(m.TypedMessage), me);

            ChatXtHandler.SendTypedChatMessage("hello friend");
            Assert.True(_world.BobGets("uc", d => d[2] == me && d[3] == "hello friend" && d[4] == ((int)ChatType.Safe).ToString()));
            Assert.True(_world.Wait(() => typed.Contains("hello friend")));
        }

        [Fact]
        public void PhrasesAndEmotesFromTheirWindowsReachTheRoom()
        {
            BobJoinsAlice();
            string me = UserInfo.Me.User.sfsUserId.ToString();
            UI_HUD.instance.BtnClicked_BubbleChat();
            UI_Btn_ChatBubble02 phrase = null;
            Assert.True(_world.Wait(() => (phrase = Object.FindObjectsOfType<UI_Btn_ChatBubble02>().FirstOrDefault(b => b.MessageOrDefID == "71103")) != null));
            Assert.Equal(8, Object.FindObjectsOfType<UI_Btn_ChatBubble02>().Length);
            phrase.BtnClicked_ChatBubble();
            Assert.True(_world.BobGets("uc", d => d[2] == me && d[3] == "71103" && d[4] == ((int)ChatType.Bubble).ToString()));

            // Bob's phrase reaches Alice in her own language.
            var bubbles = new List<string>();
            CoreMessageManager.AddListener<ChatBubbleMessage>("Network.ucb", m => bubbles.Add(m.GetMessage()));
            _world.BobSays("71102", ChatType.Bubble);
            Assert.True(_world.Wait(() => bubbles.Contains("Hi there!")));

            UI_HUD.instance.BtnClicked_Emotes();
            UI_Btn_Emoticon emote = null;
            Assert.True(_world.Wait(() => (emote = Object.FindObjectOfType<UI_Btn_Emoticon>()) != null));
            Assert.Equal(3, Object.FindObjectsOfType<UI_Btn_Emoticon>().Length);
            emote.Emote();
            Assert.True(_world.BobGets("uc", d => d[2] == me && d[4] == ((int)ChatType.Emote).ToString() && d[3].StartsWith("712")));
        }

        [Fact]
        public void ABlockedPlayerIsNotHeard()
        {
            BobJoinsAlice();
            var typed = new List<string>();
            CoreMessageManager.AddListener<ChatTypedMessage>("Network.uct", m => typed.Add(m.TypedMessage));
            BuddyXtHandler.RequestBuddyBlock("Bob");
            Assert.True(_world.Wait(() => _world.Buddies.IsBlocked("Bob")));
            _world.BobSays("hello", ChatType.Safe);
            Assert.True(_world.BobGets("uc", d => d[3] == "hello"));
            BuddyXtHandler.RequestBuddyUnblock("Bob");
            Assert.True(_world.Wait(() => !_world.Buddies.IsBlocked("Bob")));
            _world.BobSays("friend", ChatType.Safe);
            Assert.True(_world.Wait(() => typed.Contains("friend")));
            Assert.Equal(new[] { "friend" }, typed);
        }
    }
}
