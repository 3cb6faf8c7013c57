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
    /// shipped Chat chart and the super-naughty words of the Global chart).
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
    }
    /// <summary>
    /// Chat on the server stand-in with Bob in the room: typed chat, also from the chat window of an
    /// account a moderator let type (its lines, Bob's, in the chat history; a word it does not know; a
    /// banned word reported), the bubble chat window's phrases and the emotes window's emotes reach
    /// the room; a player who blocked Bob no longer hears him.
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
        public void ATypingAccountsChatWindowLinesAndBobsLandInTheChatHistory()
        {
            // A moderator lets Alice type; it holds from her next login.
            _world.Server.SetChatType("Alice", (int)AccountChatType.Typed);
            DenShop.DenShopWorld.Relogin();
            DenShop.DenShopWorld.CloseTheLoginWindows();
            Assert.True(UserInfo.Me.CanTypeChat);
            BobJoinsAlice();
            UI_HUD.instance.BtnClicked_Chat();
            UI_Window_Chat chat = null;
            Assert.True(_world.Wait(() => (chat = AJPWWindowManager.GetWindow<UI_Window_Chat>("UI_Window_Chat")) != null && chat.IsOpen));

            // A word the chat does not know is answered, and the line stays to be mended.
            chat.chatInput.value = "hi zqxjv";
            chat.Chat();
            FENSANOR.NGUI.UIPopup unknown = null;
            Assert.True(_world.Wait(() => (unknown = AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_OK")) != null && unknown.IsOpen));
            Assert.Equal("The chat does not know a word in red. Please change it.", unknown.Message);
            Screens.ScreenWorld.Click(unknown, "btn_ok");
            Assert.True(chat.IsOpen);

            // A known line reaches Bob, and the server's echo her history, as hers, and her repost list.
            chat.chatInput.value = "hello friend";
            chat.Chat();
            Assert.True(_world.BobGets("uc", d => d[2] == UserInfo.Me.User.sfsUserId.ToString() && d[3] == "hello friend"));
            UI_Item_ChatHistory mine = null;
            Assert.True(_world.Wait(() => (mine = UI_ChatHistory.instance.historyLog.Find(r => r.labelMessage.text == "hello friend")) != null));
            Assert.True(mine.IsMe);
            Assert.Equal("hello friend", UI_ChatHistory.instance.repostChatList[0].message);
            // Bob's line lands there too, as his.
            _world.BobSays("friend", ChatType.Safe);
            UI_Item_ChatHistory his = null;
            Assert.True(_world.Wait(() => (his = UI_ChatHistory.instance.historyLog.Find(r => r.labelMessage.text == "friend")) != null));
            Assert.False(his.IsMe);

            // A banned word closes the chat, and the moderators hear the line.
            Assert.True(_world.Wait(() => !chat.IsOpenOrOpening));
            UI_HUD.instance.BtnClicked_Chat();
            Assert.True(_world.Wait(() => (chat = AJPWWindowManager.GetWindow<UI_Window_Chat>("UI_Window_Chat")) != null && chat.IsOpen));
            chat.chatInput.value = "hi badword";
            chat.Chat();
            Assert.True(_world.ServerGot("fsnw", r => r[2] == "hi badword"));
            Assert.True(_world.Wait(() => !chat.IsOpen));
            Assert.False(_world.BobGot.Exists(d => d[0] == "uc" && d[3].Contains("badword")));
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
