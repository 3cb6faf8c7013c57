using System;
using System.IO;
using System.Threading;
using GameServerStandIn;
using UnityEngine;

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
