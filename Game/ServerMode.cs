/// <summary>
/// Server mode when requested through RegisterServer.
/// It specifies whether to connect to a real or fake server. Any
/// other mode besides RealServer means we will always connect to a fake
/// server.
/// </summary>
public enum ServerMode
{
    /// <summary>
    /// Generally means the server is non-existent; i.e. this is the main menu DLL.
    /// </summary>
    FakeServer,

    /// <summary>
    /// Explicit.  A real server remote using Telepathy is being used.
    /// </summary>
    RealServer,
}
