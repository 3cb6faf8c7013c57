using System.Collections.Generic;
using System.Net.Http;
using SmartFoxClientAPI;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>Other players in the hub, through the server stand-in (ac, au, az, ag, ar).</summary>
    public partial class WorldJobTests
    {
        [Fact]
        public void AnotherPlayerArrivesMovesAndLeaves()
        {
            EnterTheHubOnline();
            // A second player on its own socket: logs in, joins the same room, walks, leaves.
            NewAccount("friend");
            string body;
            using (HttpClient http = new HttpClient())
            {
                FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "screen_name", "friend" }, { "password", "secret" } });
                body = http.PostAsync(_server.WebApiUrl + "login", form).Result.Content.ReadAsStringAsync().Result;
            }
            SmartFoxClient friendClient = new SmartFoxClient();
            bool loggedIn = false;
            friendClient.OnConnection += (ok, error) => friendClient.Login("game", "friend", (string)LitJson.JsonMapper.ToObject(body)["game_auth_token"], 0);
            friendClient.OnExtensionResponse += (data, type) => loggedIn |= type == SmartFoxClient.XtMsgType.Json;
            friendClient.Connect(_server.Host, _server.Port);
            Assert.True(Network.ServerStandIn.RunUntil(() => { friendClient.ProcessEventQueue(); return loggedIn; }));

            friendClient.SendXtMessage("rj", new[] { RoomManager.instance.CurrentRoomName, "0" }, -1);
            Assert.True(Network.ServerStandIn.RunUntil(() => AvatarManager.GetByUserName("friend") != null));
            ActorBase friend = AvatarManager.GetByUserName("friend");
            Assert.IsType<Avatar_Network>(friend);

            friendClient.SendXtMessage("au", new[] { "1", "4", "0", "5", "0" }, -1);
            Assert.True(Network.ServerStandIn.RunUntil(() => Vector3.Distance(friend.transform.position, new Vector3(4f, 0f, 5f)) < 0.5f));

            // The other player closes the customiser with a new look (az): the room sees it.
            string friendAvatar = ((AvatarInfo)friend.info).invId.ToString();
            friendClient.SendXtMessage("az", new[] { friendAvatar, "0", "1", friendAvatar, "0", "0", "3002", "3003", "3001", "3004", "-1", "-1", "1", "0" }, -1);
            Assert.True(Network.ServerStandIn.RunUntil(() => ((AvatarInfo)friend.info).colorBody1DefID == "3002"));
            Assert.True(((AvatarInfo)friend.info).hasEyelashes);

            // Tapping the other player asks for their profile ("ag"): online, with the avatar they wear.
            AvatarGetMessage profile = null;
            CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", m => profile = m, "friend");
            AvatarXtHandler.RequestAvatarGet("friend");
            Assert.True(Network.ServerStandIn.RunUntil(() => profile != null));
            Assert.Same(friend.info, profile.AvatarInfo);

            friendClient.Disconnect();
            Assert.True(Network.ServerStandIn.RunUntil(() => friend == null));
            Assert.Null(AvatarManager.GetByUserName("friend"));
        }

    }
}
