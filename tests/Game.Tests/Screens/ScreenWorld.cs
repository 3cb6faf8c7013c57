using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using GameServerStandIn;
using GameStart;
using UnityEngine;

namespace Game.Tests.Screens
{
	/// <summary>
	/// The program as the start runs it, logged in offline and in the hub; windows come from the bundle loader as blank roots and get their
	/// class from the window manager.
	/// </summary>
	public static class ScreenWorld
	{
		public static readonly List<string> Logs = new List<string>();

		public static void Boot()
		{
			Player.Reset();
			CoreMessageManager.ClearListeners();
			PlayerPrefs.DeleteAll();
			CoreLocalSaveManager.instance.DeleteAll();
			UserInfo.Clear();
			Logs.Clear();
			Application.logMessageReceived -= OnLog;
			Application.logMessageReceived += OnLog;
			// The start's actor prefabs answer the bundles, so the local avatar comes up in the hub.
			AssetBundle.assetResolver = Prefabs.Resolve;

			// The start's scenes: Splash, whose checks load Main (the UI root and Core), then the login
			// level with its menu; its offline button logs in to the fake server and goes to the hub.
			Scenes.Register();
			LoadMainFromTheSplash();
			UI_Window_Account_Login login = null;
			Player.RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen, 3000);
			login.BtnClicked_Skip();
			Player.RunUntil(() => SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && UI_HUD.instance != null, 3000);
		}

		/// <summary>
		/// The program as the start runs it with --online: the server stand-in (on free loopback
		/// ports) with an account and its avatar, logged in through the login menu, in the hub.
		/// </summary>
		public static GameServer BootOnline(string inUser)
		{
			GameServer server = Network.ServerStandIn.StartClean();
			Account account = server.CreateAccount(inUser, "secret");
			account.Avatars.Add(new GameServerStandIn.Avatar { InvId = account.NextInvId++, DefId = "1", Name = inUser });
			AssetBundle.assetResolver = Prefabs.Resolve;
			Scenes.Register();
			LoadMainFromTheSplash();
			UI_Window_Account_Login login = null;
			Xunit.Assert.True(Player.RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen, 3000));
			login.BtnClicked_FirstPlay_LogIn();
			login.UserName = inUser;
			login.Password = "secret";
			Player.Run(2);
			login.BtnClicked_LogIn();
			Xunit.Assert.True(Network.ServerStandIn.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && UI_HUD.instance != null, 15000));
			return server;
		}

		/// <summary>As the start: scene Splash, whose checks pass and load Main (LevelManager marks it loaded).</summary>
		static void LoadMainFromTheSplash()
		{
			// A start is a new process: no splash error is left over from the last test.
			SplashManager.initError = SplashError.NONE;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
		}

		/// <summary>Undoes what Boot set outside the program's own objects.</summary>
		public static void Leave()
		{
			AssetBundle.assetResolver = null;
			Application.logMessageReceived -= OnLog;
		}

		static void OnLog(string inText, string inStack, LogType inType)
		{
			Logs.Add(inText);
		}

		public static GameObject Child(GameObject inParent, string inName)
		{
			GameObject child = new GameObject(inName);
			child.transform.SetParent(inParent.transform, false);
			return child;
		}

		/// <summary>Runs frames until the window with this id is registered and open; fails when it does not open.</summary>
		public static T WaitOpen<T>(string inId, int inFrames = 600) where T : AJPWWindow
		{
			T window = null;
			Xunit.Assert.True(Player.RunUntil(() => (window = AJPWWindowManager.GetWindow<T>(inId)) != null && window.IsOpen, inFrames), inId + " did not open");
			return window;
		}

		public static T Open<T>(string inId) where T : AJPWWindow
		{
			AJPWWindowManager.OpenWindow<T>(inId);
			return WaitOpen<T>(inId);
		}

		/// <summary>Clicks the popup's button of this name.</summary>
		public static void Click(AJPWWindow inWindow, string inButton)
		{
			foreach (Transform t in inWindow.GetComponentsInChildren<Transform>(true))
			{
				if (t.name == inButton)
				{
					UICamera.Click(t.gameObject);
					return;
				}
			}
			throw new InvalidOperationException("no button " + inButton + " on " + inWindow.name);
		}
	}
}
