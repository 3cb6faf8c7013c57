using System;
using System.Linq;
using System.Reflection;
using Game.Tests.DenShop;
using MiniGames;
using MiniGames.Scooped;
using MiniGames.SkeeBall;
using MiniGames.SmoothieMachine;
using MiniGames.Sorting;
using MiniGames.TouchPool;
using MiniGames.UI;
using MiniGames.WhackAPhantom;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the minigames S–Z and the treasure hunt, played through the games' own code:
	/// logged in offline to the program's fake server, the objects the game's scene holds that
	/// the round touches, the game's own input or server messages, and the rule that decides the
	/// result.
	/// </summary>
	public partial class Games5RoundTests : MiniGameTestBase
	{
		/// <summary>
		/// Logged in offline in the town, the game is launched the way the program launches it
		/// (SharedUtils.LoadMiniGame: the server's join, then the game's level): the level's scene
		/// root holds the game and the objects of its scene that the round touches.
		/// </summary>
		private T Launch<T>(string inMiniGameID, Action<T> inSceneObjects, bool inPVP = false) where T : MiniGameBase
		{
			T game = NewGame(inMiniGameID, inSceneObjects, inPVP, inLaunch: true);
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
			return game;
		}

		private static C Child<C>(Component inParent, string inName) where C : Component
		{
			GameObject go = new GameObject(inName);
			go.transform.SetParent(inParent.transform, false);
			return go.AddComponent<C>();
		}

		private static GameObject Child(Component inParent, string inName)
		{
			GameObject go = new GameObject(inName);
			go.transform.SetParent(inParent.transform, false);
			return go;
		}

		private static GameObject Prefab(string inName, params Type[] inComponents)
		{
			GameObject go = new GameObject(inName, inComponents);
			go.SetActive(false);
			return go;
		}

		/// <summary>A results or popup group with no animation (tween ids "0").</summary>
		private static G Group<G>(Component inParent, string inName) where G : MGUIGroup
		{
			GameObject go = new GameObject(inName);
			go.SetActive(false);
			go.transform.SetParent(inParent.transform, false);
			G group = go.AddComponent<G>();
			SetSceneField(group, "_openTweenID", "0");
			SetSceneField(group, "_closeTweenID", "0");
			return group;
		}

		/// <summary>The carnival games' results popup with its score and ticket counters.</summary>
		private static MGUICarnivalResultsGroup ResultsGroup(Component inUI)
		{
			MGUICarnivalResultsGroup results = Group<MGUICarnivalResultsGroup>(inUI, "results");
			SetSceneField(results, "_scoreTicker", Child<UI_Tick>(results, "scoreTicker"));
			SetSceneField(results, "_ticketsEarnedTicker", Child<UI_Tick>(results, "ticketsTicker"));
			return results;
		}

		/// <summary>
		/// The scene's plain references of a component: each empty public GameObject, label,
		/// transform, trigger, renderer or camera field gets a child of that name.
		/// </summary>
		private static void FillScene(Component inOwner)
		{
			foreach (FieldInfo f in inOwner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(inOwner) as UnityEngine.Object != null)
					continue;
				Type t = f.FieldType;
				if (t == typeof(GameObject))
					f.SetValue(inOwner, Child(inOwner, f.Name));
				else if (t == typeof(Transform))
					f.SetValue(inOwner, Child(inOwner, f.Name).transform);
				else if (t == typeof(Collider))
				{
					BoxCollider c = Child<BoxCollider>(inOwner, f.Name);
					c.isTrigger = true;
					c.transform.localPosition = Vector3.down * 100f;	// off the balls' lane: only the test's own message reaches the ball
					f.SetValue(inOwner, c);
				}
				else if (t == typeof(MeshRenderer))
				{
					MeshRenderer r = Child<MeshRenderer>(inOwner, f.Name);
					r.sharedMaterial = new Material((Shader)null);
					f.SetValue(inOwner, r);
				}
				else if (t == typeof(UILabel) || t == typeof(Camera))
					f.SetValue(inOwner, Child(inOwner, f.Name).AddComponent(t));
			}
		}

		private static void Tap(Camera inCamera, Transform inTarget, int inFingers = 1)
		{
			Vector3 p = inCamera.WorldToScreenPoint(inTarget.position);
			Input.SetTouches(Enumerable.Range(0, inFingers).Select(f => new Touch(f, new Vector2(p.x, p.y), TouchPhase.Began)).ToArray());
			Player.Step();
			Input.SetTouches();
		}

		#region WhackAPhantom

		private static WhackAPhantom_GameData.Tiles Tile(int inHole, WhackAPhantom_Mole.EPhantomType inType)
		{
			var tiles = new WhackAPhantom_GameData.Tiles();
			tiles.tile.Add(new WhackAPhantom_GameData.Tile { holeIndex = inHole, phantomType = (int)inType });
			return tiles;
		}

		[Fact]
		public void WhackAPhantomScoresRisingHitsGoldMultipliesRedResetsAndPaysTickets()
		{
			var B = WhackAPhantom_Mole.EPhantomType.Black;
			var types = new[] { B, WhackAPhantom_Mole.EPhantomType.Yellow, B, B, B, WhackAPhantom_Mole.EPhantomType.Red, B, B };
			WhackAPhantom_GameManager game = Launch<WhackAPhantom_GameManager>("90156", g =>
			{
				g.gameLength = 5f;
				g.gameIndex = 0;
				g.gameData = ScriptableObject.CreateInstance<WhackAPhantom_GameData_Scriptable>();
				var steps = new WhackAPhantom_GameData.Games();
				for (int i = 0; i < types.Length; i++)
				{
					g.gameData.tiles.Add(Tile(i % 4, types[i]));
					steps.game.Add(new WhackAPhantom_GameData.Game { delay = 0.4f, tileIndex = i });
				}
				g.gameData.games.Add(steps);

				g.gameCamera = Child<Camera>(g, "camera");
				g.gameCamera.tag = "MainCamera";
				g.gameCamera.transform.position = new Vector3(0f, 10f, 0f);
				g.gameCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
				g.holes = new WhackAPhantom_Hole[4];
				for (int i = 0; i < 4; i++)
				{
					WhackAPhantom_Hole hole = Child<WhackAPhantom_Hole>(g, "hole" + i);
					hole.transform.position = new Vector3(i * 2f - 3f, 0f, 0f);
					hole.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 1.5f);
					hole.goodHitFX = hole.badHitFX = hole.goldenHitFX = hole.holeHitFX = Prefab("fx", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
					g.holes[i] = hole;
				}
				GameObject mole = Prefab("mole");
				WhackAPhantom_Mole m = mole.AddComponent<WhackAPhantom_Mole>();
				m.badPhantom = Child(m, "bad");
				m.goldenPhantom = Child(m, "golden");
				m.standardPhantom = Child(m, "standard");
				m.badAnimator = m.badPhantom.AddComponent<Animator>();
				m.goldenAnimator = m.goldenPhantom.AddComponent<Animator>();
				m.standardAnimator = m.standardPhantom.AddComponent<Animator>();
				g.mole = m;

				WhackAPhantom_UIManager ui = Child<WhackAPhantom_UIManager>(g, "ui");
				FillScene(ui);
				ui._group_results = ResultsGroup(ui);
				g.uiManager = ui;
			});
			Player.Run(types.Length + 2);
			Assert.True(game.uiManager.pop_playAgain.activeSelf);

			// Yes to "play?": the round costs 5 gems, paid to the server; the how-to-play popup
			// closes and the round runs.
			int gems = UserInfo.Me.Gems;
			game.uiManager.playAgainPopupClose_tweenComplete();
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems - 5));
			game.uiManager.howToPlayPopupClose_tweenComplete();
			Assert.Equal(WhackAPhantom_GameManager.EgameState.gameRunning, game.gameState);

			// Each phantom is whacked as it comes up: 10, gold 20 x2, 30 x2, 40 x2, 50 x2, red
			// (nothing, back to 10 x1), 10, 20. The gold one is hit with two fingers at once: a
			// hole scores once.
			for (int i = 0; i < types.Length; i++)
			{
				WhackAPhantom_Hole hole = game.holes[i % 4];
				Assert.True(Player.RunUntil(() => hole.mole.canBeHit, 60));
				Tap(game.gameCamera, hole.transform, i == 1 ? 2 : 1);
				Player.Run(2);
			}
			Assert.Equal("320", game.uiManager.lbl_mainHUD_score.text);

			// Time up: the results show, and 320 x 0.004 = 1 ticket is paid as gems by the server.
			Assert.True(Player.RunUntil(() => game.gameState == WhackAPhantom_GameManager.EgameState.results, 400));
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems - 5 + 1));
			Assert.Equal(320, MiniGameUserData.WhackAPhantom.GetHighScore());

			// The results popup opens with its header in the player's language.
			Assert.True(Player.RunUntil(() => game.uiManager._group_results.IsOpen, 60));
			Assert.Equal("Great Job!", game.uiManager.lbl_resultsPop_header.text);
		}

		#endregion

		#region SmoothieMachine

		[Fact]
		public void SmoothieMachineFiveCaughtFruitsOfTheFlavourMakeTheEmoteAWrongOneTakesALayer()
		{
			SMGameManager game = Launch<SMGameManager>("90152", g =>
			{
				g.cam = Child<Camera>(g, "camera");
				g.enjoyText = Child(g, "enjoy");
				g.closeButton = Child(g, "close");
				g.smoothieMachineObject = Child(g, "machine");
				Child(g.smoothieMachineObject.transform, "Machine_Lights").SetActive(false);
				Child(g.smoothieMachineObject.transform, "Rays").SetActive(false);
				g.fruitHighlight = Child(g, "highlights");
				foreach (string fruit in new[] { "Strawberry", "Orange", "Grape", "Banana" })
					Child(g.fruitHighlight.transform, "SM_" + fruit + "_Highlight").SetActive(false);
				g.smoothieSplash = Prefab("splash", typeof(ParticleSystem));
				Child<ParticleSystem>(g.smoothieSplash.transform, "Goop");
				g.smoothieCup = Child(g, "cup");
				g.smoothieCup.AddComponent<BoxCollider>();
				g.smoothieCup.AddComponent<SMCup>();
				GameObject layers = Child(g.smoothieCup.transform, "Smoothie");
				for (int i = 1; i <= 5; i++)
				{
					MeshRenderer layer = Child<MeshRenderer>(layers.transform, "Smoothie_0" + i);
					layer.sharedMaterial = new Material((Shader)null);
					layer.gameObject.SetActive(false);
				}
				g.smGrape = Prefab("SM_Grape", typeof(BoxCollider));
				g.smBanana = Prefab("SM_Banana", typeof(BoxCollider));
				g.smStrawberry = Prefab("SM_Strawberry", typeof(BoxCollider));
				g.smOrange = Prefab("SM_Orange", typeof(BoxCollider));
				SMUIManager ui = Child<SMUIManager>(g, "ui");
				ui.popup_pickAFlavor = Child(ui, "pick");
				ui.popup_fillYourCupWith = Child(ui, "fill");
				ui.grp_currentFruitIcon = Child(ui, "icon");
				ui.popup_QuitConfirmation = Child(ui, "quit");
				g.uiManager = ui;
			});

			// The flavour popup comes up; the player picks grape.
			Assert.True(Player.RunUntil(() => game.uiManager.popup_pickAFlavor.activeSelf, 120));
			game.uiManager.onPickGrape();
			Transform layers = game.smoothieCup.transform.Find("Smoothie");

			// Fruits fall into the cup (the engine calls the cup's trigger): two grapes fill two
			// layers, an orange spills one, then four grapes fill the cup.
			Assert.True(Player.RunUntil(() => game.uiManager.popup_fillYourCupWith.activeSelf, 200));
			Assert.True(Player.RunUntil(() => !game.uiManager.popup_fillYourCupWith.activeSelf, 400));
			Player.Step();
			foreach (GameObject fruit in new[] { game.smGrape, game.smGrape, game.smOrange })
				game.smoothieCup.SendMessage("OnTriggerEnter", UnityEngine.Object.Instantiate(fruit).GetComponent<Collider>());
			Assert.True(layers.Find("Smoothie_01").gameObject.activeSelf);
			Assert.False(layers.Find("Smoothie_02").gameObject.activeSelf);
			for (int i = 0; i < 3; i++)
				game.smoothieCup.SendMessage("OnTriggerEnter", UnityEngine.Object.Instantiate(game.smGrape).GetComponent<Collider>());
			Assert.False(game._gameFinished);
			game.smoothieCup.SendMessage("OnTriggerEnter", UnityEngine.Object.Instantiate(game.smGrape).GetComponent<Collider>());
			Assert.True(game._gameFinished);

			// The reward: grape's persistent emote, kept for the next world visit; then the game
			// goes back to the level before it.
			Assert.True(Player.RunUntil(() => UserInfo.Me.PendingPersistentEmoteDefId == "21810", 200));
			Assert.Equal(SharedUtils.GetIntFromPersistentEmoteIndices(new[] { (int)SMGameManager.SMFlavor.SMFlavor_Grape }).ToString(), UserInfo.Me.PendingPersistentEmoteData);
		}

		#endregion

		#region Sorting

		private static SortingReceptacle Bin(SortingGameManager inGame, SortingItemType inType)
		{
			SortingReceptacle bin = Child<SortingReceptacle>(inGame, "bin" + inType);
			bin.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			bin.receivingType = inType;
			return bin;
		}

		[Fact]
		public void SortingPaysMatchesAndHeartsLeftPerWaveAndThreeMissesEndIt()
		{
			SortingItemSpawner spawner = null;
			SortingReceptacle binA = null, binB = null;
			SortingInputManager input = null;
			SortingGameManager game = Launch<SortingGameManager>("90153", g =>
			{
				GameObject itemA = Prefab("ItemA", typeof(Rigidbody), typeof(BoxCollider));
				itemA.AddComponent<SortingItem>().sortingType = SortingItemType.A;
				g.poolManager = Child<GameObjectPoolManager>(g, "pool");
				g.poolManager.objectsToPool = new[] { new GameObjectPoolManager.ObjectPool { prefab = itemA, poolSize = 10 } };
				g.sortingItemParent = Child(g, "items").transform;
				spawner = Child<SortingItemSpawner>(g, "spawner");
				spawner.enabled = false;
				spawner.anim = spawner.gameObject.AddComponent<Animation>();
				spawner.blinkyLight = new Material((Shader)null);
				spawner.items = spawner.badItems = new[] { itemA };
				g.spawners = new[] { spawner };
				g.conveyors = new[] { Child<ConveyorBelt>(g, "conveyor") };
				g.waves = new[]
				{
					new SortingGameManager.WaveInfo
					{
						matchGoal = 3,
						conveyors = new[] { new SortingGameManager.ConveyorInfo { position = SortingGameManager.ConveyorPosition.Top, speed = 1f, spawnStartTime = 0f, spawnInterval = 0.1f } }
					}
				};
				binA = Bin(g, SortingItemType.A);
				binB = Bin(g, SortingItemType.B);
				input = Child<SortingInputManager>(g, "input");
			});
			int gems = UserInfo.Me.Gems;

			// The how-to-play screen closes: the wave starts and the belt brings items.
			game.BeginGame();
			Func<SortingItem> next = () => game.sortingItemParent.GetComponentsInChildren<SortingItem>().FirstOrDefault();
			Action<SortingReceptacle> sort = bin =>
			{
				Assert.True(Player.RunUntil(() => next() != null, 60));
				SortingItem item = next();
				Collider c = item.GetComponent<Collider>();
				input.OnMiniGameObjectTouched(c, item.transform.position, true);
				item.SendMessage("OnTriggerEnter", bin.GetComponent<Collider>());
				if (bin.receivingType == item.sortingType)
					bin.SendMessage("OnTriggerEnter", c);
				else
					input.OnMiniGameObjectReleased(item.gameObject);
				Assert.False(item.gameObject.activeSelf);
			};

			// Wave 1: one item in the wrong bin, then three right: 3 matches x 1 gem + 2 hearts
			// left x 5 gems.
			sort(binB);
			sort(binA);
			sort(binA);
			sort(binA);
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems + 13, 400));

			// Wave 2 (past the last wave: 10 more to sort): three misses end the game, paying the
			// matches of the wave (none).
			Assert.True(Player.RunUntil(() => spawner.enabled, 400));
			sort(binB);
			sort(binB);
			sort(binB);
			Player.RunSeconds(2.5f);
			Assert.False(spawner.enabled);
			Assert.Equal(gems + 13, UserInfo.Me.Gems);
		}

		#endregion

		#region TouchPool

		[Fact]
		public void TouchPoolLoggedCreatureSpillsGemsPaidInBatchesOf100()
		{
			TouchPoolGame game = Launch<TouchPoolGame>("90154", g =>
			{
				int types = (int)CreatureType.Count;
				SetSceneField(g, "creatureCounts", new int[types]);
				SetSceneField(g, "creatureCaptures", new int[types]);
				SetSceneField(g, "creatureRewardRedeemed", new bool[types]);
				g.gameCamera = Child<Camera>(g, "camera");
				g.gemContainer = Child(g, "gems").transform;
				g.gemPrefabs = new[] { Prefab("gem", typeof(Rigidbody)) };
			});
			int gems = UserInfo.Me.Gems;

			// A touch held on a ray long enough logs it: it spills 5 to 15 gems and counts.
			GameObject rayObject = Prefab("ray");
			Creature ray = rayObject.AddComponent<Creature>();
			ray.creatureType = CreatureType.Ray;
			ray.creatureID = 2;
			game.OnCreatureCaptured(new TouchInfo { hoverCreature = ray, worldPos = Vector3.zero });
			int spilled = game.gemContainer.childCount;
			Assert.InRange(spilled, 5, 15);
			Assert.Equal(1, game.GetCreatureCount(CreatureType.Ray));
			Assert.True(game.GetCreatureCaptured(CreatureType.Ray, 2));

			// Touched gems count; the server is paid once 100 are earned, the rest on leaving.
			FloatingGem gem = game.gemContainer.GetChild(0).gameObject.AddComponent<FloatingGem>();
			for (int i = 0; i < 99; i++)
				game.OnGemCollected(gem);
			Player.Run(5);
			Assert.Equal(gems, UserInfo.Me.Gems);
			game.OnGemCollected(gem);
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems + 100));
			game.OnGemCollected(gem);
			game.AwardEarnedGems();
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems + 101));
			Assert.Equal(101, game.GemsEarned);
		}


		[Fact]
		public void TouchPoolGoldenRaySpillsThirtyGems()
		{
			TouchPoolGame game = Launch<TouchPoolGame>("90154", g =>
			{
				int types = (int)CreatureType.Count;
				SetSceneField(g, "creatureCounts", new int[types]);
				SetSceneField(g, "creatureCaptures", new int[types]);
				SetSceneField(g, "creatureRewardRedeemed", new bool[types]);
				g.gameCamera = Child<Camera>(g, "camera");
				g.gemContainer = Child(g, "gems").transform;
				g.gemPrefabs = new[] { Prefab("gem", typeof(Rigidbody)) };
				g.creatureManager = Child<CreatureManager>(g, "creatures");
				g.creatureManager.seaRays = new[] { Prefab("ray").AddComponent<Creature>() };
				g.creatureManager.spawnLocation = new[] { Child(g, "spawn") };
			});
			Creature golden = Prefab("goldenRay").AddComponent<Creature>();
			golden.creatureType = CreatureType.Ray;
			golden.creatureID = 5;
			game.OnCreatureCaptured(new TouchInfo { hoverCreature = golden, worldPos = Vector3.zero });
			Assert.Equal(30, game.gemContainer.childCount);
			Assert.True(game.GetCreatureCaptured(CreatureType.Ray, 5));
		}

		#endregion

		#region SkeeBall

		[Fact]
		public void SkeeBallScoresRingTimesMultiplierTheLitRingRaisesItAndTicketsArePaid()
		{
			SkeeBall_GameManager game = Launch<SkeeBall_GameManager>("90151", g =>
			{
				g.totalBalls = 2;
				FillScene(g);
				g.gameCamera.tag = "MainCamera";
				g.launcher = Child<SkeeBall_Launcher>(g, "launcher");
				FillScene(g.launcher);
				foreach (GameObject part in new[] { g.launcher.launcher, g.launcher.launcherEdge })
					part.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
				g.feedLocators = new[] { Child(g, "feed0").transform, Child(g, "feed1").transform };
				g.ringHiLights = Enumerable.Range(0, 7).Select(i => Child(g, "lit" + i)).ToArray();
				g.holeInOneFX = Prefab("hio", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				g.bonusHoleInOneFX = Prefab("bonusHio");
				GameObject ball = Prefab("ball", typeof(Rigidbody), typeof(MeshRenderer), typeof(SphereCollider));
				g.gameBallPrefab = ball.AddComponent<SkeeBall_GameBall>();
				g.gameBallPrefab.rBody = ball.GetComponent<Rigidbody>();
				g.gameBallPrefab.mCollider = ball.GetComponent<Collider>();
				g.feedBallPrefab = Prefab("feedBall").AddComponent<SkeeBall_FeedBall>();
				g.uiManager = Child<SkeeBall_UIManager>(g, "ui");
				FillScene(g.uiManager);
				g.uiManager._group_results = ResultsGroup(g.uiManager);
			});
			Player.Run(10);
			int gems = UserInfo.Me.Gems;
			game.uiManager.playAgainPopupClose_tweenComplete();
			game.uiManager.howToPlayPopupClose_tweenComplete();
			Assert.Equal(SkeeBall_GameManager.EgameState.gameRunning, game.gameState);
			SkeeBall_GameBall ball = UnityEngine.Object.FindObjectOfType<SkeeBall_GameBall>();
			Collider[] rings = { game.triggerPoints25, game.triggerPoints50, game.triggerPoints100, game.triggerPoints250center, game.triggerPoints250left, game.triggerPoints250right, game.triggerPoints300 };
			int[] values = { 25, 50, 100, 250, 250, 250, 300 };
			Action roll = () =>
			{
				// A tap stops the aim, a second one the charge: the ball is off.
				Input.SetTouches(new Touch(0, Vector2.zero, TouchPhase.Began));
				Player.Step();
				Input.SetTouches();
				Player.Step();
				Input.SetTouches(new Touch(0, Vector2.zero, TouchPhase.Began));
				Player.Step();
				Input.SetTouches();
				Assert.Equal(SkeeBall_GameBall.EBallState.Launched, ball.ballState);
			};

			// Ball 1 drops into the lit ring: the multiplier goes to 2 before its points count.
			roll();
			int lit = Array.FindIndex(game.ringHiLights, r => r.activeSelf);
			ball.SendMessage("OnTriggerEnter", rings[lit]);
			int score = values[lit] * 2;
			Assert.Equal(score.ToString(), game.uiManager.lbl_mainHUD_score.text);
			Assert.Equal("2", game.uiManager.lbl_mainHUD_multiplyer.text);
			// The next ball gets another lit ring, never the same one.
			Assert.NotEqual(lit, Array.FindIndex(game.ringHiLights, r => r.activeSelf));

			// Ball 2 drops into the 10 ring (never lit), still x2; the last ball ends the round:
			// tickets = score x 0.004, paid as gems after the 5-gem play.
			roll();
			ball.SendMessage("OnTriggerEnter", game.triggerPoints10);
			score += 20;
			Assert.Equal(score.ToString(), game.uiManager.lbl_mainHUD_score.text);
			Assert.Equal(SkeeBall_GameManager.EgameState.results, game.gameState);
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems - 5 + (int)(score * 0.004f)));
			Assert.Equal(score, MiniGameUserData.SkeeBall.GetHighScore());
		}

		#endregion

		#region Scooped

		private static IceCreamCone Cone(Component inParent, string inName)
		{
			IceCreamCone cone = Child<IceCreamCone>(inParent, inName);
			cone.maxScoops = 7;
			cone.coneSuccessFX = Child(cone, "success");
			IceCreamScoop scoop = Prefab("scoop").AddComponent<IceCreamScoop>();
			scoop.iceCream = new IceCreamScoop.Scoop { scoop = Child(scoop, "iceCream") };
			scoop.iceCreamFail = new IceCreamScoop.Scoop { scoop = Child(scoop, "iceCreamFail") };
			scoop.toppings = Enumerable.Range(0, 3).Select(i => Child(scoop, "topping" + i)).ToArray();
			scoop.toppingsNoScoop = Enumerable.Range(0, 3).Select(i => Child(scoop, "toppingNoScoop" + i)).ToArray();
			scoop.toppingsFail = Enumerable.Range(0, 3).Select(i => Child(scoop, "toppingFail" + i)).ToArray();
			scoop.flavors = Enumerable.Range(0, 6).Select(i => new Material((Shader)null)).ToArray();
			scoop.fx = Enumerable.Range(0, 6).Select(i => Child(scoop, "fx" + i)).ToArray();
			cone.scoopPrefab = scoop;
			return cone;
		}

		[Fact]
		public void ScoopedFirstToFillTheFiveSeededConesWinsAndIsPaidTheWinnersGems()
		{
			ScoopedSelection[] counter = null;
			ScoopedGameManager game = Launch<ScoopedGameManager>("90150", g =>
			{
				g.gameCamera = Child<Camera>(g, "camera");
				g.gameCamera.transform.position = new Vector3(0f, 10f, 0f);
				g.gameCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
				g.keyCone = Cone(g, "keyCone");
				int n = 0;
				foreach (ScoopedGameManager.Player player in new[] { g.player1, g.player2 })
				{
					n++;
					player.position = Child(g, "seat" + n).transform;
					player.cone = Cone(g, "cone" + n);
					player.headTrackingBase = Child(g, "look" + n).transform;
					player.headTracker = Child<FollowTarget>(g, "head" + n);
					player.winnerFX = Child(g, "winner" + n);
					player.finishedCones = Enumerable.Range(0, 5).Select(i => Child<DisplayCone>(g, "done" + n + i)).ToArray();
					foreach (DisplayCone done in player.finishedCones)
						done.scoops = new DisplayScoop[0];
				}
				// The counter: a tub or a topping for each selection, on the game's touch layer.
				counter = Enumerable.Range(0, 9).Select(i =>
				{
					ScoopedSelection tub = Child<ScoopedSelection>(g, "tub" + i);
					tub.selectionType = (ScoopedSelectionType)i;
					tub.gameObject.layer = LayerMask.NameToLayer("MiniGame");
					tub.transform.position = new Vector3(i * 1.5f - 6f, 0f, 0f);
					tub.gameObject.AddComponent<BoxCollider>();
					return tub;
				}).ToArray();
			}, inPVP: true);
			int gems = UserInfo.Me.Gems;

			// The server pairs the player with a rival and gives the seed the five cones are built
			// from (sent again with "mr": offline the rivals' avatars, which the game waits for
			// before it builds the cones from the pairing's seed, cannot load yet), then starts.
			UserInfo me = UserInfo.Me.User;
			CoreMessageManager.SendMessageOld("Network.ms", "message", new[] { "ms", "-1", "90150", me.sfsUserId.ToString(), "999", me.CurrentAvInfo.invId.ToString(), me.UserName, "1", "rival", "4242" });
			ServerSays("mr", "4242");
			ServerSays("start");
			Player.RunSeconds(2f);
			var cones = (System.Collections.Generic.List<ScoopedSelectionType>[])typeof(ScoopedGameManager).GetField("_cones", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
			Assert.Equal(new[] { 1, 2, 4, 5, 7 }, cones.Select(c => c.Count).ToArray());

			// A wrong tub empties the cone; then the player taps every cone's flavours and toppings
			// in order and fills the five cones first.
			Action<ScoopedSelectionType> tap = type =>
			{
				Vector3 p = game.gameCamera.WorldToScreenPoint(counter[(int)type].transform.position);
				Input.SetMouse(p, 0, true);
				Player.Step();
				Input.SetMouse(p, 0, false);
				Player.Step();
			};
			tap((ScoopedSelectionType)(((int)cones[0][0] + 1) % 6));
			Player.RunSeconds(1f);
			foreach (var cone in cones)
				foreach (ScoopedSelectionType type in cone)
				{
					tap(type);
					Player.RunSeconds(0.6f);
				}

			// The winner's gems (chart 27301: 15) come from the server.
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems + 15, 400));
			Assert.True(game.player1.winnerFX.activeSelf);
		}

		#endregion
	}
}
