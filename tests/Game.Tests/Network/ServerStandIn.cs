using System.IO;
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
            UserInfo.Clear();
            var server = new GameServer(Path.Combine(Application.dataPath, "Resources", "Charts"));
            server.Start();
            ServerSettings.webAPIURL = server.WebApiUrl;
            ServerSettings.gameServerHost = server.Host;
            ServerSettings.gameServerPort = server.Port;
            return server;
        }
    }
}
