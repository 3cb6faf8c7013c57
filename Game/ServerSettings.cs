using System;

/// <summary>
/// Where the game's servers are: the web login API, the socket server and the help desk. Every address comes from
/// here and points at this machine (127.0.0.1) unless the environment says otherwise
/// (GAME_WEB_API_URL, GAME_SERVER_HOST, GAME_SERVER_PORT, GAME_HELP_DESK_URL); the start or a test may set them.
/// The code's own fixed hosts are never called.
/// </summary>
public static class ServerSettings
{
	public static string webAPIURL = FromEnv("GAME_WEB_API_URL", "http://127.0.0.1:9340/");
	public static string gameServerHost = FromEnv("GAME_SERVER_HOST", "127.0.0.1");
	public static int gameServerPort = int.Parse(FromEnv("GAME_SERVER_PORT", "9339"));

	/// <summary>
	/// The help desk (help articles, tickets, feedback). URLChartData's addresses name it at its
	/// default place (HELP_DESK_DEFAULT_URL); they follow this setting (GAME_HELP_DESK_URL).
	/// </summary>
	public const string HELP_DESK_DEFAULT_URL = "http://127.0.0.1:8089/";
	public static string helpDeskURL = FromEnv("GAME_HELP_DESK_URL", HELP_DESK_DEFAULT_URL);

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
	/// A chart's address, moved from the help desk's default place to the configured one.
	/// </summary>
	public static string Local(string inURL)
	{
		return inURL != null && inURL.StartsWith(HELP_DESK_DEFAULT_URL) ? helpDeskURL + inURL.Substring(HELP_DESK_DEFAULT_URL.Length) : inURL;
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
