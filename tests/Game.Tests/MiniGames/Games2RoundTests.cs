using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiniGames;
using MiniGames.FallingPhantoms;
using MiniGames.FourGem;
using MiniGames.GemBreaker;
using MiniGames.HorseRace;
using MiniGames.HotCocoaMachine;
using MiniGames.JourneysMineSweeper;
using MiniGames.Match3;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the minigames D–O played through the games' own code: the objects the game's
	/// scene holds that the round touches, the game's own handlers or the server's "mm"
	/// messages, and the rule that decides the result.
	/// </summary>
	public class Games2RoundTests : MiniGameTestBase, IDisposable
	{
		public new void Dispose()
		{
			AssetBundle.assetResolver = null;
			base.Dispose();
		}

		/// <summary>
		/// The start's managers that put an actor in the game, once they have their actor prefabs.
		/// </summary>
		internal static void ActorManagers()
		{
			AssetBundle.assetResolver = GameStart.Prefabs.Resolve;
			GameObject managers = new GameObject("actorManagers");
			managers.AddComponent<BundleManager>();
			managers.AddComponent<ObjectCacheManager>();
			managers.AddComponent<CacheManager>();
			AvatarManager avatars = managers.AddComponent<AvatarManager>();
			new GameObject("UI_Actor_Canvas").AddComponent<UI_Actor_Canvas>();
			Assert.True(Player.RunUntil(() => !(bool)Games3Scene.GetField(avatars, "_downloadingActorPrefabs"), 120));
			// The town's windows asked for their bundles before there was a bundle manager.
			Player.LastException = null;
		}

		/// <summary>The game launched as the program launches it, its scene filled the way the scene wires it.</summary>
		private T Launch<T>(string inMiniGameID, Action<T> inSceneObjects) where T : MiniGameBase
		{
			return NewGame<T>(inMiniGameID, g =>
			{
				inSceneObjects(g);
				Games3Scene.Fill(g, new Dictionary<Type, object> { { typeof(T), g } }, 4);
			}, false, true, ActorManagers);
		}

		#region FallingPhantoms

		private static T Child<T>(GameObject inParent, string inName) where T : Component
		{
			GameObject go = new GameObject(inName);
			go.transform.SetParent(inParent.transform, false);
			return go.AddComponent<T>();
		}

		/// <summary>The phantom prefab the pool is filled with: its body, graphics and fire trail.</summary>
		private static GameObject FallingPhantomPrefab()
		{
			GameObject phantom = Prefab("phantom");
			phantom.AddComponent<CapsuleCollider>();
			phantom.AddComponent<Rigidbody>().useGravity = false;
			FallingPhantom fp = phantom.AddComponent<FallingPhantom>();
			GameObject gfx = new GameObject("PhantomFP");
			gfx.transform.SetParent(phantom.transform, false);
			SetSceneField(fp, "skinnedPhantomGFX", Child<SkinnedMeshRenderer>(gfx, "gfx"));
			SetSceneField(fp, "skinnedPhantomDepthPrePass", Child<SkinnedMeshRenderer>(gfx, "depth"));
			fp.phantomTrailFX = new[] { Child<ParticleSystem>(phantom, "trail").gameObject };
			return phantom;
		}

		[Fact]
		public void FallingPhantomsRankIsTheOrderOfTheHitsAndPaysTheRankTablePlusTheBonusBag()
		{
			FallingPhantomsGameManager game = Launch<FallingPhantomsGameManager>("90111", g =>
			{
				g.gemRewards = new int[8];
				g.clock = new GameObject("clock").AddComponent<FallingPhantomsClock>();
				g.clock.warningColorChange = new Gradient();
				g.clock.clockRenderer = new GameObject("face").AddComponent<MeshRenderer>();
				g.clock.clockRenderer.material = new Material(Shader.Find("Unlit/Texture"));
				g.bonusGemManager = new GameObject("bags").AddComponent<FallingPhantomsBonusGems>();
				g.bonusGemManager.bonusGemLeft = new GameObject("left");
				g.bonusGemManager.bonusGemLeft.transform.position = new Vector3(-9f, 0f, 0f);
				g.bonusGemManager.bonusGemRight = new GameObject("right");
				g.bonusGemManager.bonusGemRight.transform.position = new Vector3(9f, 0f, 0f);
				FallingPhantomsPool pool = new GameObject("pool").AddComponent<FallingPhantomsPool>();
				pool.PreMadePool = new GameObject[0];
				pool.phantomPrefab = FallingPhantomPrefab();
				pool.phantomExplodeFXPrefab = Prefab("explode");
				pool.phantomExplodeFXPrefab.AddComponent<ParticleSystem>();
				pool.createIfPoolEmpty = true;
			});

			// The eight avatars are built, the countdown runs, then the phantoms fall.
			Player.RunUntil(() => game.input.enabled, 1200);
			Assert.Null(Player.LastException);
			Assert.True(game.input.enabled);
			GameObject me = game.Player;
			GameObject[] rivals = (GameObject[])Games3Scene.GetField(game, "_opponents");
			Assert.Equal(7, rivals.Length);

			// From 25 s a gem bag drops on the far side; the player runs over to it (10 gems).
			Player.RunSeconds(25.5f);
			Assert.True(game.bonusGemManager.gemBags.activeSelf);
			Input.SetAxis("Horizontal", me.transform.position.x > 0f ? -1f : 1f);
			Player.RunSeconds(5f);
			Input.SetAxis("Horizontal", 0f);
			Assert.False(game.bonusGemManager.gemBags.activeSelf);
			Assert.Equal("+10!", game.uiManager.bonusGemFlashup.text);

			// A phantom hits three rivals, one of them twice, then the player: the fourth hit is
			// fifth place of eight, 40 gems by the rank table, plus the bag.
			FallingPhantom phantom = FallingPhantomsPool.instance.PhantomList.First(p => p.gameObject.activeSelf);
			foreach (GameObject rival in new[] { rivals[2], rivals[5], rivals[2], rivals[0] })
			{
				phantom.SendMessage("OnTriggerEnter", rival.GetComponent<Collider>());
				Player.Step();
			}
			phantom.SendMessage("OnTriggerEnter", me.GetComponent<Collider>());
			Player.RunSeconds(2.5f);
			Assert.False(game.input.enabled);
			Assert.Equal("5th", game.uiManager.personalResultsRank.text);
			Assert.Equal("50", game.uiManager.personalResultsReward.text);
			Assert.Equal(50, GemsEarned());
		}

		#endregion

		#region GemBreaker

		private static GemBreakerGem NewGem(GemBreakerGem inGem)
		{
			inGem.rb = inGem.gameObject.AddComponent<Rigidbody2D>();
			inGem.gemCollider = Child<CircleCollider2D>(inGem.gameObject, "gemCollider");
			inGem.wallCollider = Child<CircleCollider2D>(inGem.gameObject, "wallCollider");
			inGem.colors = new ColorInfo[7];
			return inGem;
		}

		/// <summary>
		/// The level select leads to level 1, a 3-row playfield (the row below it is the death line)
		/// with the pattern given top row first: B blue, P phantom, X bomb, - empty.
		/// </summary>
		private GemBreakerGame NewGemBreakerLevel(string inLayout)
		{
			GemBreakerGame game = Launch<GemBreakerGame>("90114", g =>
			{
				SetSceneField(g, "_miniGameData", new GemBreakerData { prizeLevels = new int[0], showScoreBursts = false });
				g.uiManager = new GameObject("ui").AddComponent<GemBreakerUI>();
				GameObject levelSelect = new GameObject("levelSelect");
				levelSelect.AddComponent<UIPanel>();
				g.uiManager.levelSelectScrollView = levelSelect.AddComponent<UIScrollView>();
				GemBreakerGridCell cell = Games3Scene.Prefab<GemBreakerGridCell>("cell");
				cell.gameObject.layer = LayerMask.NameToLayer("WorldCollision");
				cell.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
				g.board = new GameObject("board").AddComponent<GemBreakerBoard>();
				g.board.grid = new GameObject("grid").AddComponent<GemBreakerGrid>();
				g.board.grid.playableRows = 3;
				g.board.grid.gridCellPrefab = cell;
				g.launcher = new GameObject("launcher").AddComponent<GemLauncher>();
				g.launcher.gemPrefab = NewGem(Games3Scene.Prefab<GemBreakerGem>("gem"));
				g.launcher.gemPreview1 = NewGem(new GameObject("preview1").AddComponent<GemBreakerGem>());
				g.launcher.gemPreview2 = NewGem(new GameObject("preview2").AddComponent<GemBreakerGem>());
				g.levelManager = new GameObject("levels").AddComponent<GemBreakerLevels>();
				g.levelManager._levelItems = ScriptableObject.CreateInstance<GemBreakerLevelLayoutData>();
				g.levelManager._levelItems.items = new[]
				{
					new GemLevelItem(GemColors.Blue, 'B', Color.blue, "blue"),
					new GemLevelItem(GemColors.Phantom, 'P', Color.black, "phantom"),
					new GemLevelItem(GemColors.Bomb, 'X', Color.gray, "bomb"),
					new GemLevelItem(GemColors.Empty, '-', Color.clear, "empty"),
				};
				g.levelManager.levelLayouts = new[] { new GemLevelLayout { levelMode = true, layout = inLayout, startingRows = 3 } };
			});

			// Title, level select, level 1's button, then the how-to-play; the level comes in
			// and its round-start popup goes.
			Player.RunSeconds(1f);
			Assert.Null(Player.LastException);
			game.uiManager.BtnClicked_PlayGame();
			game.uiManager.levelSelectScrollView.GetComponentInChildren<GemBreakerLevelButton>().BtnClicked_LevelSelected();
			game.uiManager.BtnClicked_HowToPlayClose();
			Player.RunSeconds(3.5f);
			return game;
		}

		/// <summary>The player fires (space) and the gem flies into the given cell.</summary>
		private static GemBreakerGem Shoot(GemBreakerGame inGame, int inRow, int inCol)
		{
			Input.TapKey(KeyCode.Space);
			Player.Step();
			GemBreakerGem gem = (GemBreakerGem)Games3Scene.GetField(inGame, "_launchedGem");
			gem.transform.position = inGame.board.grid.GetCell(inRow, inCol).Center;
			inGame.OnGemGridCollision(gem, gem.transform.position);
			Player.RunSeconds(3f);
			return gem;
		}

		/// <summary>Two blue gems at the top, a phantom hanging from them and a blue gem from that.</summary>
		private const string HANGING_PHANTOM = "BB------\nP------\nB-------";

		[Fact]
		public void GemBreakerThreeBluesPopDropTheLastPhantomAndWinScoreOver100Gems()
		{
			GemBreakerGame game = NewGemBreakerLevel(HANGING_PHANTOM);
			Assert.Equal("1", game.uiManager.phantomCountLabel.text);

			// A blue gem beside the two blues: they pop (3 × 100), the phantom and the blue gem
			// under them fall (the blue one 100, the phantom 1 × 1000): the level's one phantom is
			// in, a win paying 1400 / 100 = 14 gems.
			Shoot(game, 5, 2);
			Assert.Equal("1400", game.uiManager.scoreLabel.text);
			Assert.Equal("0", game.uiManager.phantomCountLabel.text);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal("14", game.uiManager.roundEndGemsLabel.text);
			Assert.Equal(14, GemsEarned());
			Assert.Equal(1, MiniGameUserData.GemBreaker.GetHighestLevelUnLocked());
		}

		[Fact]
		public void GemBreakerAGemStuckOnTheDeathLineLosesTheLevel()
		{
			GemBreakerGame game = NewGemBreakerLevel(HANGING_PHANTOM);

			// The blue gem sticks under the lowest one, on the death line: two blues, no match, a
			// loss.
			Shoot(game, 2, 0);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.True(game.uiManager.gameEndPopup.activeSelf);
			Assert.Equal("1", game.uiManager.phantomCountLabel.text);
			Assert.Equal(0, GemsEarned());
		}

		[Fact]
		public void GemBreakerDealsOnlyPlainColoursAndABombBesideAMatchTakesItsNeighboursWithIt()
		{
			// Two blues, a bomb and a phantom on the top row.
			GemBreakerGame game = NewGemBreakerLevel("BBXP----\n-------\n--------");

			// The launcher is only dealt the plain colours on the board, not the phantom.
			Assert.Equal(new[] { GemColors.Blue }, game.GetAvailableColors());

			// A blue gem under the two blues pops them; the bomb beside them breaks and takes the
			// phantom next to it: the level is won.
			Shoot(game, 4, 1);
			Assert.Equal("0", game.uiManager.phantomCountLabel.text);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
		}

		#endregion

		#region HorseRace

		/// <summary>The gems of 1st to 6th place (MiniGameBalanceChartData 30406 ... 30414).</summary>
		internal static readonly int[] HORSE_RACE_PLACE_GEMS = { 150, 100, 75, 50, 40, 30 };

		private static GameObject WithChildren(string inName, int inCount, Action<GameObject> inEachChild = null)
		{
			GameObject parent = new GameObject(inName);
			for (int i = 0; i < inCount; i++)
			{
				GameObject child = new GameObject(inName + i);
				child.transform.SetParent(parent.transform, false);
				child.transform.localPosition = new Vector3(0f, 0f, i);
				if (inEachChild != null)
					inEachChild(child);
			}
			return parent;
		}

		/// <summary>
		/// The race's scene: the hurdle prefabs (three kinds in six looks, each with its collider),
		/// the six lanes and their progress markers, the boost effect, the start arrows and the
		/// results panel with its fun fact.
		/// </summary>
		internal static void HorseRaceScene(HorseRaceGameManager g)
		{
			// The player's clothing (the charts hold none), which the AI riders are dressed in.
			for (int i = 0; i < 3; i++)
				UserInfo.Me.avatarAccessories.Add(new ClothingInfo { def = new AvatarAccessoryDef { defID = "7000" + i }, invId = 7000 + i, color1DefID = "3001", color2DefID = "3001", color3DefID = "3001" });
			g.HurdlePrefabs = WithChildren("hurdle", 18, h => Child<BoxCollider>(h, "collider"));
			g.playerPositions = WithChildren("lane", 6);
			g.progressBar = WithChildren("marker", 6, m =>
			{
				for (int i = 0; i < 3; i++)
					new GameObject("part" + i).transform.SetParent(m.transform, false);
			});
			g.boost = Prefab("boost");
			Child<TweenColor>(g.boost, "glow");
			g.startArrows = new GameObject("arrows");
			g.startArrows.transform.SetParent(new GameObject("arrowsHolder").transform, false);
			g.uiManager = new GameObject("ui").AddComponent<HorseRaceUIManager>();
			g.uiManager.group_roundResults = WithChildren("results", 3);
			MiniGameFactUI facts = g.uiManager.group_roundResults.transform.GetChild(2).gameObject.AddComponent<MiniGameFactUI>();
			facts.factImage = Child<UITexture>(facts.gameObject, "picture");
		}

		[Fact]
		public void HorseRaceServerPlacesTheRidersInTheOrderTheyCrossTheLineAndPaysThePlace()
		{
			HorseRaceGameManager game = Launch<HorseRaceGameManager>("90116", HorseRaceScene);

			// The server seats the player in lane 0 with AI riders in the others; once the player
			// is ready and the intro has run, the countdown and the start.
			Player.RunUntil(() => game._gameState == HorseRaceGameManager.GameState.RACING, 60 * 40);
			Assert.Null(Player.LastException);
			Assert.Equal(HorseRaceGameManager.GameState.RACING, game._gameState);
			HorseRacePlayer[] ai = (HorseRacePlayer[])Games3Scene.GetField(game, "_aiplayers");
			List<HorseRacePlayer> riders = new List<HorseRacePlayer> { game._myPlayer };
			riders.AddRange(ai.Skip(1));

			// Each rider's frame over the line, until the results come.
			Dictionary<HorseRacePlayer, int> crossed = new Dictionary<HorseRacePlayer, int>();
			for (int frame = 0; frame < 60 * 120 && game._gameState == HorseRaceGameManager.GameState.RACING; frame++)
			{
				Player.Step();
				foreach (HorseRacePlayer rider in riders)
				{
					if (!crossed.ContainsKey(rider) && (int)Games3Scene.GetField(rider, "_raceCompleteState") > 0)
						crossed[rider] = frame;
				}
			}
			Assert.Null(Player.LastException);
			Assert.Equal(HorseRaceGameManager.GameState.RACE_RESULTS, game._gameState);
			Assert.Equal(6, crossed.Count);

			// Places 1 to 6 follow the order over the line; the player is paid the place's gems.
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, riders.Select(r => r._finishPlace).OrderBy(p => p).ToArray());
			foreach (HorseRacePlayer a in riders)
			{
				foreach (HorseRacePlayer b in riders)
				{
					if (crossed[a] < crossed[b])
						Assert.True(a._finishPlace < b._finishPlace);
				}
			}
			Assert.Equal(HORSE_RACE_PLACE_GEMS[game._myPlayer._finishPlace - 1], GemsEarned());

			// The next race follows the results.
			Assert.True(Player.RunUntil(() => game._gameState == HorseRaceGameManager.GameState.RACE_INTRO, 60 * 12));
		}

		#endregion

		#region JourneysMineSweeper

		private JourneysMineSweeperGameManager NewMineSweeper()
		{
			return NewGame<JourneysMineSweeperGameManager>("90119", g =>
			{
				g.gameCamera = new GameObject("camera").AddComponent<Camera>();
				g.uiManager = new GameObject("ui").AddComponent<JourneysMineSweeper_UI_Manager>();
				g.uiManager.labelGems = new GameObject("gems").AddComponent<UILabel>();
				g.input = g.gameObject.AddComponent<JourneysMineSweeperInputHandler>();
				g._gameBoard = new GameObject("board");
				g._objBoundaryRight = new GameObject("boundary");
				g._objAvatar = Prefab("avatar");
				g._objExit = new GameObject("exit");
				g._objPhantom1 = Prefab("phantom");
				g._objTreasureSmall = Prefab("small");
				g._objTreasureMedium = Prefab("medium");
				g._objTreasureLarge = Prefab("large");
				g._objTapMarker = Prefab("marker");
				g._objFog = new[] { Prefab("fog") };
				g._objGroundcover = new[] { Prefab("cover") };
				g._objWarning = new[] { Prefab("warn1"), Prefab("warn2") };
			});
		}

		[Fact]
		public void JourneysMineSweeperCollectsTreasureUntilAPhantomEndsTheWalk()
		{
			JourneysMineSweeperGameManager game = NewMineSweeper();
			Assert.False(game.CanTouchTap());

			// The server builds a 2×5 board: the player at (0,0) sees one cell around him, the
			// exit at (4,0) is shown, the rest is fog.
			ServerSays("start", "5001", "1", "0", "0", "4", "0");
			Assert.True(game.CanTouchTap());
			Assert.Equal(2.5f, game._objBoundaryRight.transform.localPosition.x);

			// A tap on the fogged cell (2,0) asks to move there from its revealed neighbour; taps
			// wait for the answer.
			game.HandleTouchTap(new Vector3(2f, 0f, 0f));
			Assert.False(game.CanTouchTap());

			// The server's answer: the cell holds a small treasure worth 25 gems, grabbed at once.
			ServerSays("move", ((int)TreasureHuntTreasureTypes.TreasureType_Small).ToString(), "2", "0", "1", "0", "0", "0");
			Assert.True(game.CanTouchTap());
			ServerSays("treasure", "2", "0", "0", ((int)TreasureHuntTreasureTypes.TreasureType_Small).ToString(), "25");
			Assert.Equal("25", game.uiManager.labelGems.text);

			// The next fogged cell hides a phantom: the walk is over, taps are ignored.
			game.HandleTouchTap(new Vector3(3f, 0f, 0f));
			ServerSays("move", ((int)TreasureHuntCellEntities.EntityType_MapTreasurePhantom).ToString(), "3", "0", "2", "0", "0", "0");
			Assert.False(game.CanTouchTap());
			Assert.Equal("25", game.uiManager.labelGems.text);
		}

		[Fact]
		public void JourneysMineSweeperRefusedMoveUnlocksTapsAndFlagsToggleOnFog()
		{
			JourneysMineSweeperGameManager game = NewMineSweeper();
			ServerSays("start", "5001", "1", "0", "0", "4", "0");

			// A flag only goes on fog, and a second hold takes it off again.
			game.HandleTouchTapHold(new Vector3(3f, 0f, -1f));
			Assert.Contains(game._gameBoard.GetComponentsInChildren<Transform>(true), t => t.name == "Marker");
			game.HandleTouchTapHold(new Vector3(3f, 0f, -1f));
			Player.Step();
			Assert.DoesNotContain(game._gameBoard.GetComponentsInChildren<Transform>(true), t => t.name == "Marker");

			// A revealed cell right beside the player is a direct move; a refused move ("0")
			// unlocks the taps.
			game.HandleTouchTap(new Vector3(1f, 0f, -1f));
			Assert.False(game.CanTouchTap());
			ServerSays("move", "0");
			Assert.True(game.CanTouchTap());
		}

		#endregion

		#region FourGem

		[Fact]
		public void FourGemOpponentLeavingEarlyIsAWinPaidTheConsolationOnce()
		{
			FourGemGameManager game = NewGame<FourGemGameManager>("90113", g =>
			{
				g.uiManager = new GameObject("ui").AddComponent<FourGemUIManager>();
				g.uiManager.closeButton = new GameObject("close").AddComponent<UIButton>();
				g._endGameEffect = new GameObject("fireworks");
				g._bugLandEffect = new GameObject("land");
			}, true);

			// The opponent leaves within the first 15 s: a win, paid as the consolation (chart
			// 34155), not the full win (34163).
			OpponentLeaves();
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.True(game._endGameEffect.activeSelf);
			Assert.Equal(50, GemsEarned());

			// A second leave message does not pay again.
			OpponentLeaves();
			Assert.Equal(50, GemsEarned());
		}

		#endregion

		#region HotCocoaMachine

		private static GameObject[] Objects(string inName, int inCount)
		{
			return Enumerable.Range(0, inCount).Select(i => Prefab(inName + i)).ToArray();
		}

		private static HCMCup NewCup(string inName)
		{
			HCMCup cup = new GameObject(inName).AddComponent<HCMCup>();
			cup.cups = new[] { new HCMCup.Cup { cupColors = Objects("mug", 2) }, new HCMCup.Cup { cupColors = Objects("tall", 2) } };
			return cup;
		}

		[Fact]
		public void HotCocoaMachineLaunchedFromTheTownSavesTheFiveChoicesAsTheKeepsakeEmoteAndGoesBack()
		{
			HCMGameManager game = NewGame<HCMGameManager>("90118", g =>
			{
				g.selectedCup = NewCup("selected");
				g.cupSelector = new GameObject("cupTray").AddComponent<HCMCupSelector>();
				g.cupSelector.cups = new[] { NewCup("cup0"), NewCup("cup1") };
				g.cocoaSelector = new GameObject("cocoa").AddComponent<HCMCocoaSelector>();
				g.toppingSelector1 = new GameObject("topping1").AddComponent<HCMPrimaryToppingSelector>();
				g.toppingSelector2 = new GameObject("topping2").AddComponent<HCMSecondaryToppingSelector>();
				g.pourEffect = new GameObject("pour").AddComponent<HCMPourEffect>();
				g.pourEffect.pourEffects = Objects("pour", 3);
				g.temperatureHotEffect = Prefab("hot");
				g.temperatureWarmEffect = Prefab("warm");
				g.topping1EffectCream = Prefab("cream");
				g.topping1EffectMarshmallows = Prefab("marsh");
				g.cocoaSelections = Objects("cocoa", 3);
				g.lever = new GameObject("lever").AddComponent<HCMLever>();
				g.lever.animator = g.lever.gameObject.AddComponent<Animator>();
				g.steamTemperatureFX = new GameObject("steam").AddComponent<ParticleSystem>();
				g.cocoaMachineAnimator = new GameObject("machine").AddComponent<Animator>();
				g.liquidAnimator = new GameObject("liquid").AddComponent<Animator>();
				g.toppings2Parent = Prefab("toppings2");
				g.finalSelectionTween = new GameObject("final").AddComponent<TweenPosition>();
				g.enjoyText = Prefab("enjoy");
				g.closeButton = new GameObject("close");
				g.secondaryToppingsCream = Objects("creamTop", 6);
				g.secondaryToppingsMarshmallows = Objects("marshTop", 6);
			}, false, true);
			Assert.Equal("91118", RoomManager.instance.CurrentLevelDef.defID);
			Player.RunSeconds(1f);

			// The tall cup (1), then its second colour (1): emote index 1 × 2 colours + 1 = 3.
			game.cupSelector.Selected(1, 0);
			game.cupSelector.Selected(1, 1);
			Assert.True(game.selectedCup.cups[1].cupColors[1].activeSelf);
			Player.RunSeconds(2.5f);

			// Dark cocoa, poured hot (the lever stays up).
			game.cocoaSelector.Selected(HCMCocoaSelector.CocoaType.DarkBrown);
			Player.RunSeconds(3.5f);
			Assert.True(game.temperatureHotEffect.activeSelf);
			Assert.True(game.pourEffect.pourEffects[1].activeSelf);

			// Marshmallows, then chocolate chips: a secondary topping is stored per primary,
			// chips (2) on marshmallows is 2 × 2 + 1 = 5.
			game.toppingSelector1.Selected(HCMPrimaryToppingSelector.PrimaryToppingType.Marshmallow);
			Player.Step();
			game.toppingSelector2.Selected(HCMSecondaryToppingSelector.SecondaryToppingType.ChocolateChips);
			Player.RunSeconds(0.5f);

			Assert.True(game.secondaryToppingsMarshmallows[2].activeSelf);
			Assert.Equal("3578", UserInfo.Me.PendingPersistentEmoteDefId);
			int expected = SharedUtils.GetIntFromPersistentEmoteIndices(new[] { 3, 1, 1, 5, 0 });
			Assert.Equal(expected.ToString(), UserInfo.Me.PendingPersistentEmoteData);
			Assert.Equal(0, GemsEarned());

			// The game then leaves for the level the player came from.
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.defID == "1446", 300));
		}

		#endregion

		#region Match3

		[Fact]
		public void Match3PhantomAttacksEveryTurnsPerAttackAfterItsDelayUntilItDies()
		{
			EnemyPhantom phantom = new GameObject("phantom").AddComponent<EnemyPhantom>();
			phantom.turnsPerAttack = 2;
			phantom.startingHealth = 100f;
			phantom.SetupPhantom(null, 1);

			// One turn of delay, then every second turn.
			Assert.Equal(new[] { false, false, true, false, true }, Enumerable.Range(0, 5).Select(i => phantom.IncrementTurnCount()).ToArray());

			phantom.TakeDamage(60f, PlayerAttackType.Basic);
			Assert.False(phantom.IsDead());
			Assert.Equal(40f, phantom.Health);
			phantom.TakeDamage(50f, PlayerAttackType.Super);
			Assert.True(phantom.IsDead());
			Assert.False(phantom.IncrementTurnCount());
			Assert.False(phantom.IncrementTurnCount());
		}

		#endregion
	}
}
