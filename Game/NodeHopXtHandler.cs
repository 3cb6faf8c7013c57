/// <summary>
/// Sends the "nd" node-hop request to the server with no parameters.
/// </summary>
public static class NodeHopXtHandler
{
    public static void RequestDrainNodeHop()
    {
        NetworkManager.MakeRequest("nd", new string[0]);
    }
}
