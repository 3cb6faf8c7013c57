using System;
using System.IO;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests.Network
{
    /// <summary>A clean program (frames, bus, saves, user) and the server stand-in on free loopback ports, the settings pointed at it.</summary>
    static class ServerStandIn
    {
        public static GameServer StartClean()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            PlayerPrefs.DeleteAll();
            CoreLocalSaveManager.instance.DeleteAll();
            UserInfo.Clear();
            var server = new GameServer(Path.Combine(Application.dataPath, "Resources", "Charts"));
            server.Start();
            ServerSettings.webAPIURL = server.WebApiUrl;
            ServerSettings.gameServerHost = server.Host;
            ServerSettings.gameServerPort = server.Port;
            return server;
        }

        /// <summary>
        /// A clean program started as the start does with --online: its stand-ins (account player with
        /// its parent's e-mail; inBefore may set the account up), the splash, the login menu; then logged
        /// in to the hub through the menu when asked.
        /// </summary>
        public static GameServer StartTheProgram(bool inLogIn, Action<GameServer> inBefore = null)
        {
            Player.Reset();
            // A start is a new process: no splash error is left over from the last test's dropped connection.
            SplashManager.initError = SplashError.NONE;
            CoreMessageManager.ClearListeners();
            PlayerPrefs.DeleteAll();
            CoreLocalSaveManager.instance.DeleteAll();
            UserInfo.Clear();
            GameStart.Program.StartStandIns();
            if (inBefore != null) inBefore(GameStart.Program.Server);
            Assert.Equal(0, GameStart.Program.Run(false, inLogIn));
            return GameStart.Program.Server;
        }

        public static void StopTheProgram()
        {
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            GameStart.Program.StopStandIns();
            AssetBundle.assetResolver = null;
        }

        /// <summary>
        /// The login menu's first play, start new: of the starting avatars (ListChartData 18724) the second
        /// is picked, then the name window's name is taken (OK). Returns the picked avatar's def id.
        /// </summary>
        public static string StartNew()
        {
            AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login).BtnClicked_FirstPlay_StartNew();
            UI_Window_AvatarCreate create = Screens.ScreenWorld.WaitOpen<UI_Window_AvatarCreate>("UI_Window_AvatarCreate");
            UI_Btn_AvatarSelect[] avatars = null;
            Assert.True(RunUntil(() => (avatars = create.GetComponentsInChildren<UI_Btn_AvatarSelect>()).Length == ListChartData.GetDefWithDefID("18724").refs.Count && avatars[1].spawnedAvatar != null));
            avatars[1].BtnClicked_AvatarButton();
            Assert.True(RunUntil(() => !string.IsNullOrEmpty(create.labelAvatarName.text)));
            create.BtnClicked_CreateAccount_Next();
            UI_Window_CreateAName names = Screens.ScreenWorld.WaitOpen<UI_Window_CreateAName>("UI_Window_CreateAName");
            Assert.True(RunUntil(() => names.nameGenerator.nameSelector03.localizedID != "-1"));
            names.BtnClicked_OK();
            return avatars[1].avatarDef.defID;
        }

        /// <summary>The popup with this id once it is open (real time, for the replies).</summary>
        public static FENSANOR.NGUI.UIPopup WaitPopup(string inId, int inMillis = 8000)
        {
            FENSANOR.NGUI.UIPopup popup = null;
            Assert.True(RunUntil(() => (popup = AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>(inId)) != null && popup.IsOpen, inMillis), "no " + inId);
            return popup;
        }

        /// <summary>Runs frames, pausing for the real sockets and HTTP, until the condition holds or the time is up.</summary>
        public static bool RunUntil(Func<bool> inCondition, int inMillis = 8000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(inMillis);
            while (DateTime.UtcNow < end)
            {
                if (inCondition()) return true;
                Player.Step();
                Thread.Sleep(3);
            }
            return inCondition();
        }
    }
}
