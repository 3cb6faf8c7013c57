using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// The scenes' root objects, as the engine would load them from the scene files: the start
	/// registers this as the engine's scene loader.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			SceneManager.ScenesInBuild = new List<string> { "Splash", "Main" };
			SceneManager.SceneLoader = Load;
		}

		public static void Load(string inSceneName)
		{
			switch (inSceneName)
			{
				case "Splash":
					CreateSplash();
					break;
				case "Main":
					CreateMain();
					break;
				default:
					CreateLevel(inSceneName);
					break;
			}
		}

		/// <summary>
		/// Scene "Splash": the splash screen and SplashCore, which creates the managers it lacks.
		/// </summary>
		public static SplashCore CreateSplash()
		{
			GameObject splashUI = new GameObject("UI_Splash");
			GameObject canvas = new GameObject("Canvas", typeof(Canvas));
			canvas.transform.SetParent(splashUI.transform, false);
			GameObject group = new GameObject("ProgressBar");
			group.transform.SetParent(canvas.transform, false);
			UI_Splash splash = splashUI.AddComponent<UI_Splash>();
			splash.groupProgressBar = group;
			splash.progressBar = NewChild<Slider>(group, "Slider");
			splash.labelPercentage = NewChild<Text>(group, "Percentage");
			splash.labelProgressText = NewChild<Text>(canvas, "ProgressText");

			GameObject core = new GameObject("SplashCore");
			return core.AddComponent<SplashCore>();
		}

		/// <summary>
		/// Scene "Main": Core, which creates its managers, and the UI root that windows open under.
		/// </summary>
		public static Core CreateMain()
		{
			GameObject uiRoot = new GameObject("UI Root", typeof(UIRoot));
			GameObject camera = NewChild(uiRoot, "Camera");
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			NewChild(camera, "Windows");
			NewChild(camera, "Non-Windows");
			NewChild(camera, "Keyboard");
			GameObject popupCamera = NewChild(uiRoot, "CameraPopups");
			NewChild(popupCamera, "Popups");
			GameObject unityUICamera = new GameObject("UI Camera (engine UI)", typeof(Camera));
			unityUICamera.AddComponent<Camera_UnityUI>();

			GameObject loading = new GameObject("UI_Loading");
			loading.SetActive(false);
			NewChild(loading, "Canvas").AddComponent<Canvas>();
			WindowClassMap.AddBlankParts(loading.AddComponent<UI_Loading>());
			loading.SetActive(true);

			GameObject core = new GameObject("Core");
			return core.AddComponent<Core>();
		}

		/// <summary>
		/// The minigame scenes: each root holds the game's manager (with its minigame def id) and
		/// the minigame popups.
		/// </summary>
		public static readonly Dictionary<string, KeyValuePair<string, string>> MiniGameRoots = new Dictionary<string, KeyValuePair<string, string>>
		{
			{ "MG_ArtStudio", new KeyValuePair<string, string>("MiniGames.ArtStudio.PaintingGameManager", "90101") },
			{ "MG_BestDressed", new KeyValuePair<string, string>("MiniGames.BestDressed.BestDressedGameManager", "90102") },
			{ "MG_BestGuess", new KeyValuePair<string, string>("MiniGames.BestGuess.BestGuessGameManager", "90103") },
			{ "MG_Bowling", new KeyValuePair<string, string>("MiniGames.Bowling.BowlingGameManager", "90104") },
			{ "MG_Breakout", new KeyValuePair<string, string>("MiniGames.Breakout.BreakoutGameManager", "90105") },
			{ "MG_CarnivalDarts", new KeyValuePair<string, string>("MiniGames.CarnivalDarts.CarnivalDartsGameManager", "90106") },
			{ "MG_ClawMachine", new KeyValuePair<string, string>("MiniGames.ClawMachine.Claw3DGameManager", "27649") },
			{ "MG_Cookoff", new KeyValuePair<string, string>("MiniGames.Cookoff.CookoffGameManager", "90108") },
			{ "MG_CottonCandy", new KeyValuePair<string, string>("MiniGames.CottonCandy.CottonCandy_GM", "90109") }
		};

		/// <summary>
		/// A level: its root (LevelBase), named after the level's scene; the level's own objects
		/// come from its bundle. A minigame's root also holds the game.
		/// </summary>
		public static GameObject CreateLevel(string inSceneName)
		{
			GameObject root = new GameObject(inSceneName);
			root.SetActive(false);
			root.AddComponent<LevelBase>();
			KeyValuePair<string, string> game;
			if (MiniGameRoots.TryGetValue(inSceneName, out game))
			{
				Type type = typeof(Core).Assembly.GetType(game.Key);
				if (type != null)
				{
					Component manager = root.AddComponent(type);
					FieldInfo id = type.GetField("miniGameID", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
					if (id != null)
					{
						id.SetValue(manager, game.Value);
					}
					Type popups = typeof(Core).Assembly.GetType("MiniGames.MiniGamePopupUIManager");
					if (popups != null)
					{
						NewChild(root, "MiniGamePopupUI").AddComponent(popups);
					}
				}
				else
				{
					Debug.LogWarning("Start: the game of scene " + inSceneName + " is not in the build");
				}
			}
			root.SetActive(true);
			if (inSceneName == "Login")
			{
				// The login scene's own content: the login menu.
				AJPWWindowManager.OpenWindow<UI_Window_Account_Login>(UIWindowId.Login, null);
			}
			return root;
		}

		private static GameObject NewChild(GameObject inParent, string inName)
		{
			GameObject child = new GameObject(inName);
			child.transform.SetParent(inParent.transform, false);
			return child;
		}

		private static T NewChild<T>(GameObject inParent, string inName) where T : Component
		{
			return NewChild(inParent, inName).AddComponent<T>();
		}
	}
}
