using static Game.Tests.Network.ServerStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Network
{
    /// <summary>
    /// The network jobs through the program's own managers: the web login and socket server
    /// (the server stand-in, started here on free loopback ports) and the offline fake server.
    /// </summary>
    public class NetworkJobTests : IDisposable
    {
        readonly GameServer _server;
        LoginStatus? _loginStatus;

        public NetworkJobTests()
        {
            // The program as the start makes it, at its login menu, with the server stand-in up.
            _server = StartTheProgram(false);
            CoreMessageManager.AddListener("OnLogin", m => _loginStatus = m.GetParam<LoginStatus>("status"));
        }

        public void Dispose()
        {
            StopTheProgram();
        }

        void LogIn(string inName, string inPassword)
        {
            _loginStatus = null;
            NetworkManager.Login(inName, inPassword);
            Assert.True(RunUntil(() => _loginStatus != null));
            // A refused login is reported twice (web reply, then the API-login step): let it pass.
            LoginStatus first = _loginStatus.Value;
            Player.Run(10);
            _loginStatus = first;
        }

        [Fact]
        public void LogInWithNameAndPasswordFromTheLoginMenu()
        {
            UI_Window_Account_Login login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login);
            login.BtnClicked_FirstPlay_LogIn();
            login.UserName = GameStart.Program.ONLINE_USER;
            login.Password = "wrong";
            login.BtnClicked_LogIn();
            FENSANOR.NGUI.UIPopup refused = WaitPopup("UI_Popup_OK");
            Assert.Equal(LocalizationChartData.GetString("32959"), refused.Message);
            Screens.ScreenWorld.Click(refused, "btn_ok");

            login.Password = GameStart.Program.ONLINE_PASSWORD;
            login.BtnClicked_LogIn();
            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
            Assert.True(NetworkManager.IsLoggedIn);
            Assert.Equal(GameStart.Program.ONLINE_USER, UserInfo.Me.UserName);
            Assert.Same(UserInfo.Me, UserInfo.GetByUserName(GameStart.Program.ONLINE_USER));
        }

        [Fact]
        public void LogInOfflineThroughTheFakeServer()
        {
            NetworkManager.LoginToFakeServer();
            Assert.True(RunUntil(() => _loginStatus != null, 2000));
            Assert.Equal(LoginStatus.Success, _loginStatus);
            Assert.True(NetworkManager.IsFakeServerMode);
            Assert.True(NetworkManager.IsLoggedIn);
            Assert.Equal("Offline", UserInfo.Me.UserName);

            // A user var goes to the offline server, which keeps it in the local save.
            UserInfo.Me.SetUserVar("30001", 7, true);
            RunUntil(() => PlayerPrefs.GetString(FakeServerManager.SAVE_KEY, "").Contains("30001"), 1000);
            Assert.True(PlayerPrefs.GetString(FakeServerManager.SAVE_KEY, "").Contains("\"30001\":7"), PlayerPrefs.GetString(FakeServerManager.SAVE_KEY, "") + " / " + Player.LastException);
            Assert.Equal(7, UserInfo.Me.GetUserVar("30001"));
        }

        [Fact]
        public void JoinARoomAndLoadItsLevel()
        {
            _server.CreateAccount("walker", "secret");
            LogIn("walker", "secret");
            bool levelLoaded = false;
            CoreMessageManager.AddListener("LevelLoaded", m => levelLoaded = true);
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(RunUntil(() => levelLoaded && !CoreLoadingManager.IsLoading));
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            Assert.NotNull(GameObject.Find("TownCenter"));
            Assert.True(RealServerManager.RoomId > 0);
        }

        [Fact]
        public void AReplyDuringALevelLoadIsHeldUntilTheLoadEnds()
        {
            NetworkManager.LoginToFakeServer();
            Assert.True(RunUntil(() => _loginStatus == LoginStatus.Success, 2000));
            // In a world level (in the menu level the join's reply is let through).
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
            int joined = 0;
            CoreMessageManager.AddListener<RoomJoinSuccessMessage>("Network.rj.success", m => joined += m.LevelDef.defID == "1446" ? 1 : 0);

            // The beach is joined and loads behind the load screen; the hub's join answered meanwhile waits for it.
            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1448"));
            Assert.True(RunUntil(() => CoreLoadingManager.QueueMessages, 2000));
            RoomXtHandler.RequestJoinRoom("TownCenter#0");
            Player.Run(2);
            Assert.True(CoreLoadingManager.QueueMessages);
            Assert.Equal(0, joined);

            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1448" && !CoreLoadingManager.QueueMessages, 2000));
            Player.Run(2);
            Assert.Equal(1, joined);
        }

        [Fact]
        public void DisconnectWithAReason()
        {
            _server.CreateAccount("leaver", "secret");
            LogIn("leaver", "secret");
            Assert.Equal(1, _server.SessionCount);

            NetworkManager.Disconnect(DisconnectReason.Manual);
            Assert.True(RunUntil(() => !NetworkManager.IsConnected && UserInfo.Me.UserName == string.Empty));
            Assert.Equal(DisconnectReason.Manual, NetworkManager.DisconnectReason);
            Assert.True(RunUntil(() => _server.SessionCount == 0));
        }
    }
}
