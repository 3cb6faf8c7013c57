using System;
using System.Collections.Generic;
using System.Reflection;
using MiniGames;
using MiniGames.FallingPhantoms;
using MiniGames.FingerDodge;
using MiniGames.GemBreaker;
using MiniGames.HorseRace;
using MiniGames.HorseRacePVP;
using MiniGames.HotCocoaMachine;
using MiniGames.JourneysMineSweeper;
using MiniGames.LongShot;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The levels of the minigames FallingPhantoms to LongShot: each game's own scene part
	/// (see Scenes.MiniGames.cs for the order a minigame level is built in). Blank art; real objects
	/// where the code reads them.
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesFtoL(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_FallingPhantoms", FallingPhantomsScene);
			ioScenes.Add("MG_FingerDodge", FingerDodgeScene);
			ioScenes.Add("MG_GemBreaker", GemBreakerScene);
			ioScenes.Add("MG_HorseRace", HorseRaceScene);
			ioScenes.Add("MG_HorseRacePVP", HorseRacePVPScene);
			ioScenes.Add("MG_HotCocoaMachine", HotCocoaMachineScene);
			ioScenes.Add("MG_JourneysMineSweeper", JourneysMineSweeperScene);
			ioScenes.Add("MG_LongShot", LongShotScene);
		}

		/// <summary>A scene reference the game keeps in a private serialized field (of its class or a base).</summary>
		private static void SetSceneField(object inTarget, string inField, object inValue)
		{
			for (Type t = inTarget.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(inField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(inTarget, inValue);
					return;
				}
			}
			throw new ArgumentException("no field " + inField);
		}

		/// <summary>A blank material renderer on a new child.</summary>
		private static T Painted<T>(GameObject inParent, string inName) where T : Renderer
		{
			T r = NewChild<T>(inParent, inName);
			r.material = new Material(Shader.Find("Unlit/Texture"));
			return r;
		}

		/// <summary>
		/// The game's camera looking at the play field from -10 along z (orthographic, 12 high) and
		/// the field's touch area at z 0 (layer TouchCollision) that the input casts at.
		/// </summary>
		private static Camera GameCamera(GameObject inRoot, Vector3 inTouchSize)
		{
			Camera cam = NewChild<Camera>(inRoot, "GameCamera");
			cam.orthographic = true;
			cam.orthographicSize = 6f;
			cam.transform.position = new Vector3(0f, 4f, -10f);
			BoxCollider touch = NewChild<BoxCollider>(inRoot, "TouchArea");
			touch.gameObject.layer = LayerMask.NameToLayer("TouchCollision");
			touch.size = inTouchSize;
			return cam;
		}

		/// <summary>
		/// FallingPhantoms: the camera and the ground's touch area; the ground (tag Ground) the
		/// phantoms die on; the clock (its hand, face and warning colours); the bonus gem bags at
		/// either side; the phantom pool, made from the phantom prefab (its capsule and body, the
		/// graphics under PhantomFP, a fire trail) and an explosion effect.
		/// </summary>
		private static void FallingPhantomsScene(GameObject inRoot, Component inManager)
		{
			FallingPhantomsGameManager game = (FallingPhantomsGameManager)inManager;
			game.gameCamera = GameCamera(inRoot, new Vector3(24f, 12f, 0.1f));
			game.gemRewards = new int[8];
			BoxCollider ground = NewChild<BoxCollider>(inRoot, "Ground");
			ground.tag = "Ground";
			ground.isTrigger = true;
			ground.size = new Vector3(40f, 1f, 4f);
			ground.transform.position = new Vector3(0f, -1.5f, 0f);
			game.clock = NewChild<FallingPhantomsClock>(inRoot, "Clock");
			game.clock.warningColorChange = new Gradient();
			game.clock.clockRenderer = Painted<MeshRenderer>(game.clock.gameObject, "Face");
			game.bonusGemManager = NewChild<FallingPhantomsBonusGems>(inRoot, "BonusGems");
			game.bonusGemManager.bonusGemLeft = NewChild(inRoot, "BonusGemLeft");
			game.bonusGemManager.bonusGemLeft.transform.position = new Vector3(-9f, 0f, 0f);
			game.bonusGemManager.bonusGemRight = NewChild(inRoot, "BonusGemRight");
			game.bonusGemManager.bonusGemRight.transform.position = new Vector3(9f, 0f, 0f);
			FallingPhantomsPool pool = NewChild<FallingPhantomsPool>(inRoot, "Pool");
			pool.PreMadePool = new GameObject[0];
			pool.createIfPoolEmpty = true;
			GameObject phantom = Prefabs.NewPrefab("FallingPhantom");
			phantom.AddComponent<CapsuleCollider>().isTrigger = true;
			phantom.AddComponent<Rigidbody>().useGravity = false;
			FallingPhantom fp = phantom.AddComponent<FallingPhantom>();
			GameObject gfx = NewChild(phantom, "PhantomFP");
			SetSceneField(fp, "skinnedPhantomGFX", NewChild<SkinnedMeshRenderer>(gfx, "Body"));
			SetSceneField(fp, "skinnedPhantomDepthPrePass", NewChild<SkinnedMeshRenderer>(gfx, "Depth"));
			fp.phantomTrailFX = new[] { NewChild<ParticleSystem>(phantom, "Trail").gameObject };
			pool.phantomPrefab = phantom;
			pool.phantomExplodeFXPrefab = Prefabs.NewPrefab("PhantomExplode");
			pool.phantomExplodeFXPrefab.AddComponent<ParticleSystem>();
		}
	
		/// <summary>A goal line prefab of FingerDodge: its label and its effects.</summary>
		private static GameObject FingerDodgeLine(string inName, bool inPersonalBest)
		{
			GameObject prefab = Prefabs.NewPrefab(inName);
			FingerDodgeGoalLine line = prefab.AddComponent<FingerDodgeGoalLine>();
			line.distanceGoalLabel = NewChild<UILabel>(prefab, "Label");
			line.lineObjectFX = NewChild(prefab, "LineFX");
			line.goalCompleteFX = NewChild(prefab, "CompleteFX");
			line.goalCompleteFX.SetActive(false);
			line.fxDuration = 1f;
			line.isPersonalBest = inPersonalBest;
			return prefab;
		}

		/// <summary>
		/// FingerDodge: the touch area in front of the UI camera (the finger's press, drag and lift);
		/// the player's mark (tag Player, its trigger circle) inside the level scroller, which climbs
		/// at the level's speed with the camera following it; the obstacle spawner, its one level of
		/// 4-high patterns (a phantom on the left, a gem in the middle) and its goal lines; the ground
		/// tiles; the fade and the game-over text, whose tweens end in the game's FaderFinished and
		/// GameOverTextFinished.
		/// </summary>
		private static void FingerDodgeScene(GameObject inRoot, Component inManager)
		{
			FingerDodgeGameManager game = (FingerDodgeGameManager)inManager;
			FingerDodgeLevelScroller scroller = NewChild<FingerDodgeLevelScroller>(inRoot, "LevelScroller");
			FingerDodgePlayer player = NewChild<FingerDodgePlayer>(scroller.gameObject, "Player");
			player.tag = "Player";
			player.trail = NewChild(player.gameObject, "Trail");
			player.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
			player.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
			FingerDodgeCameraFollow follow = NewChild<FingerDodgeCameraFollow>(inRoot, "GameCamera");
			follow.gameCam = follow.gameObject.AddComponent<Camera>();
			follow.target = scroller.transform;
			follow.camStartPos = new Vector3(0f, 0f, -10f);
			follow.cameraZoom = -10f;
			follow.anchorList = new UIAnchor[0];
			follow.transform.position = follow.camStartPos;

			game.touchControls = NewChild(inRoot, "TouchControls");
			game.touchControls.transform.position = new Vector3(0f, 0f, 5f);
			game.touchControls.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0.1f);
			FingerDodgeTouchHandler touch = game.touchControls.AddComponent<FingerDodgeTouchHandler>();
			touch.player = player.transform;
			touch.playerCam = follow.gameCam;

			FingerDodgeObjectSpawner spawner = NewChild<FingerDodgeObjectSpawner>(scroller.transform.parent.gameObject, "ObjectSpawner");
			spawner.lineGoal = FingerDodgeLine("LineGoal", false);
			spawner.lineHighScore = FingerDodgeLine("LineHighScore", true);
			spawner.lineSessionScore = FingerDodgeLine("LineSessionScore", true);
			spawner.spawnStartY = 6f;
			spawner.spawnYGap = 2f;
			spawner.spawnBufferY = 10f;
			GameObject tile = Prefabs.NewPrefab("Pattern");
			ObjectPatternSpawner pattern = tile.AddComponent<ObjectPatternSpawner>();
			pattern.patternObjects = tile.AddComponent<PatternObjects>();
			pattern.patternObjects.gridObjectList = new GridObjectTypeList();
			pattern.patternObjects.gridObjectList.Add(new GridObjectType());
			GameObject phantom = NewChild(tile, "Phantom");
			phantom.transform.localPosition = new Vector3(-3f, 0f, 0f);
			phantom.AddComponent<BoxCollider2D>().isTrigger = true;
			FingerDodgePickUp gem = NewChild<FingerDodgePickUp>(tile, "Gem");
			gem.worth = 1;
			gem.GemFX = NewChild(gem.gameObject, "GemFX");
			gem.GemFX.SetActive(false);
			gem.GemModel = NewChild(gem.gameObject, "GemModel");
			gem.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
			spawner.spawnList = new List<ObjectSet> { new ObjectSet { levelScrollSpeed = 2f, distanceThreshold = 50f, bonusGems = 5, spawnTiles = new List<GameObject> { tile } } };
			spawner.spawnTestList = new List<ObjectSet>();
			spawner.endLevelSpeedIncrement = 0.5f;
			FingerDodgeLevelSpawner ground = NewChild<FingerDodgeLevelSpawner>(inRoot, "TerrainSpawner");
			ground.terrainTypes = new List<GameObject> { Prefabs.NewPrefab("Ground") };
			ground.terrainElements = new List<GameObject>();
			ground.groundTileHeight = 10f;

			game.uiController = NewChild<FingerDodgeUIController>(inRoot, "UIController");
			game.uiController.tweenFade = game.uiController.gameObject.AddComponent<TweenAlpha>();
			game.uiController.tweenFade.duration = 0.5f;
			game.uiController.tweenFade.enabled = false;
			game.uiController.tweenFade.onFinished.Add(new EventDelegate(game, "FaderFinished"));
			game.gameOverPopUpText = NewChild(inRoot, "GameOverText");
			game.gameOverPopUpText.SetActive(false);
			TweenScale gameOver = game.gameOverPopUpText.AddComponent<TweenScale>();
			gameOver.duration = 1.5f;
			gameOver.onFinished.Add(new EventDelegate(game, "GameOverTextFinished"));
		}
	
		/// <summary>A cup of the hot cocoa machine: two cup types in two colours each, each colour a painted model.</summary>
		private static HCMCup HotCocoaCup(GameObject inParent, string inName)
		{
			HCMCup cup = NewChild<HCMCup>(inParent, inName);
			cup.cups = new HCMCup.Cup[2];
			for (int type = 0; type < 2; type++)
			{
				cup.cups[type] = new HCMCup.Cup { cupColors = new GameObject[2] };
				for (int color = 0; color < 2; color++)
				{
					cup.cups[type].cupColors[color] = Painted<MeshRenderer>(cup.gameObject, "Cup" + type + "Color" + color).gameObject;
				}
			}
			return cup;
		}

		/// <summary>A choice the player taps (its highlight and the collider the UI camera hits), named after its type.</summary>
		private static T HotCocoaChoice<T>(GameObject inParent, string inName) where T : HCMSelectHiglight
		{
			T choice = NewChild<T>(inParent, inName);
			choice.gameObject.AddComponent<BoxCollider>();
			choice.highlight = NewChild(choice.gameObject, "Highlight");
			return choice;
		}

		/// <summary>
		/// The hot cocoa machine: the cup tray (two cups the player taps, then the cup's colour);
		/// the drinks, the primary and the secondary toppings to tap, each a choice named after its
		/// type; the temperature lever, dragged up or down; the cup being made, the pour, the
		/// machine's lights (main light, cup light, beats) and the toppings shown on the cup.
		/// </summary>
		private static void HotCocoaMachineScene(GameObject inRoot, Component inManager)
		{
			HCMGameManager game = (HCMGameManager)inManager;
			game.selectedCup = HotCocoaCup(inRoot, "SelectedCup");
			game.cupSelector = NewChild<HCMCupSelector>(inRoot, "CupTray");
			game.cupSelector.cups = new HCMCup[2];
			for (int i = 0; i < 2; i++)
			{
				game.cupSelector.cups[i] = HotCocoaCup(game.cupSelector.gameObject, "Cup" + i);
				game.cupSelector.cups[i].gameObject.AddComponent<HCMSelectHighlightCup>();
				game.cupSelector.cups[i].gameObject.AddComponent<BoxCollider>();
			}
			game.cocoaSelector = NewChild<HCMCocoaSelector>(inRoot, "Cocoa");
			foreach (HCMCocoaSelector.CocoaType type in Enum.GetValues(typeof(HCMCocoaSelector.CocoaType)))
			{
				HotCocoaChoice<HCMSelectHiglightCocoa>(game.cocoaSelector.gameObject, type.ToString()).cocoaType = type;
			}
			game.toppingSelector1 = NewChild<HCMPrimaryToppingSelector>(inRoot, "Toppings1");
			foreach (HCMPrimaryToppingSelector.PrimaryToppingType type in Enum.GetValues(typeof(HCMPrimaryToppingSelector.PrimaryToppingType)))
			{
				HotCocoaChoice<HCMSelectHiglightPrimaryTopping>(game.toppingSelector1.gameObject, type.ToString()).toppingType = type;
			}
			game.toppingSelector2 = NewChild<HCMSecondaryToppingSelector>(inRoot, "Toppings2");
			foreach (HCMSecondaryToppingSelector.SecondaryToppingType type in Enum.GetValues(typeof(HCMSecondaryToppingSelector.SecondaryToppingType)))
			{
				HotCocoaChoice<HCMSelectHiglightSecondaryTopping>(game.toppingSelector2.gameObject, type.ToString()).toppingType = type;
			}
			game.cocoaSelector.show = false;
			game.toppingSelector1.show = false;
			game.toppingSelector2.show = false;
			game.lever = NewChild<HCMLever>(inRoot, "Lever");
			game.lever.animator = game.lever.gameObject.AddComponent<Animator>();
			game.lever.gameObject.AddComponent<BoxCollider>();
			game.pourEffect = NewChild<HCMPourEffect>(inRoot, "Pour");
			game.pourEffect.pourEffects = new GameObject[3];
			game.cocoaSelections = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				game.pourEffect.pourEffects[i] = NewChild(game.pourEffect.gameObject, "Pour" + i);
				game.cocoaSelections[i] = NewChild(inRoot, "CocoaSelection" + i);
			}
			game.secondaryToppingsCream = new GameObject[6];
			game.secondaryToppingsMarshmallows = new GameObject[6];
			game.toppings2Parent = NewChild(inRoot, "Toppings2OnCup");
			for (int i = 0; i < 6; i++)
			{
				game.secondaryToppingsCream[i] = NewChild(game.toppings2Parent, "OnCream" + i);
				game.secondaryToppingsMarshmallows[i] = NewChild(game.toppings2Parent, "OnMarshmallows" + i);
			}
			game.machineLights = NewChild<HCMLights>(inRoot, "Lights");
			game.machineLights.mainLight = Painted<MeshRenderer>(game.machineLights.gameObject, "MainLight");
			game.machineLights.lightOnCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			game.machineLights.sequenceBeats = new[] { 0.25f, 0.25f, 0.25f, 0.25f };
			game.machineLights.selectedCup = game.selectedCup;
			game.machineLights.lever = game.lever;
			game.steamWorkingFX = NewChild<ParticleSystem>(inRoot, "SteamWorking");
			game.steamTemperatureFX = NewChild<ParticleSystem>(inRoot, "SteamTemperature");
		}
	
		/// <summary>
		/// The journey (JourneysMineSweeper): the camera looking down on the board (cell x, row y at
		/// x, 0, -y; orthographic, 3 cells half-height, centred on cell 2 between rows 0 and 1);
		/// the board's ground (layer TouchCollision, which the UI camera passes by), whose touchable (World layer) passes taps, holds and drags to the
		/// game's collider; the avatar, exit and right boundary; the prefabs the board is built
		/// from (fog, tap marker, phantom, three treasures, ground cover, two warnings).
		/// </summary>
		private static void JourneysMineSweeperScene(GameObject inRoot, Component inManager)
		{
			JourneysMineSweeperGameManager game = (JourneysMineSweeperGameManager)inManager;
			game.gameCamera = NewChild<Camera>(inRoot, "GameCamera");
			game.gameCamera.orthographic = true;
			game.gameCamera.orthographicSize = 3f;
			game.gameCamera.transform.localPosition = new Vector3(2f, 10f, -0.5f);
			game.gameCamera.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
			game._gameBoard = NewChild(inRoot, "Board");
			game.inputCollider = NewChild<JourneysMineSweeperCollider>(game._gameBoard, "Ground");
			game.inputCollider.gameObject.layer = LayerMask.NameToLayer("TouchCollision");
			BoxCollider ground = game.inputCollider.gameObject.AddComponent<BoxCollider>();
			ground.center = new Vector3(10f, 0f, -10f);
			ground.size = new Vector3(40f, 0.1f, 40f);
			Touchable touch = game.inputCollider.gameObject.AddComponent<Touchable>();
			touch.UsesTouchLayerID = "34330";
			touch.customCamera = game.gameCamera;
			game.input = game.gameObject.AddComponent<JourneysMineSweeperInputHandler>();
			game._objBoundaryRight = NewChild(game._gameBoard, "BoundaryRight");
			game._objExit = NewChild(game._gameBoard, "Exit");
			game._objAvatar = Prefabs.NewPrefab("JourneyAvatar");
			game._objPhantom1 = Prefabs.NewPrefab("JourneyPhantom");
			game._objTreasureSmall = Prefabs.NewPrefab("JourneyTreasureSmall");
			game._objTreasureMedium = Prefabs.NewPrefab("JourneyTreasureMedium");
			game._objTreasureLarge = Prefabs.NewPrefab("JourneyTreasureLarge");
			game._objTapMarker = Prefabs.NewPrefab("JourneyMarker");
			game._objFog = new[] { Prefabs.NewPrefab("JourneyFog") };
			game._objGroundcover = new[] { Prefabs.NewPrefab("JourneyGroundCover") };
			game._objWarning = new[] { Prefabs.NewPrefab("JourneyWarning1"), Prefabs.NewPrefab("JourneyWarning2") };
		}
	
		/// <summary>A child a count, each one further along z (named after the parent, numbered).</summary>
		private static GameObject WithChildren(GameObject inParent, string inName, int inCount, Action<GameObject> inEachChild = null)
		{
			GameObject parent = NewChild(inParent, inName);
			for (int i = 0; i < inCount; i++)
			{
				GameObject child = NewChild(parent, inName + i);
				child.transform.localPosition = new Vector3(0f, 0f, i);
				if (inEachChild != null)
				{
					inEachChild(child);
				}
			}
			return parent;
		}

		/// <summary>
		/// The horse race: the hurdle prefabs (three kinds in six looks, each with its collider),
		/// the six lanes and their progress markers (three parts each), the boost effect, the start
		/// arrows and the results panel with its fun fact.
		/// </summary>
		private static void HorseRaceScene(GameObject inRoot, Component inManager)
		{
			HorseRaceGameManager game = (HorseRaceGameManager)inManager;
			game.HurdlePrefabs = WithChildren(inRoot, "Hurdles", 18, h => NewChild<BoxCollider>(h, "Collider"));
			game.playerPositions = WithChildren(inRoot, "Lanes", 6);
			game.progressBar = WithChildren(inRoot, "Progress", 6, m =>
			{
				for (int i = 0; i < 3; i++)
				{
					NewChild(m, "Part" + i);
				}
			});
			game.boost = Prefabs.NewPrefab("Boost");
			NewChild<TweenColor>(game.boost, "Glow");
			game.startArrows = NewChild(NewChild(inRoot, "StartArrowsHolder"), "StartArrows");
			game.uiManager = NewChild<HorseRaceUIManager>(inRoot, "UI");
			game.uiManager.group_roundResults = WithChildren(game.uiManager.gameObject, "Results", 3);
			MiniGameFactUI facts = game.uiManager.group_roundResults.transform.GetChild(2).gameObject.AddComponent<MiniGameFactUI>();
			facts.factImage = NewChild<UITexture>(facts.gameObject, "FactImage");
		}
	
		/// <summary>
		/// HorseRacePVP: the camera (the main one, 10 back from the lanes); the rider prefab (its trigger box on a kinematic body, the boost glow, the
		/// emote bubble, the indicator, a splash effect a hurdle type), the two lanes, the three
		/// stages' hurdles (three kinds each: a trigger box 2.5 wide, its centre), the ground tile,
		/// and the countdown text whose ReadySetGo tween ends in the race's start.
		/// </summary>
		private static void HorseRacePVPScene(GameObject inRoot, Component inManager)
		{
			HorseRacePVPGameManager game = (HorseRacePVPGameManager)inManager;
			GameObject rider = Prefabs.NewPrefab("HorseRacePVPPlayer");
			BoxCollider body = rider.AddComponent<BoxCollider>();
			body.isTrigger = true;
			body.size = new Vector3(1f, 2f, 1f);
			rider.AddComponent<Rigidbody>().isKinematic = true;
			game.PlayerPrefab = rider.AddComponent<HorseRacePVPPlayer>();
			SetSceneField(game.PlayerPrefab, "_collider", body);
			GameObject boost = NewChild(rider, "Boost");
			NewChild<TweenColor>(boost, "Glow");
			SetSceneField(game.PlayerPrefab, "_boost", boost);
			SetSceneField(game.PlayerPrefab, "_emoteBubble", NewChild(rider, "EmoteBubble"));
			SetSceneField(game.PlayerPrefab, "_playerIndicator", NewChild(rider, "Indicator"));
			List<GameObject> splashes = (List<GameObject>)typeof(HorseRacePVPPlayer).GetField("_hurdleFX", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.PlayerPrefab);
			foreach (HorseRacePVPHurdle.HurdleType type in Enum.GetValues(typeof(HorseRacePVPHurdle.HurdleType)))
			{
				NewChild(rider, "Splash" + type).SetActive(false);
				splashes.Add(rider.transform.Find("Splash" + type).gameObject);
			}
			game.gameCamera = NewChild<Camera>(inRoot, "GameCamera");
			game.gameCamera.tag = "MainCamera";
			game.gameCamera.transform.position = new Vector3(0f, 1f, -10f);
			game.playerPositions = WithChildren(inRoot, "Lanes", 2);
			for (int stage = 0; stage < 3; stage++)
			{
				StageObjectList hurdles = new StageObjectList { objectList = new List<GameObject>() };
				for (int kind = 0; kind < 3; kind++)
				{
					GameObject hurdle = Prefabs.NewPrefab("Hurdle" + stage + kind);
					BoxCollider box = NewChild<BoxCollider>(hurdle, "Collider");
					box.isTrigger = true;
					box.size = new Vector3(2.5f, 2f, 2f);
					HorseRacePVPHurdle h = hurdle.AddComponent<HorseRacePVPHurdle>();
					h.type = (HorseRacePVPHurdle.HurdleType)kind;
					h.HurdleCenter = NewChild(hurdle, "Center").transform;
					SetSceneField(h, "_collider", box);
					hurdles.objectList.Add(hurdle);
				}
				game._hurdlePrefabs.Add(hurdles);
			}
			game._groundTile = Prefabs.NewPrefab("HorseRacePVPGroundTile").AddComponent<HorseRacePVPGroundTile>();
			game.uiManager = NewChild<HorseRacePVPUIManager>(inRoot, "UI");
			game.uiManager.group_startRaceText = NewChild(game.uiManager.gameObject, "StartRaceText");
			TweenScale countdown = game.uiManager.group_startRaceText.AddComponent<TweenScale>();
			countdown.tweenGroup = UITweenType.ReadySetGo;
			countdown.duration = 3f;
			countdown.enabled = false;
			countdown.onFinished.Add(new EventDelegate(game.uiManager.OnCountdownEnded));
		}

		/// <summary>A tween on a LongShot text that calls the game back when it has played.</summary>
		private static GameObject LongShotText(GameObject inRoot, string inName, EventDelegate.Callback inFinished)
		{
			GameObject text = NewChild(inRoot, inName);
			TweenScale tween = text.AddComponent<TweenScale>();
			tween.duration = 1f;
			tween.onFinished.Add(new EventDelegate(inFinished));
			return text;
		}

		/// <summary>A LongShot course object: a trigger 1 wide, 2 high (a rock slows, a spring relaunches).</summary>
		private static LongShotObjectType LongShotCourseObject(string inName, bool inObstacle, Vector2 inSpeedMin, Vector2 inSpeedMod, Vector2 inDecel)
		{
			GameObject go = Prefabs.NewPrefab("LongShot" + inName);
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = new Vector2(1f, 2f);
			go.AddComponent<LongShotObject>().isObstacle = inObstacle;
			return new LongShotObjectType { name = inName, gameObj = go, speedMin = inSpeedMin, speedMod = inSpeedMod, obstacleDecel = inDecel };
		}

		/// <summary>
		/// A LongShot ground set (Terrain: the armadillo is grounded on its box, whose top is at
		/// y 0) of five 4-wide tiles with its rocks or its spring.
		/// </summary>
		private static GameObject LongShotGroundSetPrefab(string inName, GroundType inType, bool inObstacle, GameObject inTile)
		{
			GameObject go = Prefabs.NewPrefab("Terrain" + inName);
			BoxCollider2D ground = go.AddComponent<BoxCollider2D>();
			ground.size = new Vector2(20f, 1f);
			ground.offset = new Vector2(10f, -0.5f);
			LongShotGroundSet set = go.AddComponent<LongShotGroundSet>();
			set.type = inType;
			set.isObstacle = inObstacle;
			set.spawnObjName = inObstacle ? "Rock" : "Spring";
			set.groundTile = inTile;
			set.objOffsetY = 0.5f;
			return go;
		}

		/// <summary>
		/// LongShot: its tuning (score stages, caps, crash slow-down, the launcher's swing and
		/// power, 5 tiles a set, 3 sets a level, 1 a bonus stage, 2 rocks or a spring a set, a gem
		/// pattern over the bonus tiles); the armadillo (tag Player: a circle on a body that is
		/// kinematic until the launch, its model with the walking and the ball form, eight bounce
		/// effects); the launcher (its bucket swinging 2 above it, the helper armadillo); the
		/// course (Terrain: the edge the ground sets make, the four themes' obstacle and booster
		/// sets); the camera, the sky (plain and bonus), the screen's touch area, the fader and the Ready and Bonus
		/// texts whose tweens call the game back.
		/// </summary>
		private static void LongShotScene(GameObject inRoot, Component inManager)
		{
			LongShotGameManager game = (LongShotGameManager)inManager;
			game.scoreStageOne = 50f;
			game.scoreStageTwo = 100f;
			game.scoreStageThree = 200f;
			game.scoreStageFour = 100f;
			game.jumpBonusHoldTime = 1f;
			game.jumpBonusCount = 3;
			game.playerMaxVelocityX = 30f;
			game.playerMaxVelocityY = 20f;
			game.playerMaxRotation = -720f;
			game.bonusMaxVelocityX = 40f;
			game.bonusMaxVelocityY = 25f;
			game.crashDecelerateX = 3f;
			game.crashDecelerateY = 2f;
			game.launcherBaseRotateSpeed = 90f;
			game.launcherMaxRotateSpeed = 180f;
			game.launcherReelSpeed = 1f;
			game.launcherLaunchPowerBase = 600f;
			game.launcherLaunchPowerMax = 400f;
			game.terrainGroundTileCount = 5;
			game.levelOneThreshold = game.levelTwoThreshold = game.levelThreeThreshold = 3;
			game.bonusOneThreshold = game.bonusTwoThreshold = game.bonusThreeThreshold = 1;
			game.numSpawnObstacles = 2;
			game.numSpawnBoosters = 1;
			game.spawnObjects = new[]
			{
				LongShotCourseObject("Rock", true, Vector2.zero, Vector2.zero, new Vector2(4f, 0f)),
				LongShotCourseObject("Spring", false, new Vector2(2f, 6f), new Vector2(1f, 0f), Vector2.zero),
			};
			GameObject gems = Prefabs.NewPrefab("LongShotGems");
			LongShotPickUp gem = NewChild<LongShotPickUp>(gems, "Gem");
			gem.worth = 1;
			gem.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
			gem.GemFX = NewChild(gem.gameObject, "GemFX");
			gem.GemFX.SetActive(false);
			gem.GemModel = NewChild(gem.gameObject, "GemModel");
			game.gemPatternObjects = new[] { gems };

			GameObject armadillo = Prefabs.NewPrefab("LongShotArmadillo");
			armadillo.AddComponent<Animator>();
			NewChild(armadillo, "Armadillo");
			NewChild(armadillo, "Armadillo_Ball");
			game.player = NewChild<LongShotPlayer>(inRoot, "Player");
			game.player.tag = "Player";
			game.player.gameObject.AddComponent<CircleCollider2D>().radius = 0.25f;
			game.player.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
			game.player.armadilloAsset = armadillo;
			game.player.fxList = new GameObject[8];

			game.launcher = NewChild<LongShotLauncher>(inRoot, "Launcher");
			game.launcher.bucketAttachPoint = NewChild(game.launcher.gameObject, "Bucket").transform;
			game.launcher.launchPoint = NewChild(game.launcher.bucketAttachPoint.gameObject, "LaunchPoint").transform;
			game.launcher.launchPoint.localPosition = new Vector3(0f, 2f, 0f);
			game.launcher.attachPoint = NewChild(game.launcher.launchPoint.gameObject, "AttachPoint").transform;
			game.launcher.helper = NewChild<LongShotHelperArmadillo>(game.launcher.gameObject, "Helper");
			game.launcher.helper.armadilloAsset = armadillo;

			game.terrainSpawner = NewChild<LongShotTerrainSpawner>(inRoot, "Terrain");
			game.terrainSpawner.gameObject.AddComponent<EdgeCollider2D>();
			game.terrainSpawner.baseGroundTile = Prefabs.NewPrefab("LongShotGroundTile").transform;
			game.terrainSpawner.baseGroundTile.localScale = new Vector3(4f, 1f, 1f);
			game.terrainSpawner.startThemeSet = NewChild(inRoot, "StartThemeSet").transform;
			game.terrainSpawner.startThemeSet.position = new Vector3(-10f, 0f, 0f);
			game.terrainSpawner.spawnedGroundSetLoc = new List<Vector2>();
			game.terrainSpawner.spawnedGroundSets = new List<GameObject>();
			GroundType[] themes = { GroundType.GRASS, GroundType.SAND, GroundType.VOLCANO, GroundType.ICE };
			game.terrainSpawner.themeSets = new LongShotThemeSet[themes.Length];
			for (int i = 0; i < themes.Length; i++)
			{
				game.terrainSpawner.themeSets[i] = new LongShotThemeSet
				{
					groundSets = new[]
					{
						LongShotGroundSetPrefab("Rocks" + themes[i], themes[i], true, game.terrainSpawner.baseGroundTile.gameObject),
						LongShotGroundSetPrefab("Spring" + themes[i], themes[i], false, game.terrainSpawner.baseGroundTile.gameObject),
					}
				};
			}

			game.gameCamera = NewChild<LongShotCameraFollow>(inRoot, "GameCamera");
			game.gameCamera.gameObject.AddComponent<Camera>().orthographic = true;
			game.gameCamera.transform.position = new Vector3(0f, 3f, -10f);
			game.gameCamera.xOffset = -4f;
			game.bgParallax = NewChild<LongShotParallax>(inRoot, "Sky");
			game.bgParallax.sky = new Material(Shader.Find("Unlit/Texture"));
			game.bgParallax.skyBonus = new Material(Shader.Find("Unlit/Texture"));
			game.bgParallax.gameObject.AddComponent<MeshRenderer>().material = game.bgParallax.sky;
			game.touchControls = NewChild(inRoot, "TouchControls");
			game.touchControls.transform.position = new Vector3(0f, 0f, 5f);
			game.touchControls.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0.1f);
			game.touchControls.AddComponent<LongShotTouchHandler>();
			game.readyPopUpText = LongShotText(inRoot, "ReadyText", game.ReadyTextFinished);
			game.bonusPopUpText = LongShotText(inRoot, "BonusText", game.BonusTextFinished);
			game.uiController = NewChild<LongShotUIController>(inRoot, "UI");
			game.uiController.tweenFade = NewChild<UISprite>(game.uiController.gameObject, "Fade");
		}

		/// <summary>A gem of GemBreaker: its body (no gravity until it drops), its grid and wall circles, its seven colours.</summary>
		private static GemBreakerGem GemBreakerGemParts(GemBreakerGem inGem)
		{
			// In place of the blank body and circles on children of their own, which would not move with the gem.
			foreach (Component blank in new Component[] { inGem.rb, inGem.gemCollider, inGem.wallCollider })
			{
				if (blank != null)
				{
					UnityEngine.Object.DestroyImmediate(blank.gameObject);
				}
			}
			inGem.rb = inGem.gameObject.AddComponent<Rigidbody2D>();
			inGem.rb.gravityScale = 0f;
			inGem.gemCollider = NewChild<CircleCollider2D>(inGem.gameObject, "GemCollider");
			inGem.wallCollider = NewChild<CircleCollider2D>(inGem.gameObject, "WallCollider");
			inGem.colors = new ColorInfo[7];
			return inGem;
		}

		/// <summary>
		/// A wall of the GemBreaker board (layer DenCollision, its bouncy material, which a gem in
		/// flight bounces off), its inner face on the line the grid places it on.
		/// </summary>
		private static BoxCollider2D GemBreakerWall(GameObject inGrid, string inName, Vector2 inSize, Vector2 inOffset)
		{
			BoxCollider2D wall = NewChild<BoxCollider2D>(inGrid, inName);
			wall.gameObject.layer = LayerMask.NameToLayer("DenCollision");
			wall.size = inSize;
			wall.offset = inOffset;
			wall.sharedMaterial = new PhysicsMaterial2D("Bouncy") { bounciness = 1f };
			return wall;
		}

		/// <summary>
		/// GemBreaker: its settings (no prize levels, no score bursts, a launch speed); the camera
		/// (orthographic, 7 half-height, centred at 4, -2, under a holder it shakes); the level
		/// select's scroll view and its button prefab; the board's grid (the kinematic body its gems' springs hold to) of 3
		/// playable rows of 8 columns (cells made from the cell prefab, its trigger circle in the
		/// middle of the cell on layer WorldCollision), its walls and ceiling; the launcher
		/// below it (its click sound), its gem prefab and the two previews; two levels (a phantom hanging from two
		/// blue gems with a blue gem below it; two blues, a bomb and a phantom on the top row), whose
		/// labels are B blue, R red, P phantom, X bomb, - empty.
		/// </summary>
		private static void GemBreakerScene(GameObject inRoot, Component inManager)
		{
			GemBreakerGame game = (GemBreakerGame)inManager;
			SetSceneField(game, "_miniGameData", new GemBreakerData { prizeLevels = new int[0], showScoreBursts = false, launchSpeed = 12f });
			game.uiManager = NewChild<GemBreakerUI>(inRoot, "UI");
			GameObject levelSelect = NewChild(game.uiManager.gameObject, "LevelSelect");
			levelSelect.AddComponent<UIPanel>();
			game.uiManager.levelSelectScrollView = levelSelect.AddComponent<UIScrollView>();
			game.uiManager.levelSelectButtonPrefab = ScenePrefab<GemBreakerLevelButton>("GemBreakerLevelButton");
			GemBreakerGridCell cell = ScenePrefab<GemBreakerGridCell>("GemBreakerCell");
			cell.gameObject.layer = LayerMask.NameToLayer("WorldCollision");
			CircleCollider2D cellCircle = cell.gameObject.AddComponent<CircleCollider2D>();
			cellCircle.radius = 0.5f;
			cellCircle.offset = new Vector2(0.5f, 0.5f);
			cellCircle.isTrigger = true;
			game.board = NewChild<GemBreakerBoard>(inRoot, "Board");
			game.board.grid = NewChild<GemBreakerGrid>(game.board.gameObject, "Grid");
			game.board.grid.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			game.board.grid.playableRows = 3;
			game.board.grid.gridCellPrefab = cell;
			game.board.grid.leftWall = GemBreakerWall(game.board.grid.gameObject, "LeftWall", new Vector2(0.2f, 40f), new Vector2(-0.1f, 0f));
			game.board.grid.rightWall = GemBreakerWall(game.board.grid.gameObject, "RightWall", new Vector2(0.2f, 40f), new Vector2(0.1f, 0f));
			game.board.grid.ceiling = GemBreakerWall(game.board.grid.gameObject, "Ceiling", new Vector2(8f, 0.2f), new Vector2(0f, 0.1f));
			game.gameCamera = NewChild<Camera>(NewChild(inRoot, "CameraShake"), "GameCamera");
			game.gameCamera.orthographic = true;
			game.gameCamera.orthographicSize = 7f;
			game.gameCamera.transform.localPosition = new Vector3(4f, -2f, -10f);
			game.launcher = NewChild<GemLauncher>(inRoot, "Launcher");
			game.launcher.transform.localPosition = new Vector3(4f, -8f, 0f);
			game.launcher.clickSound = NewChild<CoreAudioSource>(game.launcher.gameObject, "ClickSound");
			game.launcher.clickSound.gameObject.AddComponent<AudioSource>();
			game.launcher.gemPrefab = GemBreakerGemParts(ScenePrefab<GemBreakerGem>("GemBreakerGem"));
			game.launcher.gemPreview1 = GemBreakerGemParts(NewChild<GemBreakerGem>(game.launcher.gameObject, "Preview1"));
			game.launcher.gemPreview2 = GemBreakerGemParts(NewChild<GemBreakerGem>(game.launcher.gameObject, "Preview2"));
			game.levelManager = NewChild<GemBreakerLevels>(inRoot, "Levels");
			game.levelManager._levelItems = ScriptableObject.CreateInstance<GemBreakerLevelLayoutData>();
			game.levelManager._levelItems.items = new[]
			{
				new GemLevelItem(GemColors.Blue, 'B', Color.blue, "blue"),
				new GemLevelItem(GemColors.Red, 'R', Color.red, "red"),
				new GemLevelItem(GemColors.Phantom, 'P', Color.black, "phantom"),
				new GemLevelItem(GemColors.Bomb, 'X', Color.gray, "bomb"),
				new GemLevelItem(GemColors.Empty, '-', Color.clear, "empty"),
			};
			game.levelManager.levelLayouts = new[]
			{
				new GemLevelLayout { levelMode = true, layout = "BB------\nP------\nB-------", startingRows = 3 },
				new GemLevelLayout { levelMode = true, layout = "BBXP----\n-------\n--------", startingRows = 3 },
			};
		}
	}
}
