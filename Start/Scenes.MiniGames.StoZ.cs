using System;
using System.Collections.Generic;
using System.Reflection;
using MiniGames;
using MiniGames.GemBreaker;
using MiniGames.SkeeBall;
using MiniGames.SmoothieMachine;
using MiniGames.Sorting;
using MiniGames.TouchPool;
using MiniGames.TreasureHunt;
using MiniGames.UI;
using MiniGames.WhackAPhantom;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes of the minigames S–Z and the treasure hunt: each game's own objects under its level
	/// root, as the scene files would hold them (blank art; the objects the code reads, casts at,
	/// finds by name or instantiates, and the tweens whose ends call the UI managers back).
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesStoZ(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_Scooped", (root, manager) => FillScooped((MiniGames.Scooped.ScoopedGameManager)manager));
			ioScenes.Add("MG_SkeeBall", (root, manager) => FillSkeeBall((SkeeBall_GameManager)manager));
			ioScenes.Add("MG_SmoothieMachine", (root, manager) => FillSmoothieMachine((SMGameManager)manager));
			ioScenes.Add("MG_Sorting", (root, manager) => FillSorting((SortingGameManager)manager));
			ioScenes.Add("MG_TouchPool", (root, manager) => FillTouchPool((TouchPoolGame)manager));
			ioScenes.Add("MG_TreasureHunt", (root, manager) => FillTreasureHunt((TreasureHuntsGameManager)manager));
			ioScenes.Add("MG_WhackAPhantom", (root, manager) => FillWhackAPhantom((WhackAPhantom_GameManager)manager));
		}

		#region Shared parts

		/// <summary>The game's camera (tagged as the main one), at a place looking the given way.</summary>
		private static Camera GameCamera(GameObject inRoot, Vector3 inPosition, Vector3 inEuler)
		{
			Camera camera = NewChild<Camera>(inRoot, "GameCamera");
			camera.tag = "MainCamera";
			camera.transform.position = inPosition;
			camera.transform.rotation = Quaternion.Euler(inEuler);
			return camera;
		}

		/// <summary>A prefab the game instantiates: active, under an inactive holder (copies come up active).</summary>
		private static GameObject Template(GameObject inRoot, string inName, params Type[] inComponents)
		{
			Transform holder = inRoot.transform.Find("Prefabs");
			if (holder == null)
			{
				holder = NewChild(inRoot, "Prefabs").transform;
				holder.gameObject.SetActive(false);
			}
			GameObject prefab = new GameObject(inName, inComponents);
			prefab.transform.SetParent(holder, false);
			return prefab;
		}

		private static T Template<T>(GameObject inRoot, string inName, params Type[] inComponents) where T : Component
		{
			return Template(inRoot, inName, inComponents).AddComponent<T>();
		}

		/// <summary>A trigger box the game's objects meet (its physics reports them).</summary>
		private static BoxCollider Trigger(GameObject inParent, string inName, Vector3 inPosition)
		{
			BoxCollider box = NewChild<BoxCollider>(inParent, inName);
			box.isTrigger = true;
			box.transform.localPosition = inPosition;
			return box;
		}

		private static MeshRenderer Mesh(GameObject inParent, string inName)
		{
			MeshRenderer mesh = NewChild<MeshRenderer>(inParent, inName);
			mesh.sharedMaterial = new Material((Shader)null);
			return mesh;
		}

		/// <summary>
		/// A game UI manager's parts (labels, groups, popups: see WindowClassMap.AddBlankParts); its
		/// popups ("pop..." groups) are closed until the game opens them, its counters have labels.
		/// </summary>
		private static T GameUI<T>(GameObject inRoot, string inName) where T : MonoBehaviour
		{
			T ui = NewChild<T>(inRoot, inName);
			WindowClassMap.AddBlankParts(ui);
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.FieldType == typeof(GameObject) && field.Name.StartsWith("pop", StringComparison.Ordinal))
				{
					((GameObject)field.GetValue(ui)).SetActive(false);
				}
				else if (field.FieldType == typeof(UI_Tick))
				{
					// A counter ticks on its own label.
					((UI_Tick)field.GetValue(ui)).gameObject.AddComponent<UILabel>();
				}
			}
			return ui;
		}

		/// <summary>
		/// A tween of a popup (tween group inGroup, short, no visible change) whose end calls the UI
		/// manager's method, as the popups' tweens do in the scene.
		/// </summary>
		private static void PopupTween(GameObject inPopup, int inGroup, MonoBehaviour inTarget, string inMethod)
		{
			TweenAlpha tween = inPopup.AddComponent<TweenAlpha>();
			tween.tweenGroup = inGroup;
			tween.duration = 0.25f;
			tween.enabled = false;
			if (inMethod != null)
			{
				EventDelegate.Add(tween.onFinished, new EventDelegate(inTarget, inMethod));
			}
		}

		/// <summary>
		/// The point burst a hit shows: its points and multiplier labels, flashing up over the hit on
		/// the game's UI, then gone.
		/// </summary>
		private static GemBreakerPointBurst PointBurst(GameObject inRoot, GameObject inUI)
		{
			GemBreakerPointBurst burst = Template<GemBreakerPointBurst>(inRoot, "PointBurst", typeof(UILabel));
			burst.pointsContainer = NewChild(burst.gameObject, "Points");
			burst.pointsLabel = NewChild<UILabel>(burst.pointsContainer, "Label");
			burst.multiplierContainer = NewChild(burst.gameObject, "Multiplier");
			burst.multiplierLabel = NewChild<UILabel>(burst.multiplierContainer, "Label");
			UILabel_Flashup flashup = burst.gameObject.AddComponent<UILabel_Flashup>();
			flashup.uiRoot = inUI;
			flashup.autoDestruct = true;
			return burst;
		}

		/// <summary>A counter that ticks up on its label.</summary>
		private static UI_Tick Ticker(GameObject inParent, string inName)
		{
			GameObject ticker = NewChild(inParent, inName);
			ticker.AddComponent<UILabel>();
			return ticker.AddComponent<UI_Tick>();
		}

		/// <summary>The carnival games' results: score and tickets (gems) counting up, no animation.</summary>
		private static MGUICarnivalResultsGroup CarnivalResults(GameObject inUI)
		{
			MGUICarnivalResultsGroup results = NewChild<MGUICarnivalResultsGroup>(inUI, "Results");
			SetField(results, "_scoreTicker", Ticker(results.gameObject, "Score"));
			SetField(results, "_ticketsEarnedTicker", Ticker(results.gameObject, "Tickets"));
			return results;
		}

		/// <summary>A serialized private field, as the scene file sets it.</summary>
		private static void SetField(object inTarget, string inField, object inValue)
		{
			FieldInfo field = null;
			for (Type type = inTarget.GetType(); field == null && type != null; type = type.BaseType)
			{
				field = type.GetField(inField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			}
			field.SetValue(inTarget, inValue);
		}

		#endregion

		#region WhackAPhantom

		/// <summary>
		/// Nine holes (3 by 3, 2 apart) under a camera looking down, the phantom the game puts in each,
		/// the level data (a phantom a second: black ones, a gold one and a red one each ten), and the
		/// UI with its ask-to-play, how-to-play and results popups.
		/// </summary>
		private static void FillWhackAPhantom(WhackAPhantom_GameManager inGame)
		{
			GameObject root = inGame.gameObject;
			inGame.gameCamera = GameCamera(root, new Vector3(0f, 10f, 0f), new Vector3(90f, 0f, 0f));
			WhackAPhantom_GameData_Scriptable data = ScriptableObject.CreateInstance<WhackAPhantom_GameData_Scriptable>();
			WhackAPhantom_GameData.Games game = new WhackAPhantom_GameData.Games();
			inGame.holes = new WhackAPhantom_Hole[9];
			for (int i = 0; i < inGame.holes.Length; i++)
			{
				WhackAPhantom_Hole hole = NewChild<WhackAPhantom_Hole>(root, "Hole" + i);
				hole.transform.position = new Vector3((i % 3 - 1) * 2f, 0f, (1 - i / 3) * 2f);
				hole.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 1.5f);
				hole.goodHitFX = hole.badHitFX = hole.goldenHitFX = hole.holeHitFX = Template<ParticleSystem>(root, "HitFX");
				inGame.holes[i] = hole;
				WhackAPhantom_GameData.Tiles tiles = new WhackAPhantom_GameData.Tiles();
				tiles.tile.Add(new WhackAPhantom_GameData.Tile { holeIndex = i, phantomType = (int)WhackAPhantom_Mole.EPhantomType.Black });
				data.tiles.Add(tiles);
			}
			foreach (WhackAPhantom_Mole.EPhantomType special in new[] { WhackAPhantom_Mole.EPhantomType.Yellow, WhackAPhantom_Mole.EPhantomType.Red })
			{
				WhackAPhantom_GameData.Tiles tiles = new WhackAPhantom_GameData.Tiles();
				tiles.tile.Add(new WhackAPhantom_GameData.Tile { holeIndex = 4, phantomType = (int)special });
				data.tiles.Add(tiles);
			}
			for (int i = 0; i < 44; i++)
			{
				int tile = i % 10 == 4 ? 9 : i % 10 == 7 ? 10 : i % 9;
				game.game.Add(new WhackAPhantom_GameData.Game { delay = 1f, tileIndex = tile });
			}
			data.games.Add(game);
			inGame.gameData = data;

			WhackAPhantom_Mole mole = Template<WhackAPhantom_Mole>(root, "Phantom");
			mole.standardPhantom = NewChild(mole.gameObject, "Standard");
			mole.goldenPhantom = NewChild(mole.gameObject, "Golden");
			mole.badPhantom = NewChild(mole.gameObject, "Bad");
			mole.standardAnimator = mole.standardPhantom.AddComponent<Animator>();
			mole.goldenAnimator = mole.goldenPhantom.AddComponent<Animator>();
			mole.badAnimator = mole.badPhantom.AddComponent<Animator>();
			inGame.mole = mole;

			WhackAPhantom_UIManager ui = GameUI<WhackAPhantom_UIManager>(root, "UI");
			UnityEngine.Object.DestroyImmediate(ui.pop_pointBurst.gameObject);
			ui.pop_pointBurst = PointBurst(root, ui.gameObject);
			UnityEngine.Object.DestroyImmediate(ui._group_results.gameObject);
			ui._group_results = CarnivalResults(ui.gameObject);
			PopupTween(ui.pop_playAgain, (int)WhackAPhantomTween.AskToPlayOpen, ui, null);
			PopupTween(ui.pop_playAgain, (int)WhackAPhantomTween.AskToPlayClose, ui, "playAgainPopupClose_tweenComplete");
			PopupTween(ui.pop_howToPlay, (int)WhackAPhantomTween.HowToPlayPopOpen, ui, null);
			PopupTween(ui.pop_howToPlay, (int)WhackAPhantomTween.HowToPlayPopClose, ui, "howToPlayPopupClose_tweenComplete");
			inGame.uiManager = ui;
		}

		#endregion

		#region Scooped

		private static Material[] Materials(int inCount)
		{
			Material[] materials = new Material[inCount];
			for (int i = 0; i < inCount; i++)
			{
				materials[i] = new Material((Shader)null);
			}
			return materials;
		}

		private static GameObject[] Children(GameObject inParent, string inName, int inCount)
		{
			GameObject[] children = new GameObject[inCount];
			for (int i = 0; i < inCount; i++)
			{
				children[i] = NewChild(inParent, inName + i);
			}
			return children;
		}

		/// <summary>A cone that scoops and toppings drop onto (the scoop prefab: a flavour material each, a topping each).</summary>
		private static MiniGames.Scooped.IceCreamCone Cone(GameObject inRoot, string inName)
		{
			MiniGames.Scooped.IceCreamCone cone = NewChild<MiniGames.Scooped.IceCreamCone>(inRoot, inName);
			cone.maxScoops = 7;
			cone.coneSuccessFX = NewChild(cone.gameObject, "Success");
			MiniGames.Scooped.IceCreamScoop scoop = Template<MiniGames.Scooped.IceCreamScoop>(inRoot, "Scoop");
			scoop.iceCream = new MiniGames.Scooped.IceCreamScoop.Scoop { scoop = NewChild(scoop.gameObject, "IceCream") };
			scoop.iceCream.scoopRenderer = scoop.iceCream.scoop.AddComponent<MeshRenderer>();
			scoop.iceCreamFail = new MiniGames.Scooped.IceCreamScoop.Scoop { scoop = NewChild(scoop.gameObject, "IceCreamFail") };
			scoop.iceCreamFail.scoopRenderer = scoop.iceCreamFail.scoop.AddComponent<MeshRenderer>();
			scoop.toppings = Children(scoop.gameObject, "Topping", 3);
			scoop.toppingsNoScoop = Children(scoop.gameObject, "ToppingNoScoop", 3);
			scoop.toppingsFail = Children(scoop.gameObject, "ToppingFail", 3);
			scoop.flavors = Materials(6);
			scoop.fx = Children(scoop.gameObject, "FX", 6);
			cone.scoopPrefab = scoop;
			return cone;
		}

		/// <summary>
		/// The parlour: a camera over the counter, whose tubs and toppings (one a selection, on the
		/// game's layer) the taps are cast at; the key cone showing the order; each player's seat, cone,
		/// head tracking, winner effect and the five finished cones on display (a scoop shown for each
		/// selection); and the UI.
		/// </summary>
		private static void FillScooped(MiniGames.Scooped.ScoopedGameManager inGame)
		{
			GameObject root = inGame.gameObject;
			inGame.gameCamera = GameCamera(root, new Vector3(0f, 10f, 0f), new Vector3(90f, 0f, 0f));
			inGame.keyCone = Cone(root, "KeyCone");
			int n = 0;
			foreach (MiniGames.Scooped.ScoopedGameManager.Player player in new[] { inGame.player1, inGame.player2 })
			{
				n++;
				player.position = NewChild(root, "Seat" + n).transform;
				player.cone = Cone(root, "Cone" + n);
				player.headTrackingBase = NewChild(root, "Look" + n).transform;
				player.headTracker = NewChild<FollowTarget>(root, "Head" + n);
				player.winnerFX = NewChild(root, "Winner" + n);
				player.finishedCones = new MiniGames.Scooped.DisplayCone[inGame.coneCount];
				for (int c = 0; c < inGame.coneCount; c++)
				{
					MiniGames.Scooped.DisplayCone done = NewChild<MiniGames.Scooped.DisplayCone>(root, "Done" + n + c);
					done.scoops = new MiniGames.Scooped.DisplayScoop[7];
					for (int k = 0; k < done.scoops.Length; k++)
					{
						MiniGames.Scooped.DisplayScoop scoop = NewChild<MiniGames.Scooped.DisplayScoop>(done.gameObject, "Scoop" + k);
						scoop.flavors = Materials(6);
						scoop.scoopRenderer = scoop.gameObject.AddComponent<MeshRenderer>();
						scoop.toppings = new Animation[3];
						for (int t = 0; t < 3; t++)
						{
							scoop.toppings[t] = NewChild<Animation>(scoop.gameObject, "Topping" + t);
						}
						done.scoops[k] = scoop;
					}
					done.gameObject.SetActive(false);
					player.finishedCones[c] = done;
				}
			}
			// The counter: a tub or a topping a selection, in a row under the camera.
			for (int i = 0; i < 9; i++)
			{
				MiniGames.Scooped.ScoopedSelection tub = NewChild<MiniGames.Scooped.ScoopedSelection>(root, "Tub" + (MiniGames.Scooped.ScoopedSelectionType)i);
				tub.selectionType = (MiniGames.Scooped.ScoopedSelectionType)i;
				tub.gameObject.layer = LayerMask.NameToLayer("MiniGame");
				tub.transform.position = new Vector3(i * 1.5f - 6f, 0f, 0f);
				tub.gameObject.AddComponent<BoxCollider>();
			}
			inGame.uiManager = GameUI<MiniGames.Scooped.ScoopedUIManager>(root, "UI");
			// What the players' HUDs call out on a right and a wrong cone (ListChartData).
			inGame.uiManager.positiveTextListDef = "90177";
			inGame.uiManager.negativeTextListDef = "90180";
		}

		#endregion

		#region SkeeBall

		/// <summary>
		/// The lane: the launcher (its aim and charge meshes), the ball and the rack's feed balls,
		/// the jump trigger, the alley's floor, the ring triggers (25 to 300, the 300 in the moving top cup), the board
		/// behind them with the 10, the lit-ring highlights and the lights, the follow-camera
		/// places, and the UI with its popups.
		/// </summary>
		private static void FillSkeeBall(SkeeBall_GameManager inGame)
		{
			GameObject root = inGame.gameObject;
			inGame.gameCamera = GameCamera(root, new Vector3(0f, 3f, -6f), new Vector3(20f, 0f, 0f));
			inGame.launcher = NewChild<SkeeBall_Launcher>(root, "Launcher");
			inGame.launcher.launcher = Mesh(inGame.launcher.gameObject, "Aim").gameObject;
			inGame.launcher.launcherEdge = Mesh(inGame.launcher.gameObject, "Charge").gameObject;
			inGame.feedLocators = new Transform[5];
			for (int i = 0; i < inGame.feedLocators.Length; i++)
			{
				inGame.feedLocators[i] = NewChild(root, "Feed" + i).transform;
				inGame.feedLocators[i].position = new Vector3(1.5f, 0f, -0.5f * i);
			}
			// The back of the alley: a ball that flies past the rings lands on it, then drops into the 10.
			BoxCollider board = NewChild<BoxCollider>(root, "Board");
			board.transform.localPosition = new Vector3(0f, 15f, 12.5f);
			board.size = new Vector3(40f, 40f, 1f);
			inGame.gameBoardCollider = board;
			inGame.triggerPoints10 = Trigger(root, "Points10", board.transform.localPosition);
			((BoxCollider)inGame.triggerPoints10).size = new Vector3(40f, 40f, 2f);
			// The alley's floor from the jump to the board: a ball that falls short of the rings rolls on into them.
			BoxCollider floor = NewChild<BoxCollider>(root, "Floor");
			floor.center = new Vector3(0f, -1f, 8f);
			floor.size = new Vector3(40f, 1f, 8f);
			// The jump at the lane's end, across its width.
			inGame.triggerGravityEnable = Trigger(root, "Jump", new Vector3(0f, 0f, 4f));
			((BoxCollider)inGame.triggerGravityEnable).size = new Vector3(8f, 2f, 1f);
			// The rings' openings in a row across the back, 10 degrees of aim apart (the ball leaves
			// the jump in a straight line: the aim picks the ring); the top cup moves a little in its place.
			inGame.triggerPoints250left = Ring(root, "Points250Left", -30f);
			inGame.triggerPoints100 = Ring(root, "Points100", -20f);
			inGame.triggerPoints50 = Ring(root, "Points50", -10f);
			inGame.triggerPoints25 = Ring(root, "Points25", 0f);
			inGame.triggerPoints250center = Ring(root, "Points250Center", 10f);
			inGame.triggerPoints250right = Ring(root, "Points250Right", 20f);
			inGame.triggerPoints300 = Ring(root, "Points300", 30f);
			inGame.topCup = NewChild(NewChild(root, "TopCupRail"), "TopCup").transform;
			inGame.topCup.parent.localPosition = inGame.triggerPoints300.transform.localPosition;
			inGame.topCupMoveDistance = 0.3f;
			inGame.topCupMoveSpeed = 0.5f;
			inGame.topCupRingHiLight = NewChild(root, "TopCupLit").transform;
			inGame.ringHiLights = new GameObject[7];
			for (int i = 0; i < inGame.ringHiLights.Length; i++)
			{
				inGame.ringHiLights[i] = NewChild(root, "RingLit" + i);
			}
			inGame.cameraFollowPositionLeft = NewChild(root, "FollowLeft").transform;
			inGame.cameraFollowPositionRight = NewChild(root, "FollowRight").transform;
			inGame.lightsMesh = Mesh(root, "Lights");
			inGame.lightsFlashMesh = Mesh(root, "LightsFlash");
			inGame.holeInOneFX = Template<ParticleSystem>(root, "HoleInOneFX");
			inGame.bonusHoleInOneFX = Template(root, "BonusHoleInOneFX");

			GameObject ball = Template(root, "GameBall", typeof(Rigidbody), typeof(MeshRenderer), typeof(SphereCollider));
			inGame.gameBallPrefab = ball.AddComponent<SkeeBall_GameBall>();
			inGame.gameBallPrefab.rBody = ball.GetComponent<Rigidbody>();
			inGame.gameBallPrefab.mCollider = ball.GetComponent<Collider>();
			inGame.gameBallPrefab.mRenderer = ball.GetComponent<MeshRenderer>();
			inGame.feedBallPrefab = Template<SkeeBall_FeedBall>(root, "FeedBall");

			SkeeBall_UIManager ui = GameUI<SkeeBall_UIManager>(root, "UI");
			UnityEngine.Object.DestroyImmediate(ui.pop_pointBurst.gameObject);
			ui.pop_pointBurst = PointBurst(root, ui.gameObject);
			UnityEngine.Object.DestroyImmediate(ui._group_results.gameObject);
			ui._group_results = CarnivalResults(ui.gameObject);
			PopupTween(ui.pop_playAgain, 7200, ui, null);
			PopupTween(ui.pop_playAgain, 7201, ui, "playAgainPopupClose_tweenComplete");
			PopupTween(ui.pop_howToPlay, 7000, ui, null);
			PopupTween(ui.pop_howToPlay, 7001, ui, "howToPlayPopupClose_tweenComplete");
			inGame.uiManager = ui;
		}

		/// <summary>A ring's opening at the back of the lane, at that aim from the launcher.</summary>
		private static BoxCollider Ring(GameObject inRoot, string inName, float inAim)
		{
			BoxCollider ring = Trigger(inRoot, inName, new Vector3(10.5f * Mathf.Tan(inAim * Mathf.Deg2Rad), 15f, 10.5f));
			ring.size = new Vector3(1f, 30f, 1f);
			return ring;
		}

		#endregion

		#region SmoothieMachine

		/// <summary>
		/// The machine (its lights and rays), the fruit highlights it finds by name, the four fruits
		/// it drops (named as the catch reads them), the cup the player moves with its five smoothie
		/// layers, the splash of a wrong fruit, a camera facing the machine, and the UI.
		/// </summary>
		private static void FillSmoothieMachine(SMGameManager inGame)
		{
			GameObject root = inGame.gameObject;
			inGame.cam = GameCamera(root, new Vector3(0f, 1f, -10f), Vector3.zero);
			inGame.enjoyText = NewChild(root, "Enjoy");
			inGame.closeButton = NewChild(root, "CloseButton");
			inGame.smoothieMachineObject = NewChild(root, "SmoothieMachine");
			inGame.smoothieMachineObject.transform.position = new Vector3(0f, 4f, 0f);
			NewChild(inGame.smoothieMachineObject, "Machine_Lights").SetActive(false);
			NewChild(inGame.smoothieMachineObject, "Rays").SetActive(false);
			inGame.fruitHighlight = NewChild(root, "FruitHighlights");
			string[] fruits = { "Strawberry", "Orange", "Grape", "Banana" };
			foreach (string fruit in fruits)
			{
				NewChild(inGame.fruitHighlight, "SM_" + fruit + "_Highlight").SetActive(false);
			}
			// The floor under the cup, where a missed fruit lands.
			BoxCollider floor = Trigger(root, "Floor", new Vector3(0f, -4f, 0f));
			floor.size = new Vector3(10f, 1f, 4f);
			floor.gameObject.AddComponent<SMSmoothieMachine>();
			inGame.smoothieSplash = Template(root, "Splash", typeof(ParticleSystem));
			NewChild<ParticleSystem>(inGame.smoothieSplash, "Goop");
			inGame.smoothieCup = NewChild(root, "SmoothieCup");
			inGame.smoothieCup.transform.position = new Vector3(0f, -2f, 0f);
			inGame.smoothieCup.AddComponent<BoxCollider>().isTrigger = true;
			inGame.smoothieCup.AddComponent<SMCup>();
			GameObject layers = NewChild(inGame.smoothieCup, "Smoothie");
			for (int i = 1; i <= 5; i++)
			{
				Mesh(layers, "Smoothie_0" + i).gameObject.SetActive(false);
			}
			GameObject[] drops = new GameObject[fruits.Length];
			for (int i = 0; i < fruits.Length; i++)
			{
				drops[i] = Template(root, "SM_" + fruits[i], typeof(Rigidbody), typeof(BoxCollider), typeof(SMFruit));
			}
			inGame.smStrawberry = drops[0];
			inGame.smOrange = drops[1];
			inGame.smGrape = drops[2];
			inGame.smBanana = drops[3];
			inGame.uiManager = GameUI<SMUIManager>(root, "UI");
			inGame.uiManager.popup_pickAFlavor.SetActive(false);
			inGame.uiManager.popup_fillYourCupWith.SetActive(false);
			inGame.uiManager.popup_QuitConfirmation.SetActive(false);
		}

		#endregion

		#region Sorting

		/// <summary>
		/// One belt (top) with its spawner of items A, B and C and phantoms, four bins (A, B, C and
		/// the phantom incinerator), the item pool, the drag-and-drop input on the game's layer, the
		/// waves, and the UI with its how-to-play, wave results and end screens.
		/// </summary>
		private static void FillSorting(SortingGameManager inGame)
		{
			GameObject root = inGame.gameObject;
			int gameLayer = LayerMask.NameToLayer("MiniGame");
			inGame.gameCamera = GameCamera(root, new Vector3(0f, 0f, -10f), Vector3.zero);
			inGame.sortingItemParent = NewChild(root, "Items").transform;
			inGame.poolManager = NewChild<GameObjectPoolManager>(root, "Pool");
			SortingItemType[] types = { SortingItemType.A, SortingItemType.B, SortingItemType.C, SortingItemType.Bad };
			GameObject[] items = new GameObject[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				items[i] = Template(root, "Item" + types[i], typeof(Rigidbody), typeof(BoxCollider));
				items[i].layer = gameLayer;
				items[i].tag = "MiniGame_Pickup";
				items[i].AddComponent<SortingItem>().sortingType = types[i];
			}
			inGame.poolManager.objectsToPool = new GameObjectPoolManager.ObjectPool[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				inGame.poolManager.objectsToPool[i] = new GameObjectPoolManager.ObjectPool { prefab = items[i], poolSize = 10 };
			}
			SortingItemSpawner spawner = NewChild<SortingItemSpawner>(root, "Spawner");
			spawner.transform.position = new Vector3(-3f, 2f, 0f);
			spawner.enabled = false;
			spawner.anim = spawner.gameObject.AddComponent<Animation>();
			spawner.blinkyLight = new Material((Shader)null);
			spawner.items = new[] { items[0], items[1], items[2] };
			spawner.badItems = new[] { items[3] };
			inGame.spawners = new[] { spawner };
			ConveyorBelt belt = NewChild<ConveyorBelt>(root, "Belt");
			belt.transform.position = new Vector3(0f, 1.5f, 0f);
			// Its surface, level with the spawner's foot, holds the items that come out (they pile there).
			BoxCollider surface = belt.gameObject.AddComponent<BoxCollider>();
			surface.center = new Vector3(0f, -0.25f, 0f);
			surface.size = new Vector3(14f, 0.5f, 2f);
			inGame.conveyors = new[] { belt };
			// Each bin's opening reaches from the belts to the camera, where a held item is carried.
			for (int i = 0; i < types.Length; i++)
			{
				BoxCollider opening = Trigger(root, "Bin" + types[i], new Vector3(i * 3f - 4.5f, -3f, 0f));
				opening.size = new Vector3(2.5f, 2f, 10f);
				SortingReceptacle bin = opening.gameObject.AddComponent<SortingReceptacle>();
				bin.receivingType = types[i] == SortingItemType.Bad ? SortingItemType.Generic_1 : types[i];
			}
			inGame.waves = new[]
			{
				new SortingGameManager.WaveInfo { matchGoal = 5, conveyors = new[] { new SortingGameManager.ConveyorInfo { position = SortingGameManager.ConveyorPosition.Top, speed = 1f, spawnInterval = 2f } } },
				new SortingGameManager.WaveInfo { matchGoal = 8, conveyors = new[] { new SortingGameManager.ConveyorInfo { position = SortingGameManager.ConveyorPosition.Top, speed = 1.5f, spawnInterval = 1.5f } } }
			};

			SortingInputManager sorting = NewChild<SortingInputManager>(root, "SortingInput");
			sorting.sortingItemLayerName = "MiniGame";
			sorting.foregroundLayerName = "MiniGame";
			MinigamePhysicsInteractor input = NewChild<MinigamePhysicsInteractor>(root, "Input");
			input.enabled = false;
			input.gameCamera = inGame.gameCamera;
			input.primaryInteractionLayer = 1 << gameLayer;
			// The finger's plane: the held items' depth, in front of the belts.
			input.touchPlaneDistance = -4f;
			MinigamePhysicsInteractor.TouchTracker tracker = new MinigamePhysicsInteractor.TouchTracker();
			tracker.point = NewChild(input.gameObject, "TouchPoint");
			// The point follows the finger by its velocity and carries the picked item on its joint.
			tracker.point.AddComponent<Rigidbody>().useGravity = false;
			tracker.trail = NewChild<TrailRenderer>(input.gameObject, "Trail");
			input.touchTrackers = new[] { tracker };
			input.onMinigameObjectTouched.AddListener(sorting.OnMiniGameObjectTouched);
			input.onMinigameObjectReleased.AddListener(sorting.OnMiniGameObjectReleased);
			inGame.inputManager = input;

			SortingUIManager ui = GameUI<SortingUIManager>(root, "UI");
			ui.uiCamera = NewChild<Camera>(ui.gameObject, "UICamera");
			ui.hearts = new[] { NewChild(ui.gameObject, "Heart0"), NewChild(ui.gameObject, "Heart1"), NewChild(ui.gameObject, "Heart2") };
			foreach (UILabel_Flashup flashup in new[] { ui.matchFlashupPrefab, ui.missFlashupPrefab })
			{
				flashup.gameObject.AddComponent<UILabel>();
				flashup.uiRoot = ui.gameObject;
			}
			ui.howToPlayScreen.SetActive(false);
			ui.waveResultsScreen.SetActive(false);
			ui.endGameScreen.SetActive(false);
			inGame.uiManager = ui;
		}

		#endregion

		#region TouchPool

		/// <summary>
		/// The pool under a camera looking down (the touch input is on the camera), five creatures of
		/// each kind (one a kind out at a time), the gems a logged creature spills, and the UI (its
		/// point bursts and the creatures' pictures on the fact popup).
		/// </summary>
		private static void FillTouchPool(TouchPoolGame inGame)
		{
			GameObject root = inGame.gameObject;
			int gameLayer = LayerMask.NameToLayer("MiniGame");
			int kinds = (int)CreatureType.Count;
			SetField(inGame, "creatureCounts", new int[kinds]);
			SetField(inGame, "creatureCaptures", new int[kinds]);
			SetField(inGame, "creatureRewardRedeemed", new bool[kinds]);
			inGame.gameCamera = GameCamera(root, new Vector3(0f, 10f, 0f), new Vector3(90f, 0f, 0f));
			TouchPoolInput input = inGame.gameCamera.gameObject.AddComponent<TouchPoolInput>();
			input.interactLayerMask = 1 << gameLayer;
			input.touchPlaneNormal = Vector3.up;
			input.cameraBounds = new Rect(0f, 0f, 6f, 3f);
			input.rippleContainer = NewChild(root, "Ripples").transform;
			// The water's ripples under a touch, and the distortion they draw through.
			input.rippleFx = NewChild<ParticleSystem>(root, "RippleFX");
			input.rippleDistortion = Template(root, "Ripple", typeof(MeshRenderer), typeof(RippleFade));
			input.rippleDirectionDistortion = Template(root, "RippleDirection", typeof(MeshRenderer), typeof(RippleDirection));
			// Each ripple fades for a second, then its clip switches it off, and the input destroys it.
			input.rippleDistortion.GetComponent<RippleFade>().fadeDuration = 1f;
			input.rippleDirectionDistortion.GetComponent<RippleDirection>().duration = 1f;
			foreach (GameObject ripple in new[] { input.rippleDistortion, input.rippleDirectionDistortion })
			{
				AnimationClip fade = new AnimationClip { name = "RippleFade", legacy = true };
				fade.SetLength(1f);
				fade.AddEvent(new AnimationEvent { functionName = "Disable", time = 1f });
				ripple.AddComponent<UI_Disable>();
				ripple.AddComponent<Animation>().clip = fade;
			}
			input.distortionCamera = NewChild<Camera>(inGame.gameCamera.gameObject, "DistortionCamera");
			input.distortionOverlay = Mesh(root, "DistortionOverlay");
			input.distortionOverlayImage = NewChild<UnityEngine.UI.RawImage>(root, "DistortionOverlayImage");
			input.distortionOverlayImage.material = new Material((Shader)null);
			input.onCreatureCaptured.AddListener(inGame.OnCreatureCaptured);
			input.onGemPickUp.AddListener(inGame.OnGemCollected);
			inGame.inputManager = input;
			inGame.gemContainer = NewChild(root, "Gems").transform;
			GameObject gem = Template(root, "Gem", typeof(Rigidbody), typeof(SphereCollider));
			gem.layer = gameLayer;
			FloatingGem floating = gem.AddComponent<FloatingGem>();
			floating.fadeTween = gem.AddComponent<DOTweenAnimator>();
			floating.colors = new[] { new Material((Shader)null) };
			inGame.gemPrefabs = new[] { gem };
			inGame.gemCollectedPrefab = Template(root, "GemCollected", typeof(ParticleSystem));

			CreatureManager creatures = NewChild<CreatureManager>(root, "Creatures");
			creatures.minAnimals = creatures.maxAnimals = 1;
			Func<CreatureType, int, Creature> kind = (type, id) =>
			{
				Creature creature = Template<Creature>(root, type + "" + id, typeof(Rigidbody), typeof(SphereCollider), typeof(UnityEngine.AI.NavMeshAgent));
				creature.gameObject.layer = gameLayer;
				creature.xBoundary = 8f;
				creature.zBoundary = 4f;
				creature.GetComponent<Rigidbody>().isKinematic = true;
				creature.creatureType = type;
				creature.creatureID = id;
				return creature;
			};
			// Five creatures a kind (ids 0-4, a fact each); the golden ray comes once all are logged.
			Func<CreatureType, Creature[]> five = type => new[] { kind(type, 0), kind(type, 1), kind(type, 2), kind(type, 3), kind(type, 4) };
			creatures.crabs = five(CreatureType.HermitCrab);
			creatures.horseShoeCrabs = five(CreatureType.HorseshoeCrab);
			creatures.seaRays = five(CreatureType.Ray);
			creatures.slugs = five(CreatureType.SeaSlug);
			creatures.seaStars = five(CreatureType.SeaStar);
			creatures.seaUrchins = five(CreatureType.SeaUrchin);
			creatures.goldenRay = kind(CreatureType.Ray, 5);
			creatures.spawnLocation = new GameObject[12];
			for (int i = 0; i < creatures.spawnLocation.Length; i++)
			{
				creatures.spawnLocation[i] = NewChild(root, "Spawn" + i);
				creatures.spawnLocation[i].transform.position = new Vector3((i % 4) * 2.5f - 3.75f, 0f, (i / 4) * 2f - 2f);
			}
			inGame.creatureManager = creatures;
			TouchPoolUI ui = GameUI<TouchPoolUI>(root, "UI");
			// A creature kind's picture on its fact popup (blank art).
			ui.creatureTextures = new Texture[kinds];
			for (int i = 0; i < kinds; i++)
			{
				ui.creatureTextures[i] = new Texture2D(1, 1);
			}
			// A point burst a kind of creature (its count on its label), copied when one is logged.
			ui.creaturePointBurts = new GameObject[kinds];
			for (int i = 0; i < kinds; i++)
			{
				ui.creaturePointBurts[i] = NewChild(ui.obj_pointBurst, "PointBurst" + (CreatureType)i);
				NewChild<UILabel>(ui.creaturePointBurts[i], "Count");
				ui.creaturePointBurts[i].SetActive(false);
			}
			inGame.uiManager = ui;
		}

		#endregion

		#region TreasureHunt

		/// <summary>
		/// The hunt's board (4 rows of 5 cells, one apart) with the collider the taps are cast at (on
		/// the default layer, which the cast's mask, GetLayer.PlayerInteract()'s index 21, holds), the
		/// fog, chest and gem prefabs the board is built from (with the lock box and chest the game
		/// finds by name), the avatar's place, and the UI: the hunt list with its item prefab, keys,
		/// instructions and congratulations.
		/// </summary>
		private static void FillTreasureHunt(TreasureHuntsGameManager inGame)
		{
			GameObject root = inGame.gameObject;
			inGame.gameCamera = GameCamera(root, new Vector3(2f, 10f, -1.5f), new Vector3(90f, 0f, 0f));
			inGame.input = root.AddComponent<TreasureHuntsInputHandler>();
			inGame._gameBoard = NewChild(root, "Board");
			BoxCollider board = NewChild<BoxCollider>(inGame._gameBoard, "BoardInput");
			// Just under the ground (the game flattens a tap's point onto it), clear of the UI camera at the origin.
			board.center = new Vector3(2f, -0.55f, -1.5f);
			board.size = new Vector3(5f, 0.1f, 4f);
			Touchable touchable = board.gameObject.AddComponent<Touchable>();
			touchable.UsesTouchLayerID = "34330";
			// The touch manager casts the board's taps from the hunt's camera.
			touchable.customCamera = inGame.gameCamera;
			inGame.inputCollider = board.gameObject.AddComponent<TreasureHuntsCollider>();
			GameObject fog = Template(root, "Fog");
			NewChild(fog, "Lock_Box").AddComponent<Animator>();
			inGame._objFog = new[] { fog };
			GameObject[] chests = new GameObject[3];
			for (int i = 0; i < chests.Length; i++)
			{
				chests[i] = Template(root, "Chest" + i);
				NewChild(chests[i], "Treasure_Chest").AddComponent<Animator>();
			}
			inGame._objTreasureChest = chests[0];
			inGame._objTreasureChestItem = chests[1];
			inGame._objTreasureChestSapphire = chests[2];
			inGame._objTreasureGemsSmall = Template(root, "GemsSmall");
			inGame._objTreasureGemsMedium = Template(root, "GemsMedium");
			inGame._objTreasureGemsLarge = Template(root, "GemsLarge");
			inGame._avatarPos = NewChild(root, "AvatarPosition");
			inGame._keyPF = Template(root, "Key");
			inGame._selectionHighlight = NewChild(root, "SelectionHighlight");

			TreasureHunts_UI_Manager ui = GameUI<TreasureHunts_UI_Manager>(root, "UI");
			ui.moreInfo.tween = NewChild<TweenScale>(ui.moreInfo.gameObject, "Tween");
			ui.popup_treasureHuntInstructions.SetActive(false);
			ui.popup_treasureHuntCongratulations.SetActive(false);
			ui.popup_treasureHuntSelectionWindow.SetActive(false);
			ui.groupLoading.SetActive(false);
			inGame.uiManager = ui;
		}

		#endregion
	}
}
