using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using GestureRecognizer;
using MiniGames.PhantomBlast;
using MiniGames.PhantomPhrenzy;
using MiniGames.PhantomRunner;
using MiniGames.PhantomVortexGame;
using MiniGames.PillBugs;
using MiniGames.UI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes of the minigames PhantomBlast to PvpTrivia: each game's own objects under its
	/// level root, as the scene files would hold them (blank art; the objects the code reads, casts
	/// at, finds by name, meets in its physics or instantiates). The shared helpers (Template,
	/// Trigger, GameUI, SetField) are the S–Z file's.
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesPhantomToTrivia(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_PhantomBlast", (root, manager) => FillPhantomBlast(root, (PhantomBlastGameManager)manager));
			ioScenes.Add("MG_PhantomPhrenzy", (root, manager) => FillPhantomPhrenzy(root, (PhrenzyGame)manager));
			ioScenes.Add("MG_PhantomRunner", (root, manager) => FillPhantomRunner(root, (PhantomRunGameManager)manager));
			ioScenes.Add("MG_PhantomVortex", (root, manager) => FillPhantomVortex(root, (PVGameManager)manager));
			ioScenes.Add("MG_PillBugs", (root, manager) => FillPillBugs(root, (PillBugsGameManager)manager));
		}

		/// <summary>A game's audio object: its sound sources, each playing through an audio source of its own.</summary>
		private static T GameAudio<T>(GameObject inRoot) where T : Component
		{
			return WithSounds(NewChild<T>(inRoot, "Audio"));
		}

		/// <summary>An object's sound sources (its other parts too, if unset), under it, each with its audio source.</summary>
		private static T WithSounds<T>(T inObject) where T : Component
		{
			FillScene(inObject, inObject.gameObject, 1);
			foreach (CoreAudioSource source in inObject.GetComponentsInChildren<CoreAudioSource>(true))
			{
				if (source.GetComponent<AudioSource>() == null)
				{
					source.gameObject.AddComponent<AudioSource>();
				}
			}
			return inObject;
		}

		#region PhantomBlast

		/// <summary>
		/// PhantomBlast: the game's settings (gems a pickup, the star payouts and multipliers); two
		/// levels, each a straight run on its ground from its start to a finish trigger 20 m ahead with
		/// a gem on the way; the player (the ball: its body and collider, tagged Player; its graphics), the
		/// follow camera behind it that the touch steering is turned by, the touch controller; the
		/// UI with its start screen and a level button a level (its click loads the level).
		/// </summary>
		private static void FillPhantomBlast(GameObject inRoot, PhantomBlastGameManager inGame)
		{
			SetField(inGame, "_miniGameData", new PhantomBlastData { gemStarPayouts = new[] { 5, 10, 20 }, gemStarMultipliers = new[] { 1, 2, 3 }, gemPickupValue = 1 });
			inGame.levelManager = NewChild<PhantomBlastLevelManager>(inRoot, "Levels");
			inGame.levelManager.levelList = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject level = Template(inRoot, "Level" + (i + 1));
				PhantomBlastLevel blast = level.AddComponent<PhantomBlastLevel>();
				blast.startPosition = NewChild(level, "Start").transform;
				BoxCollider ground = NewChild<BoxCollider>(level, "Ground");
				ground.center = new Vector3(0f, -1f, 10f);
				ground.size = new Vector3(20f, 1f, 40f);
				BoxCollider finish = Trigger(level, "Finish", new Vector3(0f, 0f, 20f));
				finish.size = new Vector3(20f, 10f, 1f);
				finish.tag = "Finish";
				GameObject gem = Trigger(level, "Gem", new Vector3(0f, 0f, 8f)).gameObject;
				gem.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
				PhantomBlastCollidableObject pickup = gem.AddComponent<PhantomBlastCollidableObject>();
				pickup.isTrigger = true;
				pickup.collisionTriggerNames = new[] { "Player" };
				pickup.collideEffect = PhantomBlastCollidableObject.CollideEffect.Gem;
				pickup.meshObject = NewChild(gem, "Mesh");
				pickup.pickupFX = NewChild(gem, "PickupFX");
				pickup.pickupFX.SetActive(false);
				foreach (Transform part in level.GetComponentsInChildren<Transform>(true))
				{
					part.gameObject.layer = LayerMask.NameToLayer("WorldCollision");
				}
				inGame.levelManager.levelList[i] = level;
			}

			inGame.player = NewChild(inRoot, "Player");
			inGame.playerBall = NewChild<PlayerBall>(inGame.player, "Ball");
			inGame.playerBall.tag = "Player";
			inGame.playerBall.gameObject.layer = LayerMask.NameToLayer("Player");
			inGame.playerBall.gameObject.AddComponent<Rigidbody>();
			inGame.playerBall.gameObject.AddComponent<SphereCollider>();
			inGame.playerBall.fxTransform = NewChild(inGame.player, "BallFX").transform;
			inGame.playerBall.onLevelFinish = new UnityEngine.Events.UnityEvent();
			inGame.playerBall.onLevelFinish.AddListener(inGame.OnLevelFinished);
			inGame.tempPlayer = NewChild<TempPlayer>(inRoot, "TempPlayer");
			inGame.tempPlayer.ball = inGame.playerBall;
			inGame.tempPlayer.playerGFX = NewChild(inGame.player, "BallGFX");
			inGame.tempPlayer.playerRotateNode = NewChild(inGame.tempPlayer.playerGFX, "Rotate");
			Camera camera = GameCamera(inRoot, new Vector3(0f, 3f, -6f), new Vector3(20f, 0f, 0f));
			inGame.tempPlayer.followCam = camera.gameObject;
			inGame.tempPlayer.followHeight = 3f;
			inGame.tempPlayer.followSpeed = 5f;
			inGame.tempPlayer.minCamDistance = 6f;
			inGame.tempPlayer.maxCamDistance = 8f;
			inGame.tempPlayer.moveForce = 12f;
			inGame.tempPlayer.reverseDragMax = 1f;
			inGame.playerCameraRig = NewChild<PhantomBlastCameraRig>(inRoot, "CameraRig");
			inGame.playerCameraRig.target = inGame.playerBall.transform;
			inGame.playerCameraRig.gameCamera = camera;

			inGame.inputManager = NewChild<PhantomBlastInput>(inRoot, "Input");
			inGame.inputManager.touchController = NewChild<PhantomBlastTouchController>(inRoot, "Touch");
			inGame.inputManager.touchController.uiCamera = camera;
			inGame.inputManager.touchController.uiRoot = NewChild<UIRoot>(inRoot, "UIRoot");
			inGame.inputManager.touchController.uiRoot.manualHeight = Screen.height;

			inGame.uiManager = GameUI<PhantomBlastUIManager>(inRoot, "UI");
			inGame.uiManager.startScreenContainer.SetActive(false);
			inGame.uiManager.levelSelectContainer.SetActive(false);
			inGame.uiManager.obj_HowToPlay.SetActive(false);
			inGame.uiManager.failurePopupContainer.SetActive(false);
			inGame.uiManager.optionsPopupContainer.SetActive(false);
			inGame.uiManager.popupQuitConfirmation.SetActive(false);
			inGame.uiManager.successPopup.gameObject.SetActive(false);
			inGame.uiManager.successPopup.gemsTick.gameObject.AddComponent<UILabel>();
			PagedLevelSelectScreen pages = inGame.uiManager.pagedLevelSelectScreen;
			pages.levelButtons = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				PhantomBlastUI_LevelButton button = NewChild<PhantomBlastUI_LevelButton>(inGame.uiManager.levelSelectContainer, "LevelButton" + i);
				WindowClassMap.AddBlankParts(button);
				button.stars = Children(button.gameObject, "Star", 3);
				int index = i;
				EventDelegate.Add(button.gameObject.AddComponent<UIButton>().onClick, () => inGame.LoadLevel(pages.GetLevelForButton(index)));
				pages.levelButtons[i] = button.gameObject;
			}
		}

		#endregion

		#region PhantomPhrenzy

		/// <summary>A stroke the gesture library knows: its points, evenly spaced from one end to the other.</summary>
		private static Gesture StrokeTemplate(string inName, Vector2 inFrom, Vector2 inTo)
		{
			Point[] points = new Point[8];
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 at = Vector2.Lerp(inFrom, inTo, i / 7f);
				points[i] = new Point(0, at.x, at.y);
			}
			return new Gesture(points, inName);
		}

		/// <summary>
		/// PhantomPhrenzy: the game's settings (points a hit, the combo time, gems a band); one
		/// level whose waves (the same for each difficulty) send one phantom from a spawn point
		/// 20 m ahead toward the pet; an activator volume half way (a phantom crossing it can be
		/// struck); the player at the level's camera node with the pet spot 2 m ahead, its hit
		/// volume there (a phantom reaching it hurts the pet); the game camera; the stroke input
		/// with its library (horizontal and vertical strokes) calling the game on each gesture, the
		/// phantoms' gesture labels on a canvas; the UI with its story book and how-to-play, whose
		/// tweens' ends tell the UI they opened and closed.
		/// </summary>
		private static void FillPhantomPhrenzy(GameObject inRoot, PhrenzyGame inGame)
		{
			SetField(inGame, "_miniGameData", new PhrenzyData { basePhantomHitScore = 2500, baseBossHitScore = 5000, comboCooldown = 2f, scorePerGem_Group10Thousand = new[] { 100 } });
			inGame.gameCam = GameCamera(inRoot, new Vector3(0f, 2f, -3f), new Vector3(10f, 0f, 0f));

			Enemy phantom = Template<Enemy>(inRoot, "Phantom", typeof(Rigidbody), typeof(SphereCollider));
			phantom.GetComponent<Rigidbody>().isKinematic = true;
			phantom.gestures = new[] { GestureTypes.Horizontal };
			phantom.minGestures = phantom.maxGestures = 1;
			phantom.iconContainer = NewChild(phantom.gameObject, "Icons").transform;
			phantom.phantomGfx = NewChild(phantom.gameObject, "Gfx").transform;
			phantom.explosionFxPrefab = Template(inRoot, "PhantomExplosion");
			inGame.enemyManager = NewChild<EnemyManager>(inRoot, "Enemies");
			inGame.enemyManager.enemyPrefabs = new[] { phantom, phantom, phantom, phantom, phantom };
			inGame.enemyManager.playerHitEffectFalloff = AnimationCurve.Linear(0f, 1f, 1f, 0f);

			inGame.levelData = NewChild<PhrenzyLevelData>(inRoot, "Levels");
			GameObject level = NewChild(inRoot, "Level1");
			WaveSet waves = new WaveSet();
			waves.spawnPoints.Add(NewChild(level, "SpawnPoint").transform);
			waves.spawnPoints[0].localPosition = new Vector3(0f, 0f, 20f);
			Wave wave = new Wave();
			wave.spawns.Add(new SingleSpawn { phantom = EnemyType.Proto, time = 0.5f, gestures = "-" });
			waves.waves.Add(wave);
			inGame.levelData.levels.Add(new Level { easy = waves, medium = waves, hard = waves, expert = waves, levelContainer = level, cameraNode = NewChild(level, "CameraNode").transform });
			BoxCollider activator = Trigger(level, "Activator", new Vector3(0f, 0f, 12f));
			activator.size = new Vector3(20f, 10f, 1f);
			activator.gameObject.AddComponent<EnemyActivator>();

			inGame.player = NewChild<PhrenzyPlayer>(inRoot, "Player");
			inGame.player.gameObject.AddComponent<Animator>();
			inGame.player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			inGame.player.petNode = NewChild(inGame.player.gameObject, "PetNode").transform;
			inGame.player.petNode.localPosition = new Vector3(0f, 0f, 2f);
			inGame.player.cameraNode = inGame.gameCam.transform;
			inGame.player.hitTriggerVolume = Trigger(inGame.player.petNode.gameObject, "HitVolume", Vector3.zero).gameObject;
			inGame.player.gestureIndicatorPrefabs = new GameObject[(int)GestureTypes.Count];
			GestureIcon icon = Template<GestureIcon>(inRoot, "GestureIcon");
			icon.gestureIcons = new GameObject[(int)GestureTypes.Count];
			icon.gestureIconWidths = new float[(int)GestureTypes.Count];
			for (int i = 0; i < (int)GestureTypes.Count; i++)
			{
				inGame.player.gestureIndicatorPrefabs[i] = Template(inRoot, "GestureIndicator" + (GestureTypes)i);
				icon.gestureIcons[i] = NewChild(icon.gameObject, ((GestureTypes)i).ToString());
				icon.gestureIconWidths[i] = 20f;
			}

			inGame.gestureManager = NewChild<GestureManager>(inRoot, "Gestures");
			inGame.gestureManager.library = new GestureLibrary();
			inGame.gestureManager.library.Gestures.Add(StrokeTemplate("Horizontal", new Vector2(0f, 0f), new Vector2(100f, 0f)));
			inGame.gestureManager.library.Gestures.Add(StrokeTemplate("Vertical", new Vector2(0f, 0f), new Vector2(0f, 100f)));
			inGame.gestureManager.strokeCamera = inGame.gameCam;
			inGame.gestureManager.gestureIconPrefab = icon;
			inGame.gestureManager.gestureIcons = new GestureIcon[(int)GestureTypes.Count];
			for (int i = 0; i < (int)GestureTypes.Count; i++)
			{
				inGame.gestureManager.gestureIcons[i] = icon;
			}
			inGame.gestureManager.enemyUIPrefab = Template<EnemyGestureUI>(inRoot, "EnemyUI", typeof(RectTransform));
			inGame.gestureManager.enemyUICanvas = NewChild<Canvas>(inRoot, "EnemyUICanvas");
			inGame.gestureManager.OnGestureRecognition = new OnGestureRecognizeEvent();
			inGame.gestureManager.OnGestureRecognition.AddListener((gesture, result) => inGame.OnGestureRecognized(gesture, result));
			// The stroke input the scene uses is the gesture manager; the continuous one stays off.
			inGame.continuousGestureManager = NewChild<ContinuousGestureManager>(inRoot, "ContinuousGestures");
			inGame.continuousGestureManager.gameObject.SetActive(false);

			PhrenzyUI ui = inGame.uiManager = GameUI<PhrenzyUI>(inRoot, "UI");
			ui.titleScreen.SetActive(false);
			ui.obj_HUD.SetActive(false);
			ui.storyPopup.chapters = Children(ui.storyPopup.gameObject, "Chapter", 2);
			ui.storyPopup.gameObject.SetActive(false);
			PopupTween(ui.storyPopup.gameObject, 7400, ui, "OnStoryPopupOpened");
			PopupTween(ui.storyPopup.gameObject, 7401, ui, "OnStoryPopupClosed");
			PopupTween(ui.pop_howToPlay, 7300, ui, "OnHowToPlayPopupOpened");
			PopupTween(ui.pop_howToPlay, 7301, ui, "OnHowToPlayPopupClosed");
			EventDelegate.Add(ui.pop_howToPlay.GetComponents<TweenAlpha>()[1].onFinished, new EventDelegate(ui, "TweenComplete_HowToPlayOut"));
			foreach (GameObject tutorial in new[] { ui.horizontalGestureTutorial, ui.verticalGestureTutorial, ui.pop_levelCompleteWin, ui.pop_levelCompleteFail, ui.pop_quitConfirmation, ui.pop_titleScreenQuitConfirmation })
			{
				tutorial.SetActive(false);
			}
		}

		#endregion

		#region PhantomRunner

		/// <summary>A thing on a runner tile the player meets: its body (kinematic), its trigger, its kind.</summary>
		private static GameObject RunObject(GameObject inTile, string inName, PhantomRunObject.PhantomRunObjectType inType, Vector3 inPosition)
		{
			BoxCollider box = Trigger(inTile, inName, inPosition);
			box.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			box.gameObject.AddComponent<PhantomRunObject>().type = inType;
			box.gameObject.layer = LayerMask.NameToLayer("MiniGame");
			return box.gameObject;
		}

		/// <summary>A runner tile: 20 m of ground (its top at y 0) and its path point.</summary>
		private static TerrainTile RunTile(GameObject inRoot, string inName)
		{
			TerrainTile tile = Template<TerrainTile>(inRoot, inName);
			tile.length = 20f;
			BoxCollider ground = NewChild<BoxCollider>(tile.gameObject, "Ground");
			ground.center = new Vector3(10f, -0.5f, 0f);
			ground.size = new Vector3(20f, 1f, 10f);
			NewChild(NewChild(tile.gameObject, "Path_0"), "Point").transform.localPosition = new Vector3(20f, 0f, 0f);
			return tile;
		}

		/// <summary>
		/// PhantomRunner: the mover the run follows and the player (a character controller 1 m up,
		/// its ray point) that runs behind it; the phantom at the mover; the side camera; the touch
		/// input; the level generator, whose tiles (the tutorial's too) each hold a gem 6 m in and a
		/// phantom wall (a tap breaks it, running into it hurts) at 14 m, 8 m/s, and its checkpoint tile; the pool
		/// the tiles come from; the game's audio (its tension music plays when the player is hurt).
		/// </summary>
		private static void FillPhantomRunner(GameObject inRoot, PhantomRunGameManager inGame)
		{
			inGame.gameMover = NewChild<PhantomRunGameMover>(inRoot, "Mover");
			inGame.player = NewChild<PhantomRunPlayer>(inRoot, "Player");
			inGame.player.transform.position = new Vector3(0f, 1f, 0f);
			inGame.player.gameObject.AddComponent<CharacterController>();
			inGame.player.raycastPoint = NewChild(inGame.player.gameObject, "RaycastPoint").transform;
			inGame.player.raycastPoint.localPosition = new Vector3(0f, 1f, 0f);
			inGame.player.avatarScale = 1f;
			inGame.player.footstepDirtObject = Template(inRoot, "FootstepDirt");
			inGame.phantomFollower = NewChild<PhantomRunFollower>(inRoot, "Phantom");
			inGame.phantomFollower.cameraAnchor = inGame.gameMover.gameObject;
			Camera camera = GameCamera(inRoot, new Vector3(0f, 2f, -12f), Vector3.zero);
			inGame.gameCamera = camera.gameObject.AddComponent<PhantomRunCamera>();
			inGame.gameCamera.cameraOffset = new Vector3(4f, 2f, -12f);
			inGame.input = NewChild<PhantomRunInput>(inRoot, "Input");
			inGame.input.touchPoint = NewChild(inRoot, "TouchPoint");
			inGame.input.touchPoint.AddComponent<Rigidbody>().isKinematic = true;
			inGame.input.touchTrail = NewChild<TrailRenderer>(inRoot, "TouchTrail");
			GameAudio<PhantomRunAudio>(inRoot);

			inGame.levelGenerator = NewChild<PhantomRunLevelGenerator>(inRoot, "Level");
			TerrainTile tile = RunTile(inRoot, "TileWall");
			RunObject(tile.gameObject, "Gem", PhantomRunObject.PhantomRunObjectType.Gem, new Vector3(6f, 1f, 0f));
			GameObject wall = RunObject(tile.gameObject, "Wall", PhantomRunObject.PhantomRunObjectType.Wall, new Vector3(14f, 1f, 0f));
			wall.GetComponent<BoxCollider>().size = new Vector3(1f, 3f, 3f);
			wall.AddComponent<PhantomWall>();
			inGame.levelGenerator.templates = new[] { new PhantomRunLevelGenerator.Template { distanceThreshold = 1000f, targetSpeed = 8f, tiles = new[] { tile.gameObject } } };
			// The first run begins on the tutorial's tiles (here the same tile, no tutorial panels).
			inGame.levelGenerator.tutorialTempates = new PhantomRunLevelGenerator.Template { targetSpeed = 8f, tiles = new[] { tile.gameObject } };
			inGame.levelGenerator.checkPointTile = RunTile(inRoot, "TileCheckpoint").gameObject;
			inGame.levelGenerator.nextGroundTilePos = Vector3.zero;
		}

		#endregion

		#region PhantomVortex

		/// <summary>
		/// PhantomVortex: a 20 m board under a camera looking straight down (12 m up to the screen's
		/// top edge) and its ground, which the torch follows the pointer on; the prefabs the game
		/// makes (the phantom with its sounds, the candy, the light shaft with its animator, the torch); the UI with
		/// its title, info, results and quit popups, whose tweens' ends close them, and the results'
		/// counters.
		/// </summary>
		private static void FillPhantomVortex(GameObject inRoot, PVGameManager inGame)
		{
			inGame.boardDimensions = new Vector3(20f, 0f, 20f);
			inGame.randCandyRot = 45f;
			inGame.gameCamera = GameCamera(inRoot, new Vector3(0f, 20f, 0f), new Vector3(90f, 0f, 0f));
			inGame.gameCamera.orthographic = true;
			inGame.gameCamera.orthographicSize = 12f;
			BoxCollider ground = NewChild<BoxCollider>(inRoot, "Ground");
			ground.gameObject.layer = LayerMask.NameToLayer("MiniGame");
			ground.center = new Vector3(0f, -0.5f, 0f);
			ground.size = new Vector3(60f, 1f, 60f);

			inGame.phantom = WithSounds(Template<PhantomMover>(inRoot, "Phantom", typeof(Animator)));
			inGame.candy = Template<CandyEndGame>(inRoot, "Candy");
			inGame.lightTrap = Template<PhantomKiller>(inRoot, "LightShaft");
			inGame.lightTrap.animator = inGame.lightTrap.gameObject.AddComponent<Animator>();
			inGame.torch = Template<TorchMover>(inRoot, "Torch");
			inGame.torch.moveSpeed = 20f;
			inGame.torch.collisionLayer = LayerMask.GetMask("MiniGame");

			PhantomVortexUIManager ui = inGame.uiManager = GameUI<PhantomVortexUIManager>(inRoot, "UI");
			ui.obj_TitleScreen.SetActive(false);
			ui.obj_IngameUI.SetActive(false);
			ui.phantomIcons = Children(ui.obj_IngameUI, "PhantomIcon", PVGameManager.MAX_PHANTOMS);
			ui.phantomChecks = Children(ui.obj_IngameUI, "PhantomCheck", PVGameManager.MAX_PHANTOMS);
			foreach (UILabel counter in new[] { ui.lbl_levelResultsGemsEarned_win, ui.lbl_levelResultsTotalGems_win, ui.lbl_levelResultsPhantomsTotal_win,
				ui.lbl_levelResultsGemsEarned_fail, ui.lbl_levelResultsTotalGems_fail, ui.lbl_levelResultsPhantomsTotal_fail })
			{
				counter.gameObject.AddComponent<UI_Tick>();
			}
			PopupTween(ui.obj_TitleScreen, 10002, ui, "TitleScreenClose_tweenCompete");
			PopupTween(ui.pop_infoTitleScreen, 7300, ui, null);
			PopupTween(ui.pop_infoTitleScreen, 7301, ui, "InfoScreenClose_tweenComplete");
			PopupTween(ui.pop_levelResultsWin, 7100, ui, null);
			PopupTween(ui.pop_levelResultsWin, 7101, ui, "LevelResultsWinNext_tweenComplete");
			PopupTween(ui.pop_levelResultsFail, 7100, ui, null);
			PopupTween(ui.pop_levelResultsFail, 7101, ui, "LevelResultsRetry_tweenComplete");
			PopupTween(ui.pop_quitConfirmation, 7200, ui, null);
			PopupTween(ui.pop_quitConfirmation, 7201, ui, "QuitConfirmationStay_tweenCompete");
		}

		#endregion

		#region PillBugs

		/// <summary>A peg prefab: its collider and the animated model each peg copies.</summary>
		private static Peg PillBugsPeg(GameObject inRoot, string inName, Peg.EPegType inType, Peg.EPegColor inColor)
		{
			Peg peg = Template<Peg>(inRoot, inName, typeof(CircleCollider2D));
			peg.pegType = inType;
			peg.pegColor = inColor;
			peg.model = Template(inRoot, inName + "Model", typeof(Animator));
			return peg;
		}

		/// <summary>
		/// PillBugs: two levels (1-1 and 1-2, a column of four peg cells each; on easy 2 blue pegs
		/// and 2 multi pegs, 6 bugs) in the level list; the camera 10 m before the board; the
		/// board grid (rows stacked, one cell a row); the launcher, whose fire point shoots down;
		/// the bounds (the bottom one a trigger the bugs fall out through); the peg, bug and
		/// creature prefabs; the UI (its camera takes the taps) with the difficulty, level
		/// select, HUD and results screens.
		/// </summary>
		private static void FillPillBugs(GameObject inRoot, PillBugsGameManager inGame)
		{
			inGame.pillBugsData = ScriptableObject.CreateInstance<PillBugsData_Scriptable>();
			foreach (string level in new[] { "1-1", "1-2" })
			{
				inGame.pillBugsData.gamedata.Add(new PillBugsData.GameData
				{
					level = level, pegs = 5, easy = 6, medium = 5, hard = 4, boardOffset = 2f,
					gameboardInfo = Enumerable.Range(0, 4).Select(r => new PillBugsData.GameboardInfo { value = new[] { (int)PillBugsData.EBoardData.PEG }, order = new int[1] }).ToArray(),
				});
			}
			inGame.pillBugCamera = GameCamera(inRoot, new Vector3(0f, 0f, -10f), Vector3.zero);
			inGame.gameGrid = NewChild<UIGrid>(inRoot, "Board").transform;
			inGame.gameGrid.GetComponent<UIGrid>().arrangement = UIGrid.Arrangement.Vertical;
			for (int i = 0; i < 4; i++)
			{
				NewChild(NewChild<UIGrid>(inGame.gameGrid.gameObject, "Row" + i).gameObject, "Cell");
			}
			inGame.shooter = NewChild(inRoot, "Shooter");
			inGame.shooterFirePoint = NewChild(inGame.shooter, "FirePoint").transform;
			inGame.shooterFirePoint.localRotation = Quaternion.Euler(90f, 0f, 0f);
			inGame.launcher = NewChild<PillBugs_Launcher>(inGame.shooter, "Launcher");
			inGame.launcher.animComp = inGame.launcher.gameObject.AddComponent<Animation>();
			foreach (string bound in new[] { "boundT", "boundB", "boundL", "boundR" })
			{
				BoxCollider2D box = NewChild<BoxCollider2D>(inRoot, bound);
				box.size = bound == "boundL" || bound == "boundR" ? new Vector2(1f, 40f) : new Vector2(40f, 1f);
				box.isTrigger = bound == "boundB";
				SetField(inGame, bound, box.gameObject);
			}

			inGame.pegBlue = PillBugsPeg(inRoot, "PegBlue", Peg.EPegType.PEG, Peg.EPegColor.BLUE);
			inGame.pegPurple = PillBugsPeg(inRoot, "PegPurple", Peg.EPegType.PEG, Peg.EPegColor.PURPLE);
			inGame.pegMulti = PillBugsPeg(inRoot, "PegMulti", Peg.EPegType.MULTI, Peg.EPegColor.NOTAPPLICABLE);
			inGame.pegFree = PillBugsPeg(inRoot, "PegFree", Peg.EPegType.FREE, Peg.EPegColor.NOTAPPLICABLE);
			inGame.pegRapid = PillBugsPeg(inRoot, "PegRapid", Peg.EPegType.RAPID, Peg.EPegColor.NOTAPPLICABLE);
			inGame.pillBugPrefab = Template<Rigidbody2D>(inRoot, "PillBug", typeof(CircleCollider2D));
			inGame.pillBugPrefab.gameObject.AddComponent<PillBug>().model = Template(inRoot, "PillBugModel");
			inGame.prefabAntSpawner = Template<PillBugsAntSpawner>(inRoot, "Ants");
			inGame.prefabAntSpawner.prefabAnt = Template<PillBugsAnt>(inRoot, "Ant");
			inGame.prefabAntSpawner.prefabAnt.model = Template(inRoot, "AntModel", typeof(Animator));

			GameObject ui = NewChild(inRoot, "UI");
			ui.AddComponent<Camera>();
			ui.AddComponent<UICamera>();
			inGame.UI_DifficultySelect = NewChild<UI_PillBugs_DifficultySelect>(ui, "DifficultySelect");
			inGame.UI_DifficultySelect.gameObject.SetActive(false);
			inGame.UI_DifficultySelect.pillBugAnimations = new[] { "StandUp" };
			inGame.UI_DifficultySelect.pillBugAnimation = NewChild<Animation>(inGame.UI_DifficultySelect.gameObject, "PillBug");
			AnimationClip standUp = new AnimationClip { legacy = true };
			standUp.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0f, 1f, 0f));
			inGame.UI_DifficultySelect.pillBugAnimation.AddClip(standUp, "StandUp");
			inGame.UI_LevelSelect = GameUI<UI_PillBugs_LevelSelect>(ui, "LevelSelect");
			inGame.UI_LevelSelect.gameObject.SetActive(false);
			inGame.UI_LevelSelect.levels = new UI_PillBugs_Level[2];
			for (int i = 0; i < 2; i++)
			{
				UI_PillBugs_Level level = inGame.UI_LevelSelect.levels[i] = NewChild<UI_PillBugs_Level>(inGame.UI_LevelSelect.gameObject, "Level" + i);
				WindowClassMap.AddBlankParts(level);
				level.levelOrder = level.levelIndex = i;
			}
			inGame.UI_HUD = NewChild<UI_PillBugs_HUD>(ui, "HUD");
			inGame.UI_HUD.gameObject.SetActive(false);
			inGame.UI_Results = NewChild<UI_PillBugs_Results>(ui, "Results");
			inGame.UI_Results.gameObject.SetActive(false);
		}

		#endregion
	}
}
