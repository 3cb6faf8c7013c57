using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using LitJson;
using SmartFoxClientAPI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// The running program for the social jobs: the managers the start makes (BuddyManager and
    /// JagManager beside them), logged in as "Alice" to the server stand-in on free loopback ports.
    /// "Bob" is another player on the same server, a bare socket client the test drives.
    /// </summary>
    public class SocialWorld : IDisposable
    {
        public readonly GameServer Server;
        public readonly BuddyManager Buddies;
        public readonly JagManager Jags;
        SmartFoxClient _bob;
        public readonly List<string[]> BobGot = new List<string[]>();

        public SocialWorld()
        {
            Server = Network.ServerStandIn.StartClean();
            Server.CreateAccount("Alice", "secret");
            Server.CreateAccount("Bob", "secret");

            var go = new GameObject("managers");
            go.AddComponent<GlobalSettingsManager>();
            go.AddComponent<NetworkManager>();
            go.AddComponent<RealServerManager>();
            go.AddComponent<FakeServerManager>();
            go.AddComponent<AccountListManager>();
            go.AddComponent<RoomManager>();
            go.AddComponent<AJPWWindowManager>();
            Jags = go.AddComponent<JagManager>();
            go.AddComponent<AchievementManager>();
            Buddies = new GameObject("BuddyManager").AddComponent<BuddyManager>();
            Player.Run(3);
            LoginStatus? status = null;
            CoreMessageManager.AddListener("OnLogin", m => status = m.GetParam<LoginStatus>("status"));
            NetworkManager.Login("Alice", "secret");
            Assert.True(Wait(() => status != null));
            Assert.Equal(LoginStatus.Success, status);
        }

        public void Dispose()
        {
            if (_bob != null) _bob.Disconnect();
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            Server.Dispose();
        }

        /// <summary>Runs frames (pausing for the real sockets) until the condition holds.</summary>
        public bool Wait(Func<bool> inCondition, int inMillis = 8000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(inMillis);
            while (DateTime.UtcNow < end)
            {
                if (_bob != null) _bob.ProcessEventQueue();
                if (inCondition()) return true;
                Player.Step();
                Thread.Sleep(3);
            }
            return inCondition();
        }

        /// <summary>Alice joins the hub's room and its level loads (what waits for a level then runs).</summary>
        public void EnterHub()
        {
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(Wait(() => RoomManager.instance.CurrentLevelDef != null && !CoreLoadingManager.IsLoading));
        }

        /// <summary>Bob logs in (web login for his token, then the game zone).</summary>
        public void BobLogsIn()
        {
            string body;
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "screen_name", "Bob" }, { "password", "secret" } });
                body = http.PostAsync(Server.WebApiUrl + "login", form).Result.Content.ReadAsStringAsync().Result;
            }
            string token = (string)JsonMapper.ToObject(body)["game_auth_token"];
            _bob = new SmartFoxClient();
            bool loggedIn = false;
            _bob.OnConnection += (ok, error) => _bob.Login("game", "Bob", token, 0);
            _bob.OnExtensionResponse += (data, type) =>
            {
                if (type == SmartFoxClient.XtMsgType.Json) loggedIn = true;
                else BobGot.Add((string[])data);
            };
            _bob.Connect(Server.Host, Server.Port);
            Assert.True(Wait(() => loggedIn));
        }

        public void BobLogsOut()
        {
            _bob.Disconnect();
            _bob = null;
        }

        /// <summary>Bob sends a request (command, parameters).</summary>
        public void Bob(string inCmd, params string[] inParams)
        {
            _bob.SendXtMessage(inCmd, inParams, -1);
        }

        /// <summary>True once Bob got a reply of that command (and the test's extra check on it).</summary>
        public bool BobGets(string inCmd, Func<string[], bool> inCheck = null)
        {
            return Wait(() => BobGot.Exists(d => d[0] == inCmd && (inCheck == null || inCheck(d))));
        }

        /// <summary>
        /// A server push that no stand-in sends (it needs a service the stand-in lacks), handed to
        /// the program where the socket hands it over.
        /// </summary>
        public static void Push(params string[] inData)
        {
            NetworkManager.instance.OnStrMessageReceived(inData);
        }

        /// <summary>True once the server got this request from Alice.</summary>
        public bool ServerGot(string inCmd, Func<string[], bool> inCheck = null)
        {
            return Wait(() => Server.Received.Exists(r => r[0] == "Alice" && r[1] == inCmd && (inCheck == null || inCheck(r))));
        }
    }
}
