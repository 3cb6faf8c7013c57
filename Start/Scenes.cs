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
	public static partial class Scenes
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

			// The splash screen goes with SplashCore, which SplashManager destroys once "Main" is asked for.
			GameObject core = new GameObject("SplashCore");
			splashUI.transform.SetParent(core.transform, false);
			return core.AddComponent<SplashCore>();
		}

		/// <summary>
		/// Scene "Main": Core, which creates its managers, and the UI root that windows open under.
		/// </summary>
		public static Core CreateMain()
		{
			GameObject uiRoot = new GameObject("UI Root", typeof(UIRoot));
			GameObject camera = NewChild(uiRoot, "Camera");
			// The UI camera's presses reach no world collider (those fall through to the touch manager).
			camera.AddComponent<Camera>().cullingMask = ~LayerMask.GetMask("CameraCollision", "DenCollision", "InteractableCollision", "Player", "PlayerInteract", "TouchCollision", "TouchCollisionLocal", "TouchCollisionPanZoom", "UI3D", "WorldCollision");
			camera.AddComponent<UICamera>();
			NewChild(camera, "Windows");
			GameObject nonWindows = NewChild(camera, "Non-Windows");
			NewChild(camera, "Keyboard");
			// The 3D UI camera (layer UI3D), which windows showing their own 3D view (the world map) switch off;
			// it sees the world's 3D buttons from the player's camera (below), so a tap where one shows reaches it.
			GameObject camera3D = NewChild(uiRoot, "Camera3D");
			camera3D.AddComponent<Camera>().cullingMask = LayerMask.GetMask("UI3D");
			camera3D.AddComponent<UICamera>();
			camera3D.AddComponent<Camera3D>();
			GameObject popupCamera = NewChild(uiRoot, "CameraPopups");
			NewChild(popupCamera, "Popups");
			GameObject unityUICamera = new GameObject("UI Camera (engine UI)", typeof(Camera));
			unityUICamera.AddComponent<Camera_UnityUI>();

			GameObject loading = new GameObject("UI_Loading");
			loading.SetActive(false);
			NewChild(loading, "Canvas").AddComponent<Canvas>();
			UI_Loading loadingScreen = loading.AddComponent<UI_Loading>();
			WindowClassMap.AddBlankParts(loadingScreen);
			// The load screen's model (its art is missing: a blank placeholder).
			loadingScreen.models.Add(new UI_Loading.ModelInfo { model = NewChild(loading, "Model") });
			loading.SetActive(true);

			// The world camera (it moves its parent) and the canvas the actors' UI goes on.
			GameObject worldCamera = NewChild(new GameObject("CameraMain"), "Camera");
			worldCamera.AddComponent<Camera>();
			camera3D.transform.SetParent(worldCamera.transform, false);
			PlayerCamera playerCamera = worldCamera.AddComponent<PlayerCamera>();
			playerCamera.optionsWorld = worldCamera.AddComponent<PlayerCameraOptions>();
			playerCamera.optionsWorldPhone = worldCamera.AddComponent<PlayerCameraOptions>();
			playerCamera.optionsInterior = worldCamera.AddComponent<PlayerCameraOptions>();
			playerCamera.optionsPanZoom = worldCamera.AddComponent<PlayerCameraOptions>();
			new GameObject("UI_Actor_Canvas").AddComponent<UI_Actor_Canvas>();

			// The avatar viewer (the turntable of the customiser and the buddy card), with its
			// camera's tween and the places it moves to.
			GameObject viewerObject = new GameObject("UI_AvatarViewer");
			viewerObject.SetActive(false);
			UI_AvatarViewer viewer = viewerObject.AddComponent<UI_AvatarViewer>();
			WindowClassMap.AddBlankParts(viewer);
			UI_AvatarViewer.CameraMovement moves = viewer.cam;
			moves.tween = viewer.camViewer.gameObject.AddComponent<TweenTransform>();
			moves.transformCenter = NewChild(viewerObject, "Center").transform;
			moves.transformRight = NewChild(viewerObject, "Right").transform;
			moves.transformTopRight = NewChild(viewerObject, "TopRight").transform;
			moves.transformTopCenter = NewChild(viewerObject, "TopCenter").transform;
			moves.transformPet = NewChild(viewerObject, "Pet").transform;
			moves.transformColorMenu = NewChild(viewerObject, "ColorMenu").transform;
			moves.transformOutfits = NewChild(viewerObject, "Outfits").transform;
			moves.transformPetRename = NewChild(viewerObject, "PetRename").transform;
			viewer.cam = moves;
			viewerObject.SetActive(true);

			// The chat history beside the HUD (the room's chat rows and the own lines to repost),
			// with its panel's parts and its row template.
			GameObject chatObject = NewChild(nonWindows, "UI_ChatHistory");
			chatObject.SetActive(false);
			UI_ChatHistory chat = chatObject.AddComponent<UI_ChatHistory>();
			WindowClassMap.AddBlankParts(chat);
			chat.MaxChatEntriesDefID = "17460";
			UI_ChatHistory.UIChatHistory history = chat.chatHistory;
			GameObject rowHolder = NewChild(chatObject, "Row (template)");
			rowHolder.SetActive(false);
			history.itemPrefab = NewChild<UI_Item_ChatHistory>(rowHolder, "UI_Item_ChatHistory");
			WindowClassMap.AddBlankParts(history.itemPrefab);
			history.ButtonShow = NewChild(chatObject, "ButtonShow");
			history.ButtonHide = NewChild(chatObject, "ButtonHide");
			history.tweenChatHistory = NewChild(chatObject, "TweenChatHistory");
			history.panelChatHistoryPanel = NewChild<UIPanel>(history.tweenChatHistory, "Panel");
			history.background = NewChild<UISprite>(history.panelChatHistoryPanel.gameObject, "Background");
			history.scrollView = NewChild<UIScrollView>(history.panelChatHistoryPanel.gameObject, "ScrollView");
			history.table = NewChild<UITable>(history.scrollView.gameObject, "Table");
			history.scrollBar = NewChild<UIScrollBar>(history.panelChatHistoryPanel.gameObject, "ScrollBar");
			history.groupUnreadBuddyMessages = NewChild(chatObject, "UnreadBuddyMessages");
			history.labelUnreadyBuddyMessages = NewChild<UILabel>(history.groupUnreadBuddyMessages, "Count");
			chatObject.SetActive(true);

			// Each part's own objects in Main (one partial file of Scenes a part).
			AddMainWorld(uiRoot);
			AddMainSocial(uiRoot);
			AddMainDenShop(uiRoot);
			AddMainScreens(uiRoot);

			// Core, and the buddy manager its buddies are children of (set at run time).
			GameObject core = new GameObject("Core");
			Core main = core.AddComponent<Core>();
			main.globalSettingsManager.devMode = DevMode;
			// The skin manager's colour schemes A-E (buttons colour by them), plain white.
			for (int i = 0; i < 5; i++)
			{
				main.skinManager.schemeInfos.Add(new SkinManager.SchemeInfo { label = Color.white, background = Color.white });
			}
			// The window skins of the gem, sapphire and ticket stores (BundleIDChartData).
			main.skinManager.skinGems = "45812";
			main.skinManager.skinSapphires = "45813";
			main.skinManager.skinTickets = "45814";
			main.buddyManager = NewChild(core, "BuddyManager").AddComponent<BuddyManager>();
			// The avatar selection sounds (the account-creation avatars): none, their audio is missing.
			main.audioManager.avatarSelectSoundMapping = ScriptableObject.CreateInstance<AvatarSelectSoundMapping>();
			main.audioManager.denMusicMapping = DenMusic();
			return main;
		}

		static partial void AddMainWorld(GameObject inUIRoot);
		static partial void AddMainSocial(GameObject inUIRoot);
		static partial void AddMainDenShop(GameObject inUIRoot);
		static partial void AddMainScreens(GameObject inUIRoot);

		/// <summary>
		/// The minigame scenes: each root holds the game's manager (with its minigame def id), the
		/// minigame popups and the game's scene objects (see Scenes.MiniGames.cs).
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
			{ "MG_CottonCandy", new KeyValuePair<string, string>("MiniGames.CottonCandy.CottonCandy_GM", "90109") },
			{ "MG_DogJump", new KeyValuePair<string, string>("MiniGames.DogJump.DogJumpManager", "90110") },
			{ "MG_FallingPhantoms", new KeyValuePair<string, string>("MiniGames.FallingPhantoms.FallingPhantomsGameManager", "90111") },
			{ "MG_FingerDodge", new KeyValuePair<string, string>("MiniGames.FingerDodge.FingerDodgeGameManager", "90112") },
			{ "MG_FourGem", new KeyValuePair<string, string>("MiniGames.FourGem.FourGemGameManager", "90113") },
			{ "MG_GemBreaker", new KeyValuePair<string, string>("MiniGames.GemBreaker.GemBreakerGame", "90114") },
			{ "MG_HiddenImage", new KeyValuePair<string, string>("MiniGames.HiddenImage.HiddenImageGameManager", "90115") },
			{ "MG_HorseRace", new KeyValuePair<string, string>("MiniGames.HorseRace.HorseRaceGameManager", "90116") },
			{ "MG_HorseRacePVP", new KeyValuePair<string, string>("MiniGames.HorseRacePVP.HorseRacePVPGameManager", "90117") },
			{ "MG_HotCocoaMachine", new KeyValuePair<string, string>("MiniGames.HotCocoaMachine.HCMGameManager", "90118") },
			{ "MG_JourneysMineSweeper", new KeyValuePair<string, string>("MiniGames.JourneysMineSweeper.JourneysMineSweeperGameManager", "90119") },
			{ "MG_LongShot", new KeyValuePair<string, string>("MiniGames.LongShot.LongShotGameManager", "90120") },
			{ "MG_MadLibs", new KeyValuePair<string, string>("MiniGames.MadLibs.MadLibsGameManager", "90121") },
			{ "MG_Marbles", new KeyValuePair<string, string>("MiniGames.Marbles.MarblesGameManager", "90122") },
			{ "MG_Match3", new KeyValuePair<string, string>("MiniGames.Match3.Match3GameManager", "90123") },
			{ "MG_MatchingCube", new KeyValuePair<string, string>("MiniGames.MatchingCube.MatchingCubeGameManager", "90124") },
			{ "MG_MazeRunner", new KeyValuePair<string, string>("MiniGames.MazeRunner.MazeRunnerGame", "90125") },
			{ "MG_Overflow", new KeyValuePair<string, string>("MiniGames.Overflow.OverflowGameManager", "90126") },
			{ "MG_PVPCheckers", new KeyValuePair<string, string>("MiniGames.PVPCheckers.CheckerManager", "90127") },
			{ "MG_PVPHotAirBalloon", new KeyValuePair<string, string>("MiniGames.PVPHotAirBalloon.PVPHotAirBalloonGameManager", "90128") },
			{ "MG_PVPStack", new KeyValuePair<string, string>("MiniGames.PVPStack.PVPStackGame", "90129") },
			{ "MG_PVPWoodChop", new KeyValuePair<string, string>("MiniGames.PVPWoodChop.PVPWoodChopGameManager", "90130") },
			{ "MG_PhantomBlast", new KeyValuePair<string, string>("MiniGames.PhantomBlast.PhantomBlastGameManager", "90132") },
			{ "MG_PhantomPhrenzy", new KeyValuePair<string, string>("MiniGames.PhantomPhrenzy.PhrenzyGame", "90133") },
			{ "MG_PhantomRunner", new KeyValuePair<string, string>("MiniGames.PhantomRunner.PhantomRunGameManager", "90134") },
			{ "MG_PhantomVortex", new KeyValuePair<string, string>("MiniGames.PhantomVortexGame.PVGameManager", "90135") },
			{ "MG_PillBugs", new KeyValuePair<string, string>("MiniGames.PillBugs.PillBugsGameManager", "90136") },
			{ "MG_PopN", new KeyValuePair<string, string>("MiniGames.PopN.PopNGameManager", "90137") },
			{ "MG_Pushy", new KeyValuePair<string, string>("MiniGames.Pushy.PushyGameManager", "90138") },
			{ "MG_PvpTrivia", new KeyValuePair<string, string>("MiniGames.PvpTrivia.PvpTriviaGameManager", "90139") },
			{ "MG_Scooped", new KeyValuePair<string, string>("MiniGames.Scooped.ScoopedGameManager", "90150") },
			{ "MG_SkeeBall", new KeyValuePair<string, string>("MiniGames.SkeeBall.SkeeBall_GameManager", "90151") },
			{ "MG_SmoothieMachine", new KeyValuePair<string, string>("MiniGames.SmoothieMachine.SMGameManager", "90152") },
			{ "MG_Sorting", new KeyValuePair<string, string>("MiniGames.Sorting.SortingGameManager", "90153") },
			{ "MG_TouchPool", new KeyValuePair<string, string>("MiniGames.TouchPool.TouchPoolGame", "90154") },
			{ "MG_TreasureHunt", new KeyValuePair<string, string>("MiniGames.TreasureHunt.TreasureHuntsGameManager", "20979") },
			{ "MG_WhackAPhantom", new KeyValuePair<string, string>("MiniGames.WhackAPhantom.WhackAPhantom_GameManager", "90156") },
			// An e-book is launched like a minigame; its level holds the plain minigame base.
			{ "EBook_Wolf", new KeyValuePair<string, string>("MiniGames.MiniGameBase", "90190") },
			// The AR viewer too (the HUD's AR button, Scenes.World.AR.cs).
			{ "AR", new KeyValuePair<string, string>("MiniGames.MiniGameBase", "45163") }
		};

		/// <summary>
		/// A level's own scene objects by scene name, added under the root (before it wakes) with the
		/// root and its game manager (null for a level without a game). Each partial file of Scenes
		/// adds its levels in its own Add...Scenes method.
		/// </summary>
		public static readonly Dictionary<string, Action<GameObject, Component>> LevelScenes = NewLevelScenes();

		/// <summary>Adds what a part places in a level, after what the level already gets.</summary>
		private static void AddToLevel(Dictionary<string, Action<GameObject, Component>> ioScenes, string inLevel, Action<GameObject> inFill)
		{
			Action<GameObject, Component> before;
			ioScenes.TryGetValue(inLevel, out before);
			ioScenes[inLevel] = (root, manager) =>
			{
				before?.Invoke(root, manager);
				inFill(root);
			};
		}

		private static Dictionary<string, Action<GameObject, Component>> NewLevelScenes()
		{
			Dictionary<string, Action<GameObject, Component>> scenes = new Dictionary<string, Action<GameObject, Component>>();
			AddMiniGameScenes(scenes);
			AddMiniGameScenesAtoL(scenes);
			AddMiniGameScenesFtoL(scenes);
			AddMiniGameScenesMtoP(scenes);
			AddMiniGameScenesPhantomToTrivia(scenes);
			AddMiniGameScenesStoZ(scenes);
			AddMiniGameScenesBowling(scenes);
			AddMiniGameScenesMarblesStack(scenes);
			AddMiniGameScenesMatch3Pushy(scenes);
			AddMiniGameScenesPopNTrivia(scenes);
			AddWorldScenes(scenes);
			AddDenShopScenes(scenes);
			AddDenShopBundleScenes(scenes);
			AddSocialScenes(scenes);
			AddScreenScenes(scenes);
			AddWorldMapScenes(scenes);
			return scenes;
		}

		static partial void AddMiniGameScenes(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesAtoL(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesFtoL(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesPhantomToTrivia(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesMtoP(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesStoZ(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesBowling(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesMarblesStack(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesMatch3Pushy(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddMiniGameScenesPopNTrivia(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddWorldScenes(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddDenShopScenes(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddDenShopBundleScenes(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddSocialScenes(Dictionary<string, Action<GameObject, Component>> ioScenes);
		static partial void AddScreenScenes(Dictionary<string, Action<GameObject, Component>> ioScenes);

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
			Component manager = null;
			MiniGames.MiniGamePopupUIManager popups = null;
			if (MiniGameRoots.TryGetValue(inSceneName, out game))
			{
				Type type = typeof(Core).Assembly.GetType(game.Key);
				if (type != null)
				{
					manager = root.AddComponent(type);
					FieldInfo id = type.GetField("miniGameID", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
					if (id != null)
					{
						id.SetValue(manager, game.Value);
					}
					popups = AddMiniGamePopups(root);
				}
				else
				{
					Debug.LogWarning("Start: the game of scene " + inSceneName + " is not in the build");
				}
			}
			LevelDef level = ChartDataObject<LevelDef, LevelChartData>.instance.GetLevelDefWithUnityLevelName(inSceneName);
			if (level != null && (level.levelType == ELevelType.DEN || level.levelType == ELevelType.HIDEOUT))
			{
				// A den scene's own objects: the den, its items (floor and wall: the chart's first of each) and hotspots.
				root.AddComponent<DenManager>().hideoutInfo = new DenManager.HideoutInfo();
				DenItemManager items = root.AddComponent<DenItemManager>();
				List<DenAccessoryDef> denDefs = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList;
				DenAccessoryDef floor = denDefs.Find(d => d.itemType == DenAccessoryDef.EItemType.FLOORING), wall = denDefs.Find(d => d.itemType == DenAccessoryDef.EItemType.WALLPAPER);
				items.defaultFlooring = floor != null ? floor.defID : string.Empty;
				items.defaultWallpaper = wall != null ? wall.defID : string.Empty;
				root.AddComponent<HotSpotManager>();
				AddDenRoom(root, level);
			}
			// The level's own scene objects (one partial file of Scenes a part or game group).
			Action<GameObject, Component> fill;
			if (LevelScenes.TryGetValue(inSceneName, out fill))
			{
				fill(root, manager);
			}
			if (manager != null)
			{
				// The scene references the game reads that its own part left unset (Scenes.MiniGames.cs).
				FinishMiniGameScene(root, manager, popups);
			}
			root.SetActive(true);
			if (inSceneName == "Login")
			{
				// The login scene's own content: first after a start (or a reset: a registration), with
				// auto-login on, the last saved account signs in with its token (LoginHelper goes on to
				// the tutorial or a room, or opens the login menu with the error); else the login menu.
				AccountListItem saved = AccountListManager.instance.GetFirstAccount();
				if (NetworkManager.AutoLogin && saved != null && !string.IsNullOrEmpty(saved.Token) && RoomManager.instance.PreviousLevelDef == null)
				{
					LoginHelper.LoginWithToken(saved.Username, saved.Token);
				}
				else
				{
					AJPWWindowManager.OpenWindow<UI_Window_Account_Login>(UIWindowId.Login, null);
				}
			}
			return root;
		}

		private static GameObject NewChild(GameObject inParent, string inName)
		{
			GameObject child = new GameObject(inName);
			child.transform.SetParent(inParent.transform, false);
			return child;
		}

		internal static T NewChild<T>(GameObject inParent, string inName) where T : Component
		{
			return NewChild(inParent, inName).AddComponent<T>();
		}
	}
}
