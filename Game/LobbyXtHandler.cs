/// <summary>
/// Sends lobby requests to the server: create or join-pack by minigame def id, join by lobby id,
/// and leave, start and abort with no parameters.
/// </summary>
public static class LobbyXtHandler
{
    public static void RequestCreate(string minigameDefId)
    {
        NetworkManager.MakeRequest("lc", new string[] { minigameDefId });
    }

    public static void RequestJoin(int lobbyId)
    {
        NetworkManager.MakeRequest("lj", new string[] { lobbyId.ToString() });
    }

    public static void RequestJoinPack(string minigameDefId)
    {
        NetworkManager.MakeRequest("ljp", new string[] { minigameDefId });
    }

    public static void RequestLeave()
    {
        NetworkManager.MakeRequest("ll", new string[0]);
    }

    public static void RequestStart()
    {
        NetworkManager.MakeRequest("ls", new string[0]);
    }

    public static void RequestAbort()
    {
        NetworkManager.MakeRequest("la", new string[0]);
    }
}
