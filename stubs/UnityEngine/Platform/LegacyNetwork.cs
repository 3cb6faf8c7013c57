// Stand-in for the game engine's legacy multiplayer API (Network, MasterServer, HostData) (not the engine):
// there is no master server here, so no host is ever listed and no connection is made.
using System;

namespace UnityEngine
{
    public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -1, ConnectionFailed = 15 }
    public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }

    public sealed class HostData
    {
        public string gameName { get; set; } = "";
    }

    public sealed class MasterServer
    {
        public static void RequestHostList(string gameTypeName) { }
        public static HostData[] PollHostList() { return new HostData[0]; }
        public static void RegisterHost(string gameTypeName, string gameName) { }
    }

    public sealed class Network
    {
        public static bool HavePublicAddress() { return false; }
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
        public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
    }
}
