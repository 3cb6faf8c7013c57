using System;
using LitJson;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Handlers;
using UnityEngine;

/// <summary>
/// The connection to the game's socket server (NetworkManager's RealServer mode) over the socket
/// client. Connect and Login report through the message bus ("Network.OnSfsConnected",
/// "Network.OnSfsLogin", "Network.OnSfsConnectionLost"); extension replies go to NetworkManager
/// (string arrays to XtRouter, the JSON "login" reply to ProcessLoginEvent). The client's events
/// are raised once a frame in MUpdate; a keep-alive goes out while logged in.
/// </summary>
public class RealServerManager : SingletonManagerBase<RealServerManager>, IMessageHandler
{
	private const float KEEP_ALIVE_SECONDS = 30f;

	private SmartFoxClient _client;
	private ServerEnvironment _environment;
	private float _lastSendTime;
	private string _zone = string.Empty;

	/// <summary>
	/// The server's id for the room the player is in (from the last room join).
	/// </summary>
	public static int RoomId { get; private set; }

	public bool IsConnected
	{
		get { return _client != null && _client.IsConnected; }
	}

	public bool IsLoggedIn { get; set; }

	public string ServerIP
	{
		get { return _environment != null ? _environment.sfsURL : ServerSettings.gameServerHost; }
	}

	/// <summary>
	/// The session key the server sends with the login reply (used for the password step).
	/// </summary>
	public string HashKey { get; private set; }

	public int UserID { get; private set; }

	public override void Init()
	{
		base.Init();
		_client = new SmartFoxClient();
		_client.OnConnection += OnConnection;
		_client.OnConnectionLost += OnConnectionLost;
		_client.OnExtensionResponse += HandleMessage;
		HashKey = string.Empty;
		RoomId = -1;
	}

	public override void MOnDestroy()
	{
		if (_client != null)
		{
			_client.Disconnect();
		}
	}

	public override void MUpdate()
	{
		if (_client == null)
		{
			return;
		}
		_client.ProcessEventQueue();
		if (IsLoggedIn && _client.IsConnected && Time.realtimeSinceStartup - _lastSendTime > KEEP_ALIVE_SECONDS)
		{
			_client.Ping();
			_lastSendTime = Time.realtimeSinceStartup;
		}
	}

	public void SetServerConfig(ServerEnvironment inEnvironment)
	{
		_environment = inEnvironment;
	}

	public void Connect()
	{
		if (_environment == null)
		{
			_environment = ServerSettings.Apply(NetworkManager.instance != null ? NetworkManager.ServerEnvironment : null);
		}
		string host = string.IsNullOrEmpty(_environment.sfsURL) ? ServerSettings.gameServerHost : _environment.sfsURL;
		int port = _environment.sfsPort > 0 ? _environment.sfsPort : ServerSettings.gameServerPort;
		IsLoggedIn = false;
		_client.Connect(host, port);
	}

	public void Disconnect()
	{
		if (_client != null && _client.IsConnected)
		{
			_client.Disconnect();
		}
	}

	/// <summary>
	/// The node to connect to on the next Connect (a server drain moves players to another node).
	/// </summary>
	public void SwitchServerNode(string inNewServerIP)
	{
		if (_environment != null)
		{
			_environment.sfsURL = inNewServerIP;
		}
	}

	public void SetInitRoom()
	{
		RoomId = -1;
	}

	public void Login(string inZone, string inUserName, string inToken, int inSessionID)
	{
		_zone = inZone;
		_client.Login(inZone, inUserName, inToken, inSessionID);
		_lastSendTime = Time.realtimeSinceStartup;
	}

	public void SetXtObject_Str(string inCmd, string[] inParams, bool inIsWorld, bool inUseSubRoom, bool inRestartKeepAlive)
	{
		_client.SendXtMessage(inCmd, inParams, RoomId);
		if (inRestartKeepAlive)
		{
			_lastSendTime = Time.realtimeSinceStartup;
		}
	}

	public void SendMessage(string inMessage, int inRoomId)
	{
		_client.SendPublicMessage(inMessage, inRoomId == -2 ? RoomId : inRoomId);
		_lastSendTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The zone login's reply: on success the session values are kept, the account zone is
	/// reported as "Network.OnSfsLogin", and the game zone's parameters go to
	/// NetworkManager.OnLoginParamsReceived; a refusal is reported as "OnLogin" with its status.
	/// </summary>
	public void ProcessLoginEvent(JsonData inJsonData)
	{
		bool success = inJsonData.Contains("success") && (bool)inJsonData["success"];
		if (!success)
		{
			int code = inJsonData.Contains("status") ? (int)inJsonData["status"] : (int)LoginStatus.Error_Unknown;
			string error = inJsonData.Contains("error") ? (string)inJsonData["error"] : string.Empty;
			IsLoggedIn = false;
			CoreMessageManager.SendMessageOld("Network.OnSfsLogin", "success", false, "error", error);
			CoreMessageManager.SendMessageOld("OnLogin", "status", (LoginStatus)code);
			return;
		}
		IsLoggedIn = true;
		HashKey = inJsonData.Contains("hashKey") ? (string)inJsonData["hashKey"] : string.Empty;
		UserID = inJsonData.Contains("userId") ? (int)inJsonData["userId"] : 0;
		CoreMessageManager.SendMessageOld("Network.OnSfsLogin", "success", true, "error", string.Empty);
		if (inJsonData.Contains("params"))
		{
			NetworkManager.instance.OnLoginParamsReceived(inJsonData["params"]);
		}
	}

	private void OnConnection(bool inSuccess, string inError)
	{
		CoreMessageManager.SendMessageOld("Network.OnSfsConnected", "success", inSuccess, "error", inError ?? string.Empty);
	}

	private void OnConnectionLost(string inReason)
	{
		IsLoggedIn = false;
		RoomId = -1;
		CoreMessageManager.SendMessageOld("Network.OnSfsConnectionLost", "reason", inReason);
	}

	/// <summary>
	/// An extension reply from the socket client.
	/// </summary>
	public void HandleMessage(object msgObj, SmartFoxClient.XtMsgType type)
	{
		if (NetworkManager.instance == null)
		{
			return;
		}
		if (type == SmartFoxClient.XtMsgType.Json)
		{
			NetworkManager.instance.OnJsonMsgReceived(JsonMapper.ToObject((string)msgObj));
			return;
		}
		string[] data = msgObj as string[];
		if (data == null || data.Length == 0)
		{
			return;
		}
		// A successful room join tells which room the requests go to from now on.
		if (data[0] == "rj" && data.Length > 5 && data[2] == "1")
		{
			int roomId;
			if (int.TryParse(data[5], out roomId))
			{
				RoomId = roomId;
			}
		}
		NetworkManager.instance.OnStrMessageReceived(data);
	}
}
