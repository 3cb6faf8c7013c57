using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xt;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Chat: typed text through the program's local word filter (ChatManager over the Chat chart),
    /// the canned bubble phrases (BubbleChat over the List chart), and chat coming back from the
    /// room ("uc") as typed, bubble and emote messages.
    /// </summary>
    public class ChatTests
    {
        internal static void LoadCharts()
        {
            var global = ScriptableObject.CreateInstance<GlobalChartData>();
            global.LoadCSV("DefID,Name,Int,Float,String,Bool\n17457,ChatMaxLength,80,,,\n27288,JagMaxLength,80,,,\n"
                + "90001,SuperNaughtyWords,,,\"badword,worse\",\n");
            global.SetInstance();
            var words = ScriptableObject.CreateInstance<ChatChartData>();
            words.LoadCSV("DefID,Name,Weight,UsageFlags,Misspellings\nhello,,10,0,helo\nfriend,,5,0,\nhi,,5,0,\n");
            words.SetInstance();
            var lists = ScriptableObject.CreateInstance<ListChartData>();
            lists.LoadCSV("DefID,Name,LocalizedNameRef,Refs,Strings\n29413,BubbleCategories,-1,\"ListChartData,29414\",\n"
                + "29414,Greetings,5001,\"LocalizationChartData,5002,5003\",\n");
            lists.SetInstance();
            var text = ScriptableObject.CreateInstance<LocalizationChartData>();
            text.LoadCSV("DefID,Name,String\n5001,Greet,Greetings\n5002,Hi,Hi there!\n5003,Bye,See you!\n");
            text.SetInstance();
        }

        [Fact]
        public void TypedChatIsFilteredLocallyAndBlockedWordsAreFlagged()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            LoadCharts();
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

        [Fact]
        public void BubblePhrasesAndChatFromTheRoom()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            UserInfo.Clear();
            LoadCharts();
            BubbleChat.Init();
            Assert.Equal(1, BubbleChat.Chat.CategoryCount);
            Assert.Equal(new[] { "5001", "5002", "5003" }, BubbleChat.Chat.GetCategoryDefIds(0));
            Assert.Equal("5003", BubbleChat.Chat.GetLocalizationDefId(0, 2));
            Assert.Equal("5001", BubbleChat.Chat.GetLocalizationDefId(-1, 0));
            Assert.Equal("Greetings", BubbleChat.Chat.GetString(-1, 0));
            Assert.Equal("Hi there!", BubbleChat.Jag.GetString("0,1"));

            // uc: user 7 says something typed, then a bubble phrase, then an emote.
            var typed = new List<string>();
            var bubbles = new List<string>();
            var emotes = new List<ChatEmoteMessage>();
            CoreMessageManager.AddListener<ChatTypedMessage>("Network.uct", m => typed.Add(m.TypedMessage), "7");
            CoreMessageManager.AddListener<ChatBubbleMessage>("Network.ucb", m => bubbles.Add(m.GetMessage()), "7");
            CoreMessageManager.AddListener<ChatEmoteMessage>("Network.AvatarShowEmote", m => emotes.Add(m), "7");
            XtRouter.OnStringMessage(new[] { "uc", "-1", "7", "hello friend", ((int)ChatType.Safe).ToString() });
            XtRouter.OnStringMessage(new[] { "uc", "-1", "7", "5002", ((int)ChatType.Bubble).ToString() });
            XtRouter.OnStringMessage(new[] { "uc", "-1", "7", "3001", ((int)ChatType.Emote).ToString() });
            XtRouter.OnStringMessage(new[] { "uc", "-1", "8", "not for 7", ((int)ChatType.Safe).ToString() });
            Assert.Equal(new[] { "hello friend" }, typed);
            Assert.Equal(new[] { "Hi there!" }, bubbles);
            Assert.Single(emotes);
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
    /// <summary>Typed chat on the server stand-in: the room hears it, and so does the sender.</summary>
    public class RoomChatTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void TypedChatReachesTheRoomAndComesBackToTheSender()
        {
            _world.EnterHub();
            _world.BobLogsIn();
            _world.Bob("rj", RoomManager.instance.CurrentRoomName, "0");
            Assert.True(_world.BobGets("rj"));
            string me = UserInfo.Me.User.sfsUserId.ToString();
            var typed = new List<string>();
            CoreMessageManager.AddListener<ChatTypedMessage>("Network.uct", m => typed.Add(m.TypedMessage), me);

            ChatXtHandler.SendTypedChatMessage("hello friend");
            Assert.True(_world.BobGets("uc", d => d[2] == me && d[3] == "hello friend" && d[4] == ((int)ChatType.Safe).ToString()));
            Assert.True(_world.Wait(() => typed.Contains("hello friend")));
        }
    }
}
