using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using HelpDeskStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameStart
{
	/// <summary>
	/// Starts the game the way the engine would: loads scene "Splash" and runs frames, printing
	/// the game's log, until the login menu is up. Then, given a flag, it plays the user's part
	/// with the game's own buttons: --offline goes to the hub through the fake server, --online
	/// through the server stand-in (started here on free loopback ports, with a new account and a
	/// friend's, and the help-desk stand-in beside it).
	/// --dev makes it a development build (the settings' devMode: the debug menu shows).
	/// </summary>
	public static class Program
	{
		public const string ONLINE_USER = "player";
		public const string ONLINE_PASSWORD = "secret";
		public const string ONLINE_EMAIL = "parent@example.com";
		public const string FRIEND_USER = "friend";

		/// <summary>The stand-ins started by --online (null otherwise).</summary>
		public static GameServer Server { get; private set; }
		public static HelpDesk HelpDesk { get; private set; }

		public static int Main(string[] args)
		{
			bool offline = args.Contains("--offline");
			bool online = args.Contains("--online");
			Scenes.DevMode = args.Contains("--dev");
			int play = Array.IndexOf(args, "--play");
			string script = play >= 0 && play + 1 < args.Length ? args[play + 1] : null;
			if (online)
			{
				StartStandIns();
			}
			try
			{
				// --menu: the stand-ins are up, but the user logs in (or makes an account) from the login menu.
				int result = Run(offline, online && !args.Contains("--menu"));
				if (script != null && (result == 0 || !(offline || online)))
				{
					using (TextReader reader = script == "-" ? Console.In : new StreamReader(script))
					{
						Play.Run(reader);
					}
				}
				return result;
			}
			finally
			{
				StopStandIns();
			}
		}

		/// <summary>
		/// Starts the server stand-in on free loopback ports, with the account player/secret (its parent's
		/// e-mail on file) and its first avatar, a friend's account friend/secret (whom --play's "other"
		/// commands act as), and the help-desk stand-in beside it; points the settings at both.
		/// </summary>
		public static void StartStandIns()
		{
			Server = new GameServer(Path.Combine(Application.dataPath, "Resources", "Charts"));
			Server.Start();
			ServerSettings.webAPIURL = Server.WebApiUrl;
			ServerSettings.gameServerHost = Server.Host;
			ServerSettings.gameServerPort = Server.Port;
			// An account of the game has its first avatar (the first of the avatar chart): the
			// player's, and a friend's that --play's "other" commands act as.
			AvatarDef avatar = ChartDataObject<AvatarDef, AvatarChartData>.instance.defList[0];
			foreach (Account account in new[] { Server.CreateAccount(ONLINE_USER, ONLINE_PASSWORD, ONLINE_EMAIL), Server.CreateAccount(FRIEND_USER, ONLINE_PASSWORD) })
			{
				account.Avatars.Add(new GameServerStandIn.Avatar { InvId = account.NextInvId++, DefId = avatar.defID, Name = avatar.defName });
			}
			Console.WriteLine("START: server stand-in on " + Server.Host + ":" + Server.Port + ", web API " + Server.WebApiUrl + ", accounts " + ONLINE_USER + " and " + FRIEND_USER);
			HelpDesk = new HelpDesk();
			HelpDesk.Start();
			ServerSettings.helpDeskURL = HelpDesk.Url;
			Play.StandIns["GameServer"] = Server;
			Play.StandIns["HelpDesk"] = HelpDesk;
			Console.WriteLine("START: help desk stand-in on " + HelpDesk.Url);
		}

		public static void StopStandIns()
		{
			if (Server != null)
			{
				Server.Dispose();
				HelpDesk.Dispose();
				Server = null;
				HelpDesk = null;
			}
		}

		/// <summary>
		/// Loads scene "Splash" and runs frames until the login menu is up, then (given a flag) logs in
		/// with the menus' own buttons and runs until the hub is up; 0 once there.
		/// </summary>
		public static int Run(bool inOffline, bool inOnline)
		{
			AssetBundle.assetResolver = Prefabs.Resolve;
			Scenes.Register();
			SceneManager.LoadScene("Splash");

			if (!RunUntil(() => CoreBase<Core>.instance != null && CoreBase<Core>.loaded, 60))
			{
				return Fail("the main scene did not come up");
			}
			Console.WriteLine("START: main scene loaded");
			if (!RunUntil(() => InLevel(GlobalSettingsManager.instance.loginLevelID), 60))
			{
				return Fail("the login level did not come up");
			}
			Console.WriteLine("START: login level " + SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defName + " is up");
			UI_Window_Account_Login login = WaitForWindow<UI_Window_Account_Login>();
			Console.WriteLine("START: login menu " + (login != null ? "open" : "not open"));
			if (login == null)
			{
				return 1;
			}

			if (inOffline)
			{
				// The login menu's offline button, then the offline menu's button to the fake server.
				Console.WriteLine("START: clicking the login menu's offline button");
				login.BtnClicked_OfflineMode();
				UI_Window_OfflineMode offlineMode = WaitForWindow<UI_Window_OfflineMode>();
				if (offlineMode == null)
				{
					return Fail("the offline menu did not open");
				}
				Console.WriteLine("START: clicking the offline menu's connect-to-fake-server button");
				offlineMode.BtnClicked_ConnectToFakeServer();
				UI_Window_AvatarCreate avatarCreate = WaitForWindow<UI_Window_AvatarCreate>();
				if (avatarCreate == null)
				{
					return Fail("the avatar window did not open");
				}
				// Not logged in, the avatar window offers the existing account; its login menu
				// plays offline with Skip.
				Console.WriteLine("START: avatar window open; clicking its log-into-existing-account button");
				avatarCreate.BtnClicked_CreateAccount_LogIntoExistingAccount();
				Player.Run(2);
				login = WaitForWindow<UI_Window_Account_Login>();
				if (login == null)
				{
					return Fail("the login menu did not open again");
				}
				Console.WriteLine("START: clicking the login menu's skip (play offline) button");
				login.BtnClicked_Skip();
			}
			else if (inOnline)
			{
				Console.WriteLine("START: logging in as " + ONLINE_USER + " in the login menu");
				login.BtnClicked_FirstPlay_LogIn();
				login.UserName = ONLINE_USER;
				login.Password = ONLINE_PASSWORD;
				Player.Run(2);
				login.BtnClicked_LogIn();
			}
			else
			{
				return 0;
			}

			string hub = "1446";
			bool arrived = RunUntil(() => InLevel(hub) && !CoreLoadingManager.IsLoading && !LevelManager.IsLoading, 60);
			RoomManager rooms = SingletonManagerBase<RoomManager>.instance;
			Console.WriteLine("START: logged in as " + UserInfo.Me.UserName + " (" + (NetworkManager.IsFakeServerMode ? "fake server" : "server stand-in") + "), now in level "
				+ (rooms.CurrentLevelDef != null ? rooms.CurrentLevelDef.defID + " " + rooms.CurrentLevelDef.defName : "(none)"));
			return arrived ? 0 : 1;
		}

		private static int Fail(string inWhat)
		{
			Console.WriteLine("START: " + inWhat);
			return 1;
		}

		private static bool InLevel(string inLevelDefID)
		{
			RoomManager rooms = SingletonManagerBase<RoomManager>.instance;
			return rooms != null && rooms.CurrentLevelDef != null && rooms.CurrentLevelDef.defID == inLevelDefID;
		}

		/// <summary>Runs frames until the window of that class is open (at most 30 s).</summary>
		private static T WaitForWindow<T>() where T : FENSANOR.NGUI.AJPWWindow
		{
			T window = null;
			RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null && window.IsOpen, 30);
			return window != null && window.IsOpen ? window : null;
		}

		private static bool RunUntil(Func<bool> inCondition, float inSeconds)
		{
			return Play.RunUntil(inCondition, inSeconds);
		}
	}
}
