/*
 * Runs the client's network session. It takes a server environment from the configured tier and
 * performs web API logins as HTTP coroutines. It then connects and logs in to the game socket
 * through RealServerManager or FakeServerManager, depending on the current server mode. Login
 * progress lives in _state, which the message listeners added in Init read to choose the next
 * step: connect after a web login, log in after a socket connect, or reconnect or reset after a
 * lost connection. Outgoing Xt commands are throttled per command name through static timing
 * tables, and queued incoming messages are drained each update.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text;
using System.Security.Cryptography;
using System.Security;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Diagnostics;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

using Debug = UnityEngine.Debug;

using Xt;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Many static members, such as the endpoint URLs, ServerDeployState and SessionID, dereference
/// instance directly, so they need the singleton to exist before they are read.
/// </summary>
public class NetworkManager : SingletonManagerBase<NetworkManager>
{
	public enum HTTPType { GET=0, POST, PUT, DELETE };
	/// <summary>
	/// Any value other than None makes IsLoggingIn true. OnLoginEvent sets it back to None when a
	/// final login result arrives, and OnSfsLoginEvent does the same for the create-account path.
	/// </summary>
	public enum LoginState { None=0, Game, CreateAccount, SwitchServer }

	/// <summary>
	/// Endpoint paths are appended to _webAPIURL by the Endpoint properties below with no separator
	/// of their own.
	/// </summary>
	private const string ENDPOINT_LOGIN = "login";
	private const string ENDPOINT_GAME_AUTH_TOKEN = "game_auth_token";
	private const string ENDPOINT_GET_SERVER_FOR_CREATE_ACCOUNT = "available_game_servers";
	private const string ENDPOINT_PASSWORD_RESET = "password_reset";
	private const string ENDPOINT_DEV_LOGIN = "developer_login";
	/// <summary>
	/// String.Format template: DoResendParentEmail puts UserName into {0} and "mobile" into {1}.
	/// </summary>
	private const string ENDPOINT_RESEND_PARENT_EMAIL = "game_account/{0}/resend_activation_email/{1}";
	/// <summary>
	/// String.Format template: DoUpdateParentEmail puts UserName into {0} and the new email into
	/// {1}, then appends the query string.
	/// </summary>
	private const string ENDPOINT_UPDATE_PARENT_EMAIL = "game_account/{0}/user/{1}";
	
	public static bool AutoLogin = true;
	/// <summary>
	/// Same prefix that the listener names registered in Init begin with.
	/// </summary>
	public const string NETWORK_MESSAGE = "Network.";
	public bool debugVerbose;
	public bool DebugVerbose { get { return debugVerbose; } }
	/// <summary>
	/// Set by SetConfig from the tier. Successful web logins may then overwrite its sfsURL and
	/// blueboxURL before it is handed to RealServerManager.SetServerConfig.
	/// </summary>
	private ServerEnvironment _serverEnvironment;
	
	// Server environment (dev, stage, and prod)
	// Change these as needed to make the game talk to a particular server cluster
	private static ServerEnvironment _envProd = new ServerEnvironment (
		"https://api.game.example/",
		string.Empty,
		string.Empty,
		443,
		80,
		false);
	private static ServerEnvironment _envStage = new ServerEnvironment (
		"https://stage-api.game.example/",
		string.Empty,
		string.Empty,
		443,
		80,
		true);
	private static ServerEnvironment _envDev = new ServerEnvironment (
		"https://dev-api.game.example/",
		"dev-game.game.example",
		string.Empty,
		443,
		80,
		true);
	private static ServerEnvironment _envEric = new ServerEnvironment(
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.3.74",
		9339,
		80,
		true);
	private static ServerEnvironment _envColter = new ServerEnvironment(
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.236",
		9339,
		80,
		true);
	private static ServerEnvironment _envShep = new ServerEnvironment(
		"https://dev2-api.game.example:8000/",
		string.Empty,
		string.Empty,
		9339,
		80,
		true);
	private static ServerEnvironment _envMike = new ServerEnvironment (
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.24",
		9339,
		80,
		true);
	private static ServerEnvironment _envJared = new ServerEnvironment (
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.12",
		9339,
		80,
		true);
	private static ServerEnvironment _envMatt = new ServerEnvironment (
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.133",
		9339,
		80,
		true);
	private static ServerEnvironment _envAustin = new ServerEnvironment (
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.137",
		9339,
		80,
		true);
	private static ServerEnvironment _envWayne = new ServerEnvironment (
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.235",
		9339,
		80,
		true);
	private static ServerEnvironment _envPreston = new ServerEnvironment (
		"https://dev-api.game.example/",
		string.Empty,
		"10.0.1.141",
		9339,
		80,
		true);
	
	/// <summary>
	/// When this is RC, every web login and server-list request adds rc_token to its form or query.
	/// </summary>
	[SerializeField]
	private ServerDeployState _serverDeployState;
	/// <summary>
	/// Chooses between RealServerManager and FakeServerManager in each dispatching method. Login
	/// and LoginToCreateAccount set it directly; SetServerMode applies the offline-only override.
	/// </summary>
	private ServerMode _serverMode;
	/// <summary>
	/// Filled from a successful web login response and sent as the password of the socket login.
	/// The create-account path empties it.
	/// </summary>
	private string _gameAuthToken;
	/// <summary>
	/// Taken from the login response, or from the token passed to LoginWithGameAuthToken. It is
	/// reused for parent-email updates and for saved login info.
	/// </summary>
	private string _webAuthToken;
	[SerializeField]
	private string _releaseCandidateToken;
	public bool isDeveloperMode;
	
	/// <summary>
	/// Passed to every real socket Login call. The SessionID setter clamps it at zero.
	/// </summary>
	private int _sessionID = 0;
	
	private LoginState _state = LoginState.None;
	
	//For throttling command overuse (mostly for Level_Minigame actions
	private static Dictionary<string, float> _lastRequestTimes = new Dictionary<string, float>();
	/// <summary>
	/// Per-command minimum gap in seconds, checked before the chart default in MakeRequest. Both
	/// timing tables are static, so they outlive a manager instance; Init clears only
	/// _lastRequestTimes.
	/// </summary>
	private static Dictionary<string, float> _redundantCmdTimeOverrides = new Dictionary<string, float>();
	
	/// <summary>
	/// Base for all web endpoints. Paths are appended directly, so the base must end with a
	/// separator, as the environment URLs above do.
	/// </summary>
	private string _webAPIURL = string.Empty;
	
	/// <summary>
	/// Result handed to web request callbacks. status is the HTTP code, or -1 with null text when
	/// no body data arrived.
	/// </summary>
	public class WWWResponse
	{
		public int status;
		public string text;
	}

	public static bool IsRealServerMode
	{
		get
		{
			if(instance == null)
				return false;

			return instance._serverMode == ServerMode.RealServer;
		}
	}
	
	public static bool IsFakeServerMode
	{
		get
		{
			if(instance == null)
				return false;

			return instance._serverMode == ServerMode.FakeServer;
		}
	}
	
	/// <summary>
	/// Reports false when the manager for the active mode does not exist.
	/// </summary>
	public static bool IsConnected
	{
		get
		{
			if(IsRealServerMode)
			{
				if(RealServerManager.instance != null)
					return RealServerManager.instance.IsConnected;
			}
			else
			{
				if(FakeServerManager.instance != null)
					return FakeServerManager.instance.IsConnected;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Same dispatch as IsConnected: the active mode's manager decides, and a missing manager reads
	/// as not logged in.
	/// </summary>
	public static bool IsLoggedIn
	{
		get
		{
			if(IsRealServerMode)
			{
				if(RealServerManager.instance != null)
					return RealServerManager.instance.IsLoggedIn;
			}
			else
			{
				if(FakeServerManager.instance != null)
					return FakeServerManager.instance.IsLoggedIn;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// True from the moment a login, create-account or server-switch flow sets _state until a login
	/// result handler resets it.
	/// </summary>
	public static bool IsLoggingIn
	{
		get
		{
			return instance == null ? false : instance._state != LoginState.None;
		}
	}
	
	private static string EndpointLoginUrl
	{
		get { return instance._webAPIURL + ENDPOINT_LOGIN; }
	}
	
	private static string EndpointGameAuthTokenUrl
	{
		get { return instance._webAPIURL + ENDPOINT_GAME_AUTH_TOKEN; }
	}
	
	private static string EndpointAvailableGameServersUrl
	{
		get { return instance._webAPIURL + ENDPOINT_GET_SERVER_FOR_CREATE_ACCOUNT; }
	}
	
	private static string EndpointPasswordResetUrl
	{
		get { return instance._webAPIURL + ENDPOINT_PASSWORD_RESET; }
	}
	
	private static string EndpointDeveloperLogin
	{
		get { return instance._webAPIURL + ENDPOINT_DEV_LOGIN; }
	}

    /// <summary>
    /// Still holds format placeholders; callers must run it through string.Format before use.
    /// </summary>
    private static string EndpointResendParentEmail
    {
        get { return instance._webAPIURL + ENDPOINT_RESEND_PARENT_EMAIL; }
    }

    private static string EndpointUpdateParentEmail
    {
        get { return instance._webAPIURL + ENDPOINT_UPDATE_PARENT_EMAIL; }
    }

	public static string AutoLoginRoomName { get; set; }
	public static string AutoLoginBuddyName { get; set; }
	
	/// <summary>
	/// Reads RealServerManager regardless of the current server mode.
	/// </summary>
	public static string ServerIP { get { return RealServerManager.instance.ServerIP; } }
	/// <summary>
	/// Fixed region, used as a path segment in both server-list requests.
	/// </summary>
	public static string WebRegion { get { return "US"; } }

	/// <summary>
	/// Written before each deliberate disconnect and read by ConnectionLostLogic to choose between
	/// resetting and staying quiet. OnSfsConnectedEvent sets it to Lost, so an unannounced drop is
	/// treated as a timeout.
	/// </summary>
	public static DisconnectReason DisconnectReason { get; set; }

	/// <summary>
	/// Outside real-server mode this is a fixed string, so it never touches RealServerManager.
	/// </summary>
	public static string HashKey
	{
		get
		{
			return IsRealServerMode ? RealServerManager.instance.HashKey : "abc123";
		}
	}
	
	/// <summary>
	/// Zero outside real-server mode.
	/// </summary>
	public static int UserID
	{
		get
		{
			return IsRealServerMode ? RealServerManager.instance.UserID : 0;
		}
	}
	
	/// <summary>
	/// Set by the login coroutines and by SetAndSaveLoginInfo, and cleared in Init and on the
	/// create-account path. It is used for socket login, parent-email URLs and saved login info.
	/// </summary>
	public static string UserName { get; private set; }
	
	public static int? ServerChartVersion { get; set; }

	public static ServerEnvironment ServerEnvironment { get { return instance._serverEnvironment; } }
	
	public static ServerDeployState ServerDeployState
	{
		get
		{ 
			return instance._serverDeployState; 
		}
		
		set
		{
			instance._serverDeployState = value;
		}
	}
	
	public static string ReleaseCandidateToken
	{
		get
		{
			return instance._releaseCandidateToken;
		}
		
		set
		{
			instance._releaseCandidateToken = value;
		}
	}
	
	/// <summary>
	/// Negative values are stored as zero, e.g. setting -5 leaves _sessionID at 0.
	/// </summary>
	public static int SessionID
	{
		get
		{
			return instance._sessionID;
		}
		
		set
		{
			if(value < 0)
				value = 0;

			instance._sessionID = value;
		}
	}

	/// <summary>
	/// Drives IsDev, IsStage and IsProd; it is set only in SetConfig.
	/// </summary>
	private ServerTier serverTier { get; set; }
	
	public string GameAuthToken
	{
		get { return _gameAuthToken; }
	}
	
	public string WebAuthToken
	{
		get { return _webAuthToken; }
	}
	
	public override void Init ()
	{
		Environment.SetEnvironmentVariable("MONO_TLS_SESSION_CACHE_TIMEOUT", "0");

		// Runs first so that _webAPIURL and the environment exist before any coroutine builds an
		// endpoint URL.
		SetConfig(GlobalSettingsManager.instance.serverTier);
		// A new network manager starts a new session: no request of it has been sent yet, no
		// reply of an old one is held, nobody is logged in, and no trade is open.
		_lastRequestTimes.Clear();
		XtRouter.ClearQueuedMessages();
		UserName = null;
		TradeManager.currentTrade = null;
		
		// Each listener must be removed in MOnDestroy with the same name and delegate.
		CoreMessageManager.AddListener("Network.OnSfsConnected", OnSfsConnectedEvent);
		CoreMessageManager.AddListener("Network.OnSfsLogin", OnSfsLoginEvent);
		CoreMessageManager.AddListener("Network.OnSfsConnectionLost", OnSfsConnectionLostEvent);
		CoreMessageManager.AddListener("Network.OnApiLogin", OnApiLoginEvent);
		CoreMessageManager.AddListener("Network.cu", OnCurrencyUpdateEvent);
		CoreMessageManager.AddListener("OnLogin", OnLoginEvent);
		
		// Re-applies the current mode through SetServerMode, so the offline-only override holds
		// from the start.
		SetServerMode(_serverMode);
		// Starts thirty days in the past, so no maintenance looks recent until a maintenance
		// response sets it to now.
		LastMaintenanceMode = DateTime.Now - new TimeSpan(30, 0, 0, 0);

		AvatarXtHandler.ClearAvatarUpdateQueue();
		
		//Init any static Xt handling connections,
		//need this because Unity editor does not clear class static variables
		MinigameXtHandler.Init();
		JagXtHandler.Init();
		RoomXtHandler.Init();
		DenXtHandler.Init();
	}
	
	/// <summary>
	/// Mirrors the registrations in Init one for one.
	/// </summary>
	public override void MOnDestroy ()
	{
		CoreMessageManager.RemoveListener("Network.OnSfsConnected", OnSfsConnectedEvent);
		CoreMessageManager.RemoveListener("Network.OnSfsLogin", OnSfsLoginEvent);
		CoreMessageManager.RemoveListener("Network.OnSfsConnectionLost", OnSfsConnectionLostEvent);
		CoreMessageManager.RemoveListener("Network.OnApiLogin", OnApiLoginEvent);
		CoreMessageManager.RemoveListener("Network.cu", OnCurrencyUpdateEvent);
		CoreMessageManager.RemoveListener("OnLogin", OnLoginEvent);
	}
	
	/// <summary>
	/// Queued Xt messages are dispatched once per update, before avatar update processing.
	/// </summary>
	public override void MUpdate ()
	{
		XtRouter.DequeueMessages();
		
		AvatarXtHandler.Update();
	}
	
	/// <summary>
	/// Besides the focus handling, this runs the connection-lost logic at once. After a pause the
	/// reason is Focus, so about half a second later the core is reset, unless a server switch is
	/// in progress.
	/// </summary>
	public void External_OnApplicationPause(bool inPaused)
	{
		FocusChange(inPaused);
		OnSfsConnectionLostEvent(null);
	}
	
	/// <summary>
	/// Only updates focus state; connection-lost handling is left to the socket events.
	/// </summary>
	public void OnApplicationPause(bool inPaused)
	{
		FocusChange(inPaused);
	}
	
	/// <summary>
	/// On pause, this marks the disconnect reason as Focus so that a later connection loss resets
	/// through CoreReset. It also cancels an open trade, closes a hosted PVP bubble and cancels the
	/// waiting-for-player window. On resume, it rechecks server reachability and requests the
	/// server time.
	/// </summary>
	private void FocusChange (bool inPaused) 
	{
		if(inPaused == true)
		{
			DisconnectReason = DisconnectReason.Focus;

			if(TradeManager.currentTrade != null)
			{
				TradeManager.CancelOrRejectTrade ();
				TradeManager.CloseTradeUI();
			}

			if(Avatar_Local.instance != null && Avatar_Local.instance.ActorUI != null && Avatar_Local.instance.ActorUI.CurrentBubbleState == global::UI_Actor.BubbleState.HostPVP)
			{
				Avatar_Local.instance.ActorUI.CloseHostPVP();
			}

			var window = AJPWWindowManager.GetWindow<UI_Window_WaitingForPlayer>("UI_Window_WaitingForPlayer");
			if(window)
				window.BtnClicked_Cancel();
		}
		else
		{
			// True only when a room manager and its current level exist and the level's defID
			// differs from "1470". It is passed as socketCheck, so the socket test runs only in
			// that case.
			bool isPlayerInDaycare = SingletonManagerBase<RoomManager>.instance != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defID != "1470";

			// The callback receives false only when the device reports no internet at the start. A
			// failed web check resets the core inside CanReachAJPWServers without calling back.
			GCR.instance.StartCoroutine(CanReachAJPWServers((bool connected) =>
			{
				if(!connected)
					NetworkManager.Disconnect(DisconnectReason.Focus);
			}, isPlayerInDaycare));

			// Check JamaaTime regardless of app focus loss.
			FacilitatorXtHandler.RequestJamaaTime();
		}
	}
	
	//Called by UI_Login
	public static void Login(string inUserName, string inPassword, ServerMode inServerMode = ServerMode.RealServer)
	{
		// _state is set before the flow starts, so OnApiLoginEvent and OnLoginEvent know to
		// connect and then request the avatar list. In real mode the web login posts
		// Network.OnApiLogin, whose handler calls Connect; in fake mode Connect runs at once and
		// OnSfsConnectedEvent logs in.
		instance._state = LoginState.Game;
		instance._serverMode = inServerMode;
		
		if(IsRealServerMode)
		{
			GCR.instance.StartCoroutine(DoWebAPILogin(inUserName, inPassword));
		}
		else
		{
			Connect();
		}
	}
	
	public static void LoginWithGameAuthToken(string inUserName, string inToken, ServerMode inServerMode = ServerMode.RealServer)
	{
		// Same flow as Login, but the web step exchanges a saved web auth token instead of a
		// password.
		instance._state = LoginState.Game;
		instance._serverMode = inServerMode;
		
		if(IsRealServerMode)
		{
			GCR.instance.StartCoroutine(DoWebAPIGameAuthToken(inUserName, inToken));
		}
		else
		{
			Connect();
		}
	}
	
	public static void LoginToFakeServer()
	{
		Login(string.Empty, string.Empty, ServerMode.FakeServer);
	}
	
	/// <summary>
	/// Leaves _state and the server mode untouched; the result arrives only as
	/// Network.OnDeveloperLogin with a success flag.
	/// </summary>
	public static void DeveloperLogin(string inUserName, string inPassword)
	{
		GCR.instance.StartCoroutine(DoWebAPIDeveloperLogin(inUserName, inPassword));
	}
	
	/// <summary>
	/// Callers yield on this to wait until the callback has run.
	/// </summary>
	public static IEnumerator WebRequestPost(string inURL, WWWForm inFormData, Action<WWWResponse> inCallback = null)
	{
		yield return GCR.instance.StartCoroutine(WebRequest(UnityWebRequest.Post(inURL, inFormData), inCallback));
	}

	/// <summary>
	/// Sends a raw body with optional headers. Each header entry is set on the request before it is
	/// sent.
	/// </summary>
	public static IEnumerator WebRequestPost(string inURL, byte[] inBodyData, Dictionary<string, string> inHeaders = null, Action<WWWResponse> inCallback = null)
	{
		UnityWebRequest request = new UnityWebRequest();
		request.url = inURL;
		request.method = "POST";
		request.uploadHandler = new UploadHandlerRaw(inBodyData);
		request.downloadHandler = new DownloadHandlerBuffer();

		if(inHeaders != null)
		{
			foreach(var header in inHeaders)
				request.SetRequestHeader(header.Key, header.Value);
		}

        yield return GCR.instance.StartCoroutine(WebRequest(request, inCallback));
	}
	
	private static IEnumerator WebRequestPut(string inURL, string inBodyData, Action<WWWResponse> inCallback = null)
	{
        yield return GCR.instance.StartCoroutine(WebRequest(UnityWebRequest.Put(inURL, inBodyData), inCallback));
	}
	
	public static IEnumerator WebRequestGet(string inURL, Action<WWWResponse> inCallback = null)
	{
        yield return GCR.instance.StartCoroutine(WebRequest(UnityWebRequest.Get(inURL), inCallback));
	}
	
    /// <summary>
    /// Starts the request and, only when a callback is given, polls once per frame. If the request
    /// is still pending after 10 seconds of stopwatch time, it is aborted. Without a callback the
    /// coroutine ends right after Send and nobody observes the result. The stopwatch measures real
    /// time, so game time scaling does not change the timeout.
    /// </summary>
    private static IEnumerator WebRequest(UnityWebRequest inRequest, Action<WWWResponse> inCallback = null)
	{
        var stopwatch = new Stopwatch();
        stopwatch.Start();
        inRequest.Send();

        if (inCallback != null)
        {
            while (!inRequest.isDone)
            {
				float timeElapsedInSeconds = (float)stopwatch.Elapsed.TotalSeconds;

                if (timeElapsedInSeconds < 10)
                {
                    yield return null;
                }
                else
                {
                    inRequest.Abort();
                    break;
                }
            }

            WWWResponse response = new WWWResponse();

            // A reply counts only when the download handler holds data. Otherwise status -1 and
            // null text tell callers the connection failed, which the login coroutines map to
            // Error_Connection.
            if (inRequest.downloadHandler.data != null)
            {
                response.status = (int)inRequest.responseCode;
                response.text = inRequest.downloadHandler.text;
            }
            else
            {
                response.status = -1;
                response.text = null;
            }

            inCallback(response);
        }
	}
	
	private static IEnumerator DoWebAPILogin(string inUserName, string inPassword)
	{
		// Stored before the request, so it stays set even when the login fails.
		UserName = inUserName;

		WWWForm form = new WWWForm();
		form.AddField("screen_name", inUserName);
		form.AddField("password", inPassword);
		form.AddField("ip", GetIPAddress());
		form.AddField("client_version", GlobalSettingsManager.instance.version);
		form.AddField("domain", "mobile");
		
		if(ServerDeployState == ServerDeployState.RC)
		{
			form.AddField("rc_token", ReleaseCandidateToken);
		}

	    var accountLang = SystemLanguage.English;
	    var loginIsFastPass = false;
	    // The lambda below writes these locals, which carries its results past the yield to the
	    // language check and the final Network.OnApiLogin message.
	    var status = LoginStatus.Error_Unknown;
	    var isRegistered = false;
	    var statusCode = -1;

	    yield return GCR.instance.StartCoroutine(WebRequestPost(EndpointLoginUrl, form, www =>
	    {
	        statusCode = www.status;

	        if (statusCode == 200)  // Success
            {
                status = LoginStatus.Success;
                JsonData json = JsonMapper.ToObject(www.text);

                JsonData gameServerResponse = json.Contains("game_server") ? json["game_server"] : null;

                // A missing game_server block, or an err key inside it, counts as maintenance.
                // statusCode becomes 412 while status is still Success, and the switch below then
                // turns it into Error_ServerMaintenance.
                if (gameServerResponse == null || gameServerResponse.Contains("err"))
                {
                    // Maintenance mode
                    statusCode = 412;
					instance.LastMaintenanceMode = DateTime.Now;
                }
                else
                {
                    instance._gameAuthToken = (string)json["game_auth_token"];
                    instance._webAuthToken = (string)json["web_auth_token"];

					// Server URLs from the response replace the environment's unless the
					// environment has hardcoded URLs. The PROD tier always takes them.
					if(!ServerEnvironment.isUrlHardcoded || GlobalSettingsManager.instance.serverTier == ServerTier.PROD)
					{
						if (gameServerResponse.Contains("smartfoxServer"))
						{
							ServerEnvironment.sfsURL = (string)gameServerResponse["smartfoxServer"];
							// blueboxServer is read only when smartfoxServer is present.
							ServerEnvironment.blueboxURL = (string)gameServerResponse["blueboxServer"];
						}
					}
					RealServerManager.instance.SetServerConfig(ServerEnvironment);
                }
				
				// A domains key in the response marks the login as fast pass, which is reported in
				// Network.OnApiLogin.
				if(json.Contains("domains")) {
                    loginIsFastPass = true;
                }

	            JsonData user = json.Contains("user") ? json["user"] : null;
	            if (user != null && user.Contains("email") && user["email"] != null)
	            {
	                UserInfo.Me.ParentEmail = (string) user["email"];
	            }

                // An absent expiry_in_days gives 0. A negative value such as -3 sets statusCode to
                // the integer value of Error_AccountExpired. That value is not 200, so the failure
                // branch runs, and the switch keeps status unless that integer equals one of its
                // cases.
                UserInfo.Me.AccountExpirationDaysLeft = json.Contains("expiry_in_days") ? (int)json["expiry_in_days"] : 0;
                if (UserInfo.Me.AccountExpirationDaysLeft < 0)
                {
                    statusCode = (int)(status = LoginStatus.Error_AccountExpired);
                }

                if (json.Contains("language")) {
                    accountLang = LocalizationChartData.GetSystemLanguageByAbbreviation((string)json["language"]);
                }
            }

            // Failures post OnLogin right away. Network.OnApiLogin is still posted at the end, and
            // OnApiLoginEvent re-sends OnLogin for any non-success status, so listeners receive
            // OnLogin twice for a failure.
            if (statusCode != 200) {
                switch(statusCode)
                {
                    case 401:
                        // 401 is split by the response body: the text BANNED means a banned
                        // account, and any other text means account not found.
                        status = www.text == "BANNED" ? LoginStatus.Error_AccountBanned : LoginStatus.Error_AccountNotFound;
                        break;
                    case 402:
                        // No status change?
                        break;
                    case 403:
                        status = LoginStatus.Error_PasswordInvalid;
                        break;
                    case 404:
                        status = LoginStatus.Error_UserNameInvalid;
                        break;
                    case 405:
                        status = LoginStatus.Error_Unknown;
                        break;
                    case 406:
                        status = LoginStatus.Error_InUse;
                        break;
                    case 407:
                        // No status change?
                        break;
                    case 408:
                        // No status change?
                        break;
                    case 409:
                        status = LoginStatus.Error_AccountDisabled;
                        break;
                    case 410:
                        // No status change?
                        break;
                    case 411:
                        // No status change?
                        break;
                    case 412:
                        status = LoginStatus.Error_ServerMaintenance;
                        break;
                    case 418:
                        status = LoginStatus.Error_AccountExpired;
                        break;
                    // -1 comes from WebRequest when no body data arrived.
                    case -1:
                        status = LoginStatus.Error_Connection;
                        break;
                    default:
                        break;
                }

                CoreMessageManager.SendMessageOld("OnLogin", new object[] { "status", status });
            }
	    }));

        // Only a successful login whose account language differs switches the language. Chart
        // databases are refreshed before Network.OnApiLogin, so Connect runs only after the
        // download.
        if (statusCode == 200 && accountLang != GlobalSettingsManager.instance.language)
        {
            GlobalSettingsManager.instance.language = accountLang;
            yield return GCR.instance.StartCoroutine(ChartDataManager.instance.GetCurrentHashesAndDownloadDBsIfNeeded(false));
        }
		
		CoreMessageManager.SendMessageOld("Network.OnApiLogin", "status", status, "loginIsFastPass", loginIsFastPass, "isRegistered", isRegistered);
	}
	
	/// <summary>
	/// Exchanges a web auth token through a GET request. Unlike DoWebAPILogin, it parses user,
	/// expiry and language only when the game server block is valid, and it maps only 404, 412 and
	/// -1 to specific statuses.
	/// </summary>
	private static IEnumerator DoWebAPIGameAuthToken(string inUserName, string inToken)
	{
		UserName = inUserName;
		instance._webAuthToken = inToken;
		
		// Produces a path like /name/token?ip=...&client_version=...&domain=mobile. Only the user
		// name and IP are escaped; the token and version are inserted as they are.
		string url = "/"+ WWW.EscapeURL(inUserName) + "/" + inToken + "?ip="+WWW.EscapeURL(GetIPAddress())+"&client_version="+GlobalSettingsManager.instance.version + "&domain=mobile";
		
		if(ServerDeployState == ServerDeployState.RC)
		{
			url += "&rc_token=" + ReleaseCandidateToken;
		}

        // Starts at the current language, so nothing changes unless the response carries a
        // different language.
        var accountLang = GlobalSettingsManager.instance.language;
        var status = LoginStatus.Error_Unknown;
        var statusCode = -1;

        yield return GCR.instance.StartCoroutine(WebRequestGet(EndpointGameAuthTokenUrl + url, www =>
        {
            statusCode = www.status;

            if (statusCode == 200)
            {
                status = LoginStatus.Success;
                JsonData json = JsonMapper.ToObject(www.text);

                JsonData gameServerResponse = json.Contains("game_server") ? json["game_server"] : null;

                if (gameServerResponse == null || gameServerResponse.Contains("err"))
                {
                    statusCode = 412;
					instance.LastMaintenanceMode = DateTime.Now;
                }
                else
                {
                    instance._gameAuthToken = (string)json["game_auth_token"];
                    instance._webAuthToken = (string)json["web_auth_token"];

					if(!ServerEnvironment.isUrlHardcoded || GlobalSettingsManager.instance.serverTier == ServerTier.PROD)
					{
						if (gameServerResponse.Contains("smartfoxServer"))
						{
							ServerEnvironment.sfsURL = (string)gameServerResponse["smartfoxServer"];
							ServerEnvironment.blueboxURL = (string)gameServerResponse["blueboxServer"];
						}
					}
					RealServerManager.instance.SetServerConfig(ServerEnvironment);

                    JsonData user = json.Contains("user") ? json["user"] : null;
                    if (user != null && user.Contains("email") && user["email"] != null)
                    {
                        UserInfo.Me.ParentEmail = (string)user["email"];
                    }

                    UserInfo.Me.AccountExpirationDaysLeft = json.Contains("expiry_in_days") ? (int)json["expiry_in_days"] : 0;
                    if (UserInfo.Me.AccountExpirationDaysLeft < 0)
                    {
                        statusCode = (int)(status = LoginStatus.Error_AccountExpired);
                    }

                    if (json.Contains("language"))
                    {
                        accountLang = LocalizationChartData.GetSystemLanguageByAbbreviation((string)json["language"]);
                    }
                }
            }

            if (statusCode != 200)
            {
                switch (statusCode)
                {
                    // On this endpoint, 404 means the token is no longer accepted.
                    case 404:
                        status = LoginStatus.Error_TokenExpired;
                        break;
                    case 412:
                        status = LoginStatus.Error_ServerMaintenance;
                        break;
                    case -1:
                        status = LoginStatus.Error_Connection;
                        break;
                    default:
                        break;
                }

                CoreMessageManager.SendMessageOld("OnLogin", new object[] { "status", status });
            }
        }));

        if (statusCode == 200 && accountLang != GlobalSettingsManager.instance.language)
        {
            GlobalSettingsManager.instance.language = accountLang;
            yield return GCR.instance.StartCoroutine(ChartDataManager.instance.GetCurrentHashesAndDownloadDBsIfNeeded(false));
        }

		CoreMessageManager.SendMessageOld("Network.OnApiLogin", "status", status);
	}

    /// <summary>
    /// Fetches a game server without credentials. It empties UserName and the game auth token, so
    /// the account-zone socket login sends empty values.
    /// </summary>
    private static IEnumerator DoWebAPIGetServerForCreateAccount()
	{
		UserName = string.Empty;
		
		string args = "/" + WebRegion + "?ip="+WWW.EscapeURL(GetIPAddress())+"&client_version="+GlobalSettingsManager.instance.version+"&domain=mobile";
		
		if(ServerDeployState == ServerDeployState.RC)
		{
			args += "&rc_token=" + ReleaseCandidateToken;
		}
		
		yield return GCR.instance.StartCoroutine(WebRequestGet(EndpointAvailableGameServersUrl + args, (www) =>
		{
			int statusCode = www.status;
			LoginStatus status = LoginStatus.Error_Unknown;
			
			if(statusCode == 200)
			{
				// Success
				status = LoginStatus.Success;
				JsonData json = JsonMapper.ToObject(www.text);
				
				JsonData gameServer = json.Contains("game_server") ? json["game_server"] : null;
				
				if(gameServer == null || gameServer.Contains("err"))
				{
					// Maintenance mode
					statusCode = 412;
					instance.LastMaintenanceMode = DateTime.Now;
				}
				else
				{
					if(!ServerEnvironment.isUrlHardcoded || GlobalSettingsManager.instance.serverTier == ServerTier.PROD)
					{
						if(gameServer.Contains("smartfoxServer"))
						{
							ServerEnvironment.sfsURL = (string)gameServer["smartfoxServer"];
							ServerEnvironment.blueboxURL = (string)gameServer["blueboxServer"];
						}
					}
					instance._gameAuthToken = string.Empty;
					RealServerManager.instance.SetServerConfig(ServerEnvironment);
				}
			}
			
			// Unlike the login coroutines, every other non-200 code stays Error_Unknown.
			switch(statusCode)
			{
			case 412:
				status = LoginStatus.Error_ServerMaintenance;
				break;
				
			case -1:
				status = LoginStatus.Error_Connection;
				break;
			}
			
			// OnLogin is posted only for failures, while Network.OnApiLogin is always posted, so
			// OnApiLoginEvent connects on success.
			if(status != LoginStatus.Success)
				CoreMessageManager.SendMessageOld("OnLogin", "status", status);
			
			CoreMessageManager.SendMessageOld("Network.OnApiLogin", "status", status);
		}));
	}
	
	private static IEnumerator DoWebAPIDeveloperLogin(string inDeveloperUserName, string inDeveloperPassword)
	{
		// The password is sent as a 40-character lowercase hex SHA-1 digest, never in plain text.
		string adjustedPassword = HashDeveloperPassword(inDeveloperPassword, true);
		WWWForm form = new WWWForm();
		form.AddField("username", inDeveloperUserName);
		form.AddField("password", adjustedPassword);
		
		yield return GCR.instance.StartCoroutine(WebRequestPost(EndpointDeveloperLogin, form, (www) =>
		{
			int statusCode = www.status;
			
			if(statusCode == 200)
			{
				// Success
				instance._releaseCandidateToken = www.text;
			}
			
			CoreMessageManager.SendMessageOld("Network.OnDeveloperLogin", "success", (statusCode == 200));
		}));
	}
	
	/// <summary>
	/// Waits the given number of seconds, then connects through the current mode's manager.
	/// </summary>
	private IEnumerator DelayConnect(float inSeconds)
	{
		yield return new WaitForSeconds(inSeconds);

		Connect();
	}
	
	/// <summary>
	/// Neither manager instance is null-checked here, so the manager for the active mode must
	/// exist.
	/// </summary>
	public static void Connect()
	{
		if(IsRealServerMode)
		{
			RealServerManager.instance.Connect();
		}
		else
		{
			FakeServerManager.instance.Connect();
		}
	}
	
	public static void Disconnect(DisconnectReason reason)
	{
		// The reason is recorded before disconnecting, so ConnectionLostLogic reads it when the
		// loss event arrives.
		DisconnectReason = reason;
		
		if(IsRealServerMode)
		{
			RealServerManager.instance.Disconnect();
		}
		else if(FakeServerManager.instance != null)
		{
			FakeServerManager.instance.Disconnect();
		}
	}
	
	public static void LoginToWorld(string inUserName, string inPassword)
	{
		if(IsRealServerMode)
		{
			// Real mode ignores inPassword and sends the game auth token from the web login
			// instead.
			RealServerManager.instance.Login("fensanorLogin", inUserName, instance._gameAuthToken, SessionID);
		}
		else
		{
			FakeServerManager.instance.Login(inUserName, inPassword);
		}
	}
	
	public static void LoginToCreateAccount()
	{
		// The create-account flow always uses the real server and sets the mode directly, without
		// the offline-only override.
		instance._state = LoginState.CreateAccount;
		
		instance._serverMode = ServerMode.RealServer;

		GCR.instance.StartCoroutine(DoWebAPIGetServerForCreateAccount());
	}
	
	/// <summary>
	/// Does nothing unless logged in. Manual as the reason makes ConnectionLostLogic skip the
	/// reset, although it still clears UserInfo. Only RealServerManager is disconnected, even in
	/// fake mode.
	/// </summary>
	public static void Logout(bool inClearToken = false)
	{
		if(IsLoggedIn)
		{
			DisconnectReason = DisconnectReason.Manual;
			
			if(inClearToken)
			{
				ClearSavedToken();
			}
			
			if(RealServerManager.instance != null)
				RealServerManager.instance.Disconnect();
		}
	}
	
	public static void SwitchServer(string inNewServerIP)
	{
		// SwitchServer state makes ConnectionLostLogic reconnect instead of resetting.
		// OnLoginEvent then posts Network.OnSwitchServer after the new login succeeds.
		instance._state = LoginState.SwitchServer;

        ServerEnvironment.sfsURL = inNewServerIP;
        // Non-ingress environments also pass the new node to RealServerManager. Ingress
        // environments rely only on the updated sfsURL.
        if (!instance._serverEnvironment.isIngress)
        {
            RealServerManager.instance.SwitchServerNode(inNewServerIP);
        }
		Disconnect(DisconnectReason.Manual);
	}
	
	public static void SendPasswordReset(string inUserName, string inParentEmail)
	{
		GCR.instance.StartCoroutine(DoSendPasswordReset(inUserName, inParentEmail));
	}
	
	private static IEnumerator DoSendPasswordReset(string inUserName, string inParentEmail)
	{
		WWWForm form = new WWWForm();
		form.AddField("screen_name", inUserName);
		form.AddField("email", inParentEmail);

		yield return GCR.instance.StartCoroutine(WebRequestPost(EndpointPasswordResetUrl, form, wwwResponse =>
		{
		    // Any status outside 200, 403 and 404, including -1 from a failed connection, shows
		    // the same default message.
		    switch (wwwResponse.status)
		    {
		        case 200:
		            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21556"), string.Empty, null);
		            break;
		        case 404:
		            //The email does not match the email on file for the screen name or email or username do not exist.
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("28095"), string.Empty, null);
		            break;
		        case 403:
		            //The account is a guest account.
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("33121"), string.Empty, null);
		            break;
                default:
		            //A password reset message already exists (resend after 1 hour).
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21557"), string.Empty, null);
	                break;
		    }
		}));
	}

    public static void ResendParentEmail()
    {
        GCR.instance.StartCoroutine(DoResendParentEmail());
    }

    /// <summary>
    /// Posts to the resend URL with a one-field form so that the POST has a body. The response is
    /// ignored.
    /// </summary>
    private static IEnumerator DoResendParentEmail()
    {
        string url = string.Format(EndpointResendParentEmail, UserName, "mobile");

        WWWForm pointlessFormThatIsRequiredByUnityButShouldntBeNeeded = new WWWForm();
        pointlessFormThatIsRequiredByUnityButShouldntBeNeeded.AddField("alex", "rocks");
        yield return GCR.instance.StartCoroutine(WebRequestPost(url, pointlessFormThatIsRequiredByUnityButShouldntBeNeeded, (wwwResponse) => { }));
    }

    public static void UpdateParentEmail(string inParentEmail, Action<int, string> inCallback = null)
    {
        GCR.instance.StartCoroutine(DoUpdateParentEmail(inParentEmail, inCallback));
    }

    /// <summary>
    /// The new email and the web auth token are inserted into the URL unescaped. The PUT body is a
    /// single character. The callback receives -1 and null text when no reply arrived.
    /// </summary>
    private static IEnumerator DoUpdateParentEmail(string inNewEmail, Action<int, string> inCallback)
    {
        //EXAMPLE PATH: /game_account/:screen_name/user/:email.
        string requestUrl = string.Format(EndpointUpdateParentEmail, UserName, inNewEmail) + "?domain=mobile&token=" + instance._webAuthToken;
        yield return GCR.instance.StartCoroutine(WebRequestPut(requestUrl, "x", (wwwResponse) =>
        {
            if(inCallback != null)
            {
                inCallback(wwwResponse.status, wwwResponse.text);
            }
        }));
    }
	
	public static void RedeemCode(string inCode)
	{
		GiftXtHandler.RedeemCode (inCode);
	}
	
	/// <summary>
	/// Replaces any earlier override for the command. A value of 0 turns off throttling for it,
	/// because the elapsed time is never negative.
	/// </summary>
	public static void AddRedudantCmdOverride(string cmd, float redundantTime)
	{
		_redundantCmdTimeOverrides[cmd] = redundantTime;
	}
	
	/// <summary>
	/// Drops a command sent again within its minimum gap. For example, with a gap of 0.5 s and a
	/// last send at 10.0 s, a call at 10.3 s has a delta of 0.3 and is dropped, while a call at
	/// 10.6 s is sent. A command never sent reads a last time of 0, so its delta equals Time.time.
	/// </summary>
	public static void MakeRequest(string inCmd, string[] inParams, bool inIsWorld = true, bool inUseSubRoom = false, bool inRestartKeepAlive = true)
	{
		//Got the time for the redundant timer, if it exists
		float redundantTime;
		if(!_redundantCmdTimeOverrides.TryGetValue(inCmd, out redundantTime))
		{
			redundantTime = GlobalChartData.GetFloatWithDefID("32424", 0f);	
		}
		
		// It has at least been a redundant time length since this cmd was last called. Its ok to proceed.
		float lastSentTime;
		_lastRequestTimes.TryGetValue(inCmd, out lastSentTime);
		float delta = Time.time - lastSentTime;
		if(delta < redundantTime)
		{
			Dbg.Report("ERROR: REDUNDANT REQUEST dropped because it was already sent " + delta.ToString("0.000") + 
					" seconds ago! cmd=" + inCmd);
			return;
		}

		if(IsRealServerMode)
		{
			RealServerManager.instance.SetXtObject_Str(inCmd, inParams, inIsWorld, inUseSubRoom, inRestartKeepAlive);
		}
		else
		{
			FakeServerManager.instance.MakeRequest(inCmd, inParams, inIsWorld, inUseSubRoom, inRestartKeepAlive);
		}
		
		//Track the last time we used this Xt command
		_lastRequestTimes[inCmd] = Time.time;
	}
	
	public static void SendString(string[] inData)
	{
		SendString(inData, -2);
	}
	
	/// <summary>
	/// Joins the parts with percent signs, e.g. {"a","b"} becomes "a%b".
	/// </summary>
	private static void SendString(string[] inData, int inRoomId = -2)
	{
		string data = string.Join("%", inData);

		SendString(data, inRoomId);
	}

	private static void SendString(string inMsg, int inRoomId)
	{
		if(IsRealServerMode)
		{
			RealServerManager.instance.SendMessage(inMsg, inRoomId);
		}
		else
		{
			FakeServerManager.instance.SendMessage(inMsg, inRoomId);
		}
	}

	public void OnStrMessageReceived(string[] inData)
	{
		XtRouter.OnStringMessage(inData);
	}

	/// <summary>
	/// Only JSON messages whose _cmd equals the login endpoint name are forwarded; all others are
	/// ignored here.
	/// </summary>
	public void OnJsonMsgReceived(JsonData inJsonData)
	{
		if((string)inJsonData["_cmd"] == ENDPOINT_LOGIN)
		{
			RealServerManager.instance.ProcessLoginEvent(inJsonData);
		}
	}
	
	/// <summary>
	/// The server time offset is set first, then the user info is loaded. An exception from any
	/// step, including a missing or unparseable jamaaTime, is reported as a client version
	/// mismatch.
	/// </summary>
	public void OnLoginParamsReceived(JsonData inLoginParams)
	{
		try
		{
			OnJamaaTime(long.Parse(inLoginParams["jamaaTime"].ToString()));
			UserInfo.Me.Load(inLoginParams);
			LoginObj login = new LoginObj(inLoginParams);

			CoreMessageManager.SendMessageOld("OnLogin", new object[] { "status", LoginStatus.Success, "loginObj", login });
		}
		catch(Exception)
		{
			//For now, this is the only failure criteria we need
			CoreMessageManager.SendMessageOld("OnLogin", new object[] { "status", LoginStatus.Error_ClientVersionMismatch });
		}
	}
	
	public void OnJamaaTime(long jamaaTime)
	{
		CalculateJamaaTimeOffset(jamaaTime);
	}
	
	/// <summary>
	/// On success, the reason becomes Lost and the login kind follows _state. Game, SwitchServer
	/// and None take the default branch with the stored user name and game token. CreateAccount
	/// logs into the account zone only in real mode, so a fake-mode create-account connect does
	/// nothing further.
	/// </summary>
	private void OnSfsConnectedEvent(Message inMessage)
	{
		bool success = inMessage.GetParam<bool>("success");
		
		if(success)
		{
			if(IsRealServerMode)
			{
				RealServerManager.instance.SetInitRoom();
			}

			DisconnectReason = DisconnectReason.Lost;
			
			switch(_state)
			{
				default:
					if(IsRealServerMode)
					{
						RealServerManager.instance.Login("fensanorLogin", UserName, _gameAuthToken, SessionID);
					}
					else
					{
						FakeServerManager.instance.Login(UserName, _gameAuthToken);
					}
					break;

				case LoginState.CreateAccount:
					if(IsRealServerMode)
					{
						RealServerManager.instance.Login("fensanorAccountZone", string.Empty, string.Empty, SessionID);
					}
					break;
			}
		}
		else
		{
			CoreMessageManager.SendMessageOld("OnLogin", "status", LoginStatus.Error_Unknown);
		}
	}

	/// <summary>
	/// The message is not read, which lets External_OnApplicationPause pass null.
	/// </summary>
	private void OnSfsConnectionLostEvent(Message inMessage)
	{
		GCR.instance.StartCoroutine(ConnectionLostLogic());
	}
	
	/// <summary>
	/// Waits half a second, then either reconnects during a server switch or acts on
	/// DisconnectReason. UserInfo is kept while switching servers and cleared in every other case.
	/// </summary>
	IEnumerator ConnectionLostLogic()
	{
		yield return new WaitForSeconds(0.5f);
		
		if(_state == LoginState.SwitchServer)
		{
			Connect();
		}
		else
		{
			switch(DisconnectReason)
			{
			case DisconnectReason.Focus:
				CoreSharedUtils.CoreReset(SplashError.NONE);
				break;
			
			case DisconnectReason.Manual:
			case DisconnectReason.Disciplined:
			case DisconnectReason.RegisterAccount:
				break;
						
			default:
				UI_Reset.instance.Reset(SplashError.TIMEOUT);
				break;
			}
			
			UserInfo.Clear();
		}
	}
	
	/// <summary>
	/// A successful web login connects only during the Game or CreateAccount flows, and only while
	/// the account has not expired. Any failure is forwarded as OnLogin.
	/// </summary>
	private void OnApiLoginEvent(Message inMessage)
	{
		LoginStatus status = inMessage.GetParam<LoginStatus>("status");
		
		if(status == LoginStatus.Success)
		{
			switch(_state)
			{
				case LoginState.Game:
				case LoginState.CreateAccount:
                    if (UserInfo.Me.AccountExpirationDaysLeft >= 0)
                    {
                        Connect();
                    }
					break;
			}
		}
		else
		{
			CoreMessageManager.SendMessageOld("OnLogin", new object[] { "status", status });
		}
	}
	
	/// <summary>
	/// Every OnLogin message ends the current flow by resetting _state. A failure disconnects with
	/// Manual, so ConnectionLostLogic does not show the timeout reset; this also happens when the
	/// failure came from the web step before any socket existed.
	/// </summary>
	private void OnLoginEvent(Message inMessage)
	{
		LoginStatus status = inMessage.GetParam<LoginStatus>("status");
		
		if(status == LoginStatus.Success)
		{
			switch(_state)
			{
				case LoginState.Game:
					//Get some basic info about my avatar (level, jamakids, class, etc)
					AvatarXtHandler.RequestAvatarList(global::UserInfo.Me.User);
					break;
				
				case LoginState.SwitchServer:
					CoreMessageManager.SendMessage("Network.OnSwitchServer");
					break;
			}
		}
		else
		{
			Disconnect(DisconnectReason.Manual);
		}
		
		_state = LoginState.None;
	}
	
	/// <summary>
	/// Handles only the create-account flow. Success marks RealServerManager as logged in, and
	/// _state is reset either way.
	/// </summary>
	private void OnSfsLoginEvent(Message inMessage)
	{
		if(_state == LoginState.CreateAccount)
		{
			// Handle login response from SFS2X server
			bool success = inMessage.GetParam<bool>("success");
			string error = inMessage.GetParam<string>("error");
			
			if(success == true)
			{
				RealServerManager.instance.IsLoggedIn = true;
			}
			
			_state = LoginState.None;
		}
	}
	
	/// <summary>
	/// Stores the new balance for the given currency, then posts OnCurrencyUpdate for the UI.
	/// </summary>
	private void OnCurrencyUpdateEvent(Message inMessage)
	{
		CurrencyType currencyType = inMessage.GetParam<CurrencyType>("currencyType");
		int balance = inMessage.GetParam<int>("currencyBalance");
		
		UserInfo.Me.UpdateCurrency(balance, currencyType);
		
		CoreMessageManager.SendMessageOld("OnCurrencyUpdate");
	}
	
	/// <summary>
	/// Offline-only settings force FakeServer whatever mode is requested.
	/// </summary>
	public static void SetServerMode(ServerMode inMode)
	{
		if (GlobalSettingsManager.instance.offlineOnly)
			instance._serverMode = ServerMode.FakeServer;
		else
			instance._serverMode = inMode;
	}

	/// <summary>
	/// False when the platform reports no reachability, when the settings manager is missing, or
	/// when airplane mode is on.
	/// </summary>
	public static bool internetIsReachable
	{
		get
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
				return false;
			
			if(GlobalSettingsManager.instance == null || GlobalSettingsManager.instance.airplaneMode)
				return false;
			
			return true;
		}
	}
	
	/// <summary>
	/// Without reachability, it calls back false and resets the core with NO_INTERNET. Otherwise it
	/// fetches the reachability URL up to twice and calls back once: true on the first error-free
	/// fetch, false after two failures.
	/// </summary>
	public static IEnumerator CanReachInternet(Action<bool> inCallback)
	{
		if(!internetIsReachable)
		{
			inCallback(false);
			CoreSharedUtils.CoreReset(SplashError.NO_INTERNET);
			yield break;
		}
		
		bool bEnabled = false;


        {
		    WWW www = new WWW(ServerSettings.ReachabilityURL);
		    yield return www;
		    bEnabled = www.error.IsNullOrEmpty();
		    if (bEnabled)
		    {
		        inCallback(true);
		        yield break;
            }
        }

		WWW www2 = new WWW(ServerSettings.ReachabilityURL);
		yield return www2;
		bEnabled = www2.error.IsNullOrEmpty();
		if(bEnabled)
		{
			inCallback(true);
			yield break;
		}
		
		Dbg.Report("CanReachInternet Failed: " + www2.error);
		inCallback(false);
	}
	
    /// <summary>
    /// Checks the server-list endpoint, which is bounded by the 10-second web timeout. The callback
    /// runs only on success; failures reset the core with NO_INTERNET. When socketCheck is set and
    /// the user is logged in, it then asks the server for a socket check and resets with
    /// FORCE_RESET if the check has not passed after 5 seconds.
    /// </summary>
    public static IEnumerator CanReachAJPWServers(Action<bool> inCallback, bool socketCheck = true)
    {
        if (!internetIsReachable)
        {
            inCallback(false);
            CoreSharedUtils.CoreReset(SplashError.NO_INTERNET);
            yield break;
        }

        var url = EndpointAvailableGameServersUrl + ('/' + WebRegion + "?ip=" + WWW.EscapeURL(GetIPAddress()));

        yield return GCR.instance.StartCoroutine(WebRequestGet(url, www =>
        {
            // Counts as reachable only with a body and HTTP 200. The reachability flag is
            // rechecked after the wait as well.
            bool connected = www.text != null && www.status == 200;

            if (!connected || !internetIsReachable)
            {
                CoreSharedUtils.CoreReset(SplashError.NO_INTERNET);
            }
            else
            {
                inCallback(connected);
            }
        }));
        
        if(socketCheck && IsLoggedIn)
        {
            FacilitatorXtHandler.RequestSocketConnectionCheck();
			yield return new WaitForSeconds(5);

            if (!FacilitatorXtHandler.SocketConnectionCheckPassed)
            {
                CoreSharedUtils.CoreReset(SplashError.FORCE_RESET);
            }
        }
    }

	/// <summary>
	/// With encrypt false the password is returned unchanged.
	/// </summary>
	public static string EncryptPassword(string inPassword, bool encrypt)
	{
		if(!encrypt)
			return inPassword;
		
		return SBCrypto.EncryptPassword(inPassword, RealServerManager.instance.HashKey);
	}
	
	/// <summary>
	/// Produces lowercase hex of the SHA-1 digest: 20 bytes give a 40-character string. With hash
	/// false the input is returned unchanged.
	/// </summary>
	public static string HashDeveloperPassword(string inPassword, bool hash)
	{
		if(!hash)
			return inPassword;
		
		StringBuilder hexDigest = new StringBuilder();
		byte[] digest;
		HashAlgorithm sha1 = new SHA1CryptoServiceProvider();
		digest = sha1.ComputeHash(Encoding.UTF8.GetBytes(inPassword));
		for (int i = 0; i < digest.Length; i++)
		{
			hexDigest.Append(digest[i].ToString("x2"));
		}
		
		return hexDigest.ToString();
	}
	
	/// <summary>
	/// Every tier other than PROD and STAGE, including the per-machine tiers, counts as dev.
	/// </summary>
	public static bool IsDev { get { return instance.serverTier != ServerTier.PROD && instance.serverTier != ServerTier.STAGE; } }
	public static bool IsStage { get { return instance.serverTier == ServerTier.STAGE; } }
	public static bool IsProd { get { return instance.serverTier == ServerTier.PROD; } }
	public static bool IsIngress { get { return instance._serverEnvironment.isIngress; } }
	
	/// <summary>
	/// Tiers without a case fall back to the dev environment.
	/// </summary>
	public static ServerEnvironment GetServerEnvironmentFromTier(ServerTier inTier)
	{
		switch(inTier)
		{
		case ServerTier.DEV:
			return _envDev;
			
		case ServerTier.STAGE:
			return _envStage;

		case ServerTier.PROD:
			return _envProd;
			
		case ServerTier.ERIC:
			return _envEric;

		case ServerTier.COLTER:
			return _envColter;

		case ServerTier.SHEP:
			return _envShep;

		case ServerTier.MIKE:
			return _envMike;

		case ServerTier.JARED:
			return _envJared;

		case ServerTier.MATT:
			return _envMatt;

		case ServerTier.AUSTIN:
			return _envAustin;

		case ServerTier.WAYNE:
			return _envWayne;
			
		case ServerTier.PRESTON:
			return _envPreston;
		}
		
		return _envDev;
	}
	
	private void SetConfig (ServerTier inTier)
	{
		serverTier = inTier;
		
		// The environment is passed through ServerSettings.Apply. The web API URL is copied once,
		// so later changes to the environment's webAPIURL do not move the endpoints.
		_serverEnvironment = ServerSettings.Apply(GetServerEnvironmentFromTier(inTier));
		
		_webAPIURL = _serverEnvironment.webAPIURL;
	}
	
	/// <summary>
	/// Falls back to the IPv6 loopback address. It resolves the local host name and keeps the first
	/// address whose text matches the pattern. Any lookup exception leaves the loopback value,
	/// whose text goes into the ip form field or query.
	/// </summary>
	public static string GetIPAddress()
	{
		IPAddress myIp = null;

        // just set to loop, even if we fail, the game won't break completely
        myIp = IPAddress.IPv6Loopback;
		try
		{
			IPHostEntry host;
			host = Dns.GetHostEntry(Dns.GetHostName());
			
			foreach (IPAddress ip in host.AddressList)
			{
				if (Regex.IsMatch(ip.ToString(), "^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9\u200C\u200B]{2}|2[0-4][0-9]|25[0-5])$"))
				{
					//Found it
					myIp = ip;
					break;
				}
			}
		}
        catch(Exception)
        {

        }

		
		return myIp.ToString();
	}

    /// <summary>
    /// Local-save keys shared by the legacy save path and by the read and clear methods below.
    /// </summary>
    static string _savedUserNameKey { get { return "savedUserName"; } }
    static string _savedTokenKey { get { return "savedToken"; } }

	
	// NOTE: This is about connecting to server, not about downloading/patching
	public DateTime LastMaintenanceMode { get; private set; }

    public static string GetSavedUserName()
    {
        return CoreLocalSaveManager.instance.GetString(_savedUserNameKey);
    }

    public static string GetSavedToken()
    {
        return CoreLocalSaveManager.instance.GetString(_savedTokenKey);
    }
	
	/// <summary>
	/// The default path adds the account to AccountListManager with an empty second argument and
	/// the web token, or an empty string when there is none. The legacy path writes obscured
	/// strings: the token only when one exists, and the user name always.
	/// </summary>
	public static void SaveLoginInfo(bool useLegacy = false)
	{
		if(!useLegacy) {
			string authToken = string.Empty;
			if(instance._webAuthToken != null)
			{
				authToken = instance._webAuthToken;
			}
			
			AccountListManager.instance.AddAccountToList(UserName, string.Empty, authToken);
		} else {
			//Non-legacy system does NOT save the password
			
			//Update the token if we have a valid one
			if(instance._webAuthToken != null)
			{
				string authToken = instance._webAuthToken;
				CoreLocalSaveManager.instance.SetString(_savedTokenKey, (ObscuredString)authToken, false, true);
			}
			
			//Update the UserName (we still use this)
			CoreLocalSaveManager.instance.SetString(_savedUserNameKey, (ObscuredString)UserName, false, true);
		}
	}

    /// <summary>
    /// Guest accounts also lose their saved user name.
    /// </summary>
    public static void ClearSavedToken()
    {
        CoreLocalSaveManager.instance.DeleteKey(_savedTokenKey);

        if (UserInfo.Me.IsGuest)
        {
            CoreLocalSaveManager.instance.DeleteKey(_savedUserNameKey);
        }
    }

	/// <summary>
	/// Deletes the user name key and then the token key; ClearSavedToken deletes the user name key
	/// again only for guests.
	/// </summary>
	public static void ClearSavedLoginInfo()
	{
		CoreLocalSaveManager.instance.DeleteKey(_savedUserNameKey);
        ClearSavedToken();
	}

	/// <summary>
	/// Always saves through the non-legacy account list path.
	/// </summary>
	public static void SetAndSaveLoginInfo(string userName, string token)
	{
		UserName = userName;
		instance._webAuthToken = token;

		//Save so we auto login next time
		SaveLoginInfo();
	}
    #region Jamaa Time Calculations

    /// <summary>
    /// Local clock. DateTime subtraction ignores Kind, so the offset also absorbs the local time
    /// zone, and adding it back to local now gives time on the epoch's scale.
    /// </summary>
    private DateTime _now
    {
        get { return DateTime.Now; }
    }

    /// <summary>
    /// For example, if the server sends 86400, the server time is _epoch plus one day. If local now
    /// is 30 seconds earlier on the same scale, the offset becomes +30 seconds and is shared with
    /// CoreDateUtils.
    /// </summary>
    private void CalculateJamaaTimeOffset(long inJamaaTime)
    {
        DateTime jamaaTime = GetJamaaTime(inJamaaTime);
        TimeSpan difference = jamaaTime - _now;
        _jamaaTimeOffsetSeconds = difference.TotalSeconds;
        CoreDateUtils.ServerOffset = difference;
    }

    public double JamaaTimeInOffsetSeconds
    {
        get { return _jamaaTimeOffsetSeconds; }
    }

    public DateTime GetCurrentJamaaTime()
    {
        DateTime adjustedTime = _now.AddSeconds(_jamaaTimeOffsetSeconds);
        return adjustedTime;
    }

    /// <summary>
    /// Whole days since the epoch, truncated toward zero. For example, 172799 seconds gives day 1
    /// and 172800 seconds gives day 2.
    /// </summary>
    public int GetCurrentJamaaTimeDay()
    {
        return (int) ((GetCurrentJamaaTime() - _epoch).TotalSeconds/60/60/24);
    }

    public DateTime GetJamaaTime(long inFromServer)
    {
        return _epoch.AddSeconds(inFromServer);
    }

    /// <summary>
    /// Compares calendar dates only, so inJamaaTime must be on the same scale as
    /// GetCurrentJamaaTime.
    /// </summary>
    public bool IsJamaaTimeToday(DateTime inJamaaTime)
    {
        return GetCurrentJamaaTime().Date == inJamaaTime.Date;
    }


    /// <summary>
    /// The server sends times as seconds counted from this fixed instant.
    /// </summary>
    private DateTime _epoch = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Zero until the first login parameters or OnJamaaTime call arrive, so GetCurrentJamaaTime
    /// returns plain local time until then.
    /// </summary>
    private double _jamaaTimeOffsetSeconds;
    #endregion
}
