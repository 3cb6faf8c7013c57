using System;

/// <summary>
/// Where the game's servers are: the web login API and the socket server. Every address comes from
/// here and points at this machine (127.0.0.1) unless the environment says otherwise
/// (GAME_WEB_API_URL, GAME_SERVER_HOST, GAME_SERVER_PORT); the start or a test may set them.
/// The code's own fixed hosts are never called.
/// </summary>
public static class ServerSettings
{
	public static string webAPIURL = FromEnv("GAME_WEB_API_URL", "http://127.0.0.1:9340/");
	public static string gameServerHost = FromEnv("GAME_SERVER_HOST", "127.0.0.1");
	public static int gameServerPort = int.Parse(FromEnv("GAME_SERVER_PORT", "9339"));

	private static string FromEnv(string inName, string inDefault)
	{
		string value = Environment.GetEnvironmentVariable(inName);
		return string.IsNullOrEmpty(value) ? inDefault : value;
	}

	/// <summary>
	/// The address used to tell whether the network is reachable (the web API itself).
	/// </summary>
	public static string ReachabilityURL
	{
		get { return webAPIURL; }
	}

	/// <summary>
	/// A server environment pointing at the configured addresses (the tier's debug flag is kept).
	/// </summary>
	public static ServerEnvironment Apply(ServerEnvironment inTierEnvironment)
	{
		bool debug = inTierEnvironment != null && inTierEnvironment.isDebug;
		ServerEnvironment env = new ServerEnvironment(webAPIURL, string.Empty, gameServerHost, gameServerPort, gameServerPort, debug);
		env.blueboxURL = gameServerHost;
		return env;
	}
}
