using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameStart
{
	/// <summary>
	/// Starts the game the way the engine would: loads scene "Splash" and runs frames, printing
	/// the game's log, until the login menu is up. With --offline it then plays the user's part
	/// once more and clicks the game's own offline button.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool offline = args.Contains("--offline");
			Scenes.Register();
			SceneManager.LoadScene("Splash");

			if (!Player.RunUntil(() => Main_Loaded(), 20000))
			{
				Console.WriteLine("START: the main scene did not come up");
				return 1;
			}
			Console.WriteLine("START: main scene loaded");

			if (!Player.RunUntil(() => LoginMenuUp(), 20000))
			{
				Console.WriteLine("START: the login level did not come up");
				return 1;
			}
			Console.WriteLine("START: login level " + SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defName + " is up");
			Player.Run(120);
			Console.WriteLine("START: login menu " + (UnityEngine.Object.FindObjectOfType<UI_Window_Account_Login>() != null ? "open" : "not open"));

			if (offline)
			{
				UI_Window_OfflineMode offlineMode = UnityEngine.Object.FindObjectOfType<UI_Window_OfflineMode>();
				if (offlineMode == null)
				{
					AJPWWindowManager.OpenWindow<UI_Window_OfflineMode>("UI_Window_OfflineMode", null);
					Player.Run(60);
					offlineMode = UnityEngine.Object.FindObjectOfType<UI_Window_OfflineMode>();
				}
				if (offlineMode == null)
				{
					Console.WriteLine("START: the offline window did not open");
					return 1;
				}
				Console.WriteLine("START: clicking the offline button");
				offlineMode.BtnClicked_ConnectToFakeServer();
				Player.Run(600);
				RoomManager rooms = SingletonManagerBase<RoomManager>.instance;
				Console.WriteLine("START: now in level " + (rooms.CurrentLevelDef != null ? rooms.CurrentLevelDef.defName : "(none)"));
			}
			return 0;
		}

		private static bool LoginMenuUp()
		{
			RoomManager rooms = SingletonManagerBase<RoomManager>.instance;
			return rooms != null && rooms.CurrentLevelDef != null && rooms.CurrentLevelDef.defID == GlobalSettingsManager.instance.loginLevelID;
		}

		private static bool Main_Loaded()
		{
			return CoreBase<Core>.instance != null && CoreBase<Core>.loaded;
		}
	}
}
