using System;
using System.Collections.Generic;
using System.Reflection;
using MiniGames.ArtStudio;
using MiniGames.BestDressed;
using MiniGames.BestGuess;
using MiniGames.Breakout;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
using MiniGames.Cookoff;
using MiniGames.CottonCandy;
using MiniGames.DogJump;
using MiniGames.HiddenImage;
using MiniGames.UI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The levels of the minigames ArtStudio to DogJump: each game's own scene part (step 3 of
	/// Scenes.MiniGames.cs), the objects its round reads that the shared scene filler cannot make.
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesAtoL(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_ArtStudio", ArtStudioScene);
			// The whole machine (the shared part's ClawMachineScene makes only its pay step's parts).
			ioScenes["MG_ClawMachine"] = ClawMachineLevel;
			ioScenes.Add("MG_BestDressed", BestDressedScene);
			ioScenes.Add("MG_BestGuess", BestGuessScene);
			ioScenes.Add("MG_Breakout", BreakoutScene);
			ioScenes.Add("MG_CarnivalDarts", CarnivalDartsScene);
			ioScenes.Add("MG_Cookoff", CookoffScene);
			ioScenes.Add("MG_CottonCandy", CottonCandyScene);
			ioScenes.Add("MG_DogJump", DogJumpScene);
			ioScenes.Add("MG_HiddenImage", HiddenImageScene);
		}

		/// <summary>
		/// ArtStudio: the game's settings (eight brush sizes, a small brush pool, an autosave every
		/// 120 s); the canvas (its quads seen by orthographic cameras, a brush a brush type, the
		/// colour picker and its swatch) and the input that paints on it with the mouse; the
		/// painting UI (an icon and a highlight a brush type and size, eight colour slots) with its
		/// save screen of 16 thumbnails; the scene's events wired as the game's handlers.
		/// </summary>
		private static void ArtStudioScene(GameObject inRoot, Component inManager)
		{
			PaintingGameManager game = (PaintingGameManager)inManager;
			typeof(MiniGames.MiniGameBase<PaintingGameManager, PaintingGameData>).GetField("_miniGameData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, new PaintingGameData
			{
				brushPointSizes = new List<float> { 4f, 8f, 12f, 16f, 24f, 32f, 48f, 64f },
				defaultColors = new List<PaintingUI.ColorHistoryInfo>(),
				maxFreeMoveBrushCount = 64,
			});
			ArtCanvas canvas = game.artCanvas = NewChild<ArtCanvas>(inRoot, "Canvas");
			canvas.canvasSize = new Vector2(320f, 240f);
			canvas.thumbnailHeight = 60;
			canvas.submissionHeight = 240;
			canvas.surfaceTarget = CanvasQuad(canvas.gameObject, "Surface");
			canvas.canvasBase = CanvasQuad(canvas.gameObject, "Base");
			canvas.canvasBase2 = CanvasQuad(canvas.gameObject, "Base2");
			canvas.surfaceCamera = CanvasCamera(canvas.gameObject, "SurfaceCamera");
			canvas.fullCanvasCamera = CanvasCamera(canvas.gameObject, "CanvasCamera");
			canvas.thumbnailCamera = CanvasCamera(canvas.gameObject, "ThumbnailCamera");
			canvas.submissionCamera = CanvasCamera(canvas.gameObject, "SubmissionCamera");
			canvas.strokeContainer = NewChild(canvas.gameObject, "Strokes").transform;
			canvas.brushes = new List<ArtBrush>();
			foreach (BrushType type in Enum.GetValues(typeof(BrushType)))
			{
				canvas.brushes.Add(Prefabs.NewPrefab("Brush" + type).AddComponent<ArtBrush>());
			}
			PaintingUI ui = game.uiManager = NewChild<PaintingUI>(inRoot, "UI");
			ColorPickerUI picker = canvas.colorPicker = ui.colorPicker = NewChild<ColorPickerUI>(ui.gameObject, "ColorPicker");
			picker.colorSelection = NewChild<UITexture>(picker.gameObject, "Swatch");
			picker.colorSelection.mainTexture = new Texture2D(8, 8);
			picker.onColorPicked = new ColorPickedEvent();
			picker.onColorPicked.AddListener(ui.OnColorPicked);
			picker.onInvalidInitialPick = new UnityEngine.Events.UnityEvent();
			picker.onInvalidInitialPick.AddListener(ui.OnInvalidColorPicked);
			canvas.onStrokeStarted = new UnityEngine.Events.UnityEvent();
			canvas.onStrokeStarted.AddListener(game.OnStrokeStarted);
			canvas.onStrokeFinished = new StrokeFinishedEvent();
			canvas.onStrokeFinished.AddListener(game.OnStrokeFinished);
			canvas.onDisabledInputHandled = new UnityEngine.Events.UnityEvent();
			canvas.onDisabledInputHandled.AddListener(game.OnCanvasHandledDisabledInput);
			ArtCanvasInput input = NewChild<ArtCanvasInput>(inRoot, "CanvasInput");
			input.onPaintStart = new PaintEvent();
			input.onPaintStart.AddListener(canvas.OnPaintStart);
			input.onPaintMove = new PaintEvent();
			input.onPaintMove.AddListener(canvas.OnPaintMove);
			input.onPaintEnd = new PaintEvent();
			input.onPaintEnd.AddListener(canvas.OnPaintEnd);
			input.onZoomPan = new ZoomPanEvent();
			input.onZoomPan.AddListener(canvas.OnZoomPan);
			input.onZoomPanEnd = new ZoomPanEvent();
			input.onZoomPanEnd.AddListener(canvas.OnZoomPanEnd);
			int brushTypes = Enum.GetValues(typeof(BrushType)).Length, brushSizes = Enum.GetValues(typeof(BrushSize)).Length;
			ui.activeIcons = BlankList(ui.gameObject, "ActiveIcon", brushTypes);
			ui.activeHighlight = BlankList(ui.gameObject, "ActiveHighlight", brushTypes);
			ui.currentSizeIcons = BlankList(ui.gameObject, "SizeIcon", brushSizes);
			ui.currentSizeHighlight = BlankList(ui.gameObject, "SizeHighlight", brushSizes);
			ui.activeIcons_TintInformation = new List<GameObject>();
			ui.activeIcons_toolSelectPickerPopup_TintInformation = new List<GameObject>();
			ui.currentSizeIcons_TintInformation = new List<GameObject>();
			ui.currentSizeIcons_sizeSelectPopup_TintInformation = new List<GameObject>();
			ui.colorHistorySprites = BlankList(ui.gameObject, "ColorHistory", 8).ConvertAll(go => go.AddComponent<UITexture>());
			ui.colorFavoriteSprites = BlankList(ui.gameObject, "ColorFavorite", 8).ConvertAll(go => go.AddComponent<UITexture>());
			ui.colorFavoriteHighlights = BlankList(ui.gameObject, "ColorFavoriteHighlight", 8).ConvertAll(go => go.AddComponent<UITexture>());
			PaintingSaveLoadScreen saves = ui.saveLoadScreen = NewChild<PaintingSaveLoadScreen>(ui.gameObject, "SaveLoadScreen");
			saves.thumbnails = new List<PaintingSaveThumbnail>();
			for (int i = 0; i < 16; i++)
			{
				PaintingSaveThumbnail thumbnail = NewChild<PaintingSaveThumbnail>(saves.gameObject, "Thumbnail" + i);
				thumbnail.thumbnailIndex = i;
				thumbnail.uiTexture = thumbnail.gameObject.AddComponent<UITexture>();
				saves.thumbnails.Add(thumbnail);
			}
			saves.onSaveSuccess = new UnityEngine.Events.UnityEvent();
			saves.onSaveSuccess.AddListener(ui.ShowSaveSuccessPopup);
			saves.onSaveFail = new UnityEngine.Events.UnityEvent();
			saves.onSaveFail.AddListener(ui.ShowSaveFailurePopup);
			saves.onLoadFail = new UnityEngine.Events.UnityEvent();
			saves.onLoadFail.AddListener(ui.ShowLoadFailurePopup);
			FillScene(saves, saves.gameObject, 1);
			saves.gameObject.SetActive(false);
			// The yes/no popup: its message, its yes, no and ok buttons (each a label under its
			// button) and its cancel button.
			ui.yesNoPopup = NewChild(ui.gameObject, "YesNoPopup");
			ui.messageText = NewChild<UILabel>(ui.yesNoPopup, "Message");
			ui.buttonTextYes = NewChild<UILabel>(NewChild(ui.yesNoPopup, "ButtonYes"), "Label");
			ui.buttonTextNo = NewChild<UILabel>(NewChild(ui.yesNoPopup, "ButtonNo"), "Label");
			ui.buttonTextOk = NewChild<UILabel>(NewChild(ui.yesNoPopup, "ButtonOk"), "Label");
			ui.cancelButton = NewChild(ui.yesNoPopup, "ButtonCancel");
			// The tools and popups start hidden.
			FillScene(ui, ui.gameObject, 1);
			foreach (GameObject hidden in new[] { ui.colorPickerContainer, ui.brushToolsContainer, ui.eraserToolsContainer, ui.brushSizePopup, ui.recyclePopup, ui.quitPopup, ui.yesNoPopup, ui.saveLoadScreen_firstSavePop })
			{
				hidden.SetActive(false);
			}
		}

		private static Renderer CanvasQuad(GameObject inParent, string inName)
		{
			MeshRenderer quad = NewChild<MeshRenderer>(inParent, inName);
			quad.material = new Material(Shader.Find("Unlit/Texture"));
			return quad;
		}

		private static Camera CanvasCamera(GameObject inParent, string inName)
		{
			Camera camera = NewChild<Camera>(inParent, inName);
			camera.orthographic = true;
			camera.orthographicSize = 0.5f;
			camera.transform.position = new Vector3(0f, 0f, -10f);
			return camera;
		}

		/// <summary>inCount blank objects under inParent (a list of the scene's icons or slots).</summary>
		private static List<GameObject> BlankList(GameObject inParent, string inName, int inCount)
		{
			List<GameObject> blanks = new List<GameObject>();
			for (int i = 0; i < inCount; i++)
			{
				blanks.Add(NewChild(inParent, inName + i));
			}
			return blanks;
		}

		/// <summary>
		/// BestDressed: the game's music and sounds; three trophies (a cup, its base, its light with
		/// a glow); the stage: ten seats (Avatar_Pos_01..10), the arches and the ground; the UI: a
		/// light over each seat, the four emote buttons and an emote bubble a seat (its four emotes),
		/// the practice popup's window, ten results rows (a status sprite, a background, the
		/// player's and the others' layouts, each a placed, an unplaced and a spare row of place,
		/// name, votes and gems). The customiser is a window the game opens, not part of the scene.
		/// </summary>
		private static void BestDressedScene(GameObject inRoot, Component inManager)
		{
			BestDressedGameManager game = (BestDressedGameManager)inManager;
			BestDressedAudio audio = NewChild<BestDressedAudio>(inRoot, "Audio");
			audio.bestDressedMusic = new CoreAudioClip();
			audio.muffledMusic = new CoreAudioClip();
			audio.newThemeMusic = new CoreAudioClip();
			foreach (FieldInfo field in typeof(BestDressedAudio).GetFields())
			{
				if (field.FieldType == typeof(CoreAudioSource))
				{
					GameObject source = NewChild(audio.gameObject, field.Name);
					source.AddComponent<AudioSource>();
					field.SetValue(audio, source.AddComponent<CoreAudioSource>());
				}
			}
			GameObject[] trophies = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				trophies[i] = NewChild(inRoot, "Trophy" + (i + 1));
				NewChild(trophies[i], "Cup");
				NewChild(trophies[i], "Base");
				NewChild(NewChild(trophies[i], "Light"), "Glow");
				trophies[i].SetActive(false);
			}
			game.trophy1st = trophies[0];
			game.trophy2nd = trophies[1];
			game.trophy3rd = trophies[2];
			game._avatarPositions = NewChild(inRoot, "AvatarPositions");
			for (int i = 1; i <= 10; i++)
			{
				NewChild(game._avatarPositions, "Avatar_Pos_" + (i == 10 ? "10" : "0" + i));
			}
			game.arches = CanvasQuad(inRoot, "Arches").gameObject;
			game.ground = CanvasQuad(inRoot, "Ground").gameObject;
			BestDressedUIManager ui = game.uiManager = NewChild<BestDressedUIManager>(inRoot, "UI");
			FillScene(ui, ui.gameObject, 2);
			NewChild(ui.gameObject, "Panel").transform.SetSiblingIndex(0);
			for (int i = 0; i < 10; i++)
			{
				GameObject light = CanvasQuad(ui.lights, "Light" + i).gameObject;
				light.AddComponent<UVScroll>();
				GameObject bubble = NewChild(ui.grp_EmoteBubbles, "Bubble" + i);
				for (int j = 0; j < 5; j++)
				{
					NewChild(bubble, "Emote" + j);
				}
				bubble.AddComponent<BestDressedEmote>();
			}
			for (int i = 0; i < 4; i++)
			{
				NewChild<UIButton>(ui.grp_emoticonButtons, "Emote" + i);
			}
			NewChild(ui.grp_practicePop, "Window");
			for (int i = 1; i <= 10; i++)
			{
				GameObject row = (GameObject)typeof(BestDressedUIManager).GetField("grp_results_" + (i == 10 ? "10" : "0" + i)).GetValue(ui);
				NewChild<UISprite>(row, "Status");
				NewChild(row, "Background");
				foreach (string layout in new[] { "You", "NotYou" })
				{
					GameObject group = NewChild(row, layout);
					foreach (string kind in new[] { "Placed", "NotPlaced", "Spare" })
					{
						GameObject labels = NewChild(group, kind);
						foreach (string label in new[] { "Place", "Name", "Votes", "Gems" })
						{
							NewChild<UILabel>(labels, label);
						}
					}
				}
			}
			// The scene filler would take the customiser for a scene part: a placeholder with its parts
			// (in the prefab holder, never awake) stands in for it and is let go as the level wakes.
			game.avatarCustomizer = Prefabs.NewPrefab("CustomizerPlaceholder").AddComponent<UI_AvatarCustomizer>();
			FillScene(game.avatarCustomizer, game.avatarCustomizer.gameObject);
			NewChild<LevelWake>(inRoot, "CustomizerIsAWindow").onWake = () => game.avatarCustomizer = null;
		}

		/// <summary>
		/// Runs a level's last scene step as the level wakes, after the shared scene filler (step 4)
		/// has filled every null reference.
		/// </summary>
		private class LevelWake : MonoBehaviour
		{
			public Action onWake;

			private void Awake()
			{
				onWake();
			}
		}

		/// <summary>
		/// BestGuess: the floor, ground on layer TouchCollision (a tap on it walks the avatar
		/// there, as in the world levels) with two sides: the false side round the spawn point
		/// (the level's root), the true side east of it (a trigger on layer PlayerInteract that the
		/// player's avatar walks into, its checks and its crosses); the right and wrong answer
		/// effects, the quiz UI with its popups hidden until shown; the game's sounds play from
		/// their own sources.
		/// </summary>
		private static void BestGuessScene(GameObject inRoot, Component inManager)
		{
			BestGuessGameManager game = (BestGuessGameManager)inManager;
			GameObject floor = NewChild(inRoot, "Floor");
			GameObject ground = NewChild(floor, "collision_ground");
			ground.layer = GetLayer.TouchCollision();
			ground.transform.localPosition = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 12f);
			TrueTrigger side = game._triggerVolume = NewChild<TrueTrigger>(floor, "TrueSide");
			side.gameObject.layer = GetLayer.PlayerInteract();
			side.transform.localPosition = new Vector3(5f, 1f, 0f);
			BoxCollider volume = side.gameObject.AddComponent<BoxCollider>();
			volume.isTrigger = true;
			volume.size = new Vector3(8f, 2f, 12f);
			side._game = game;
			side.trueObjects = new[] { NewChild(side.gameObject, "Checks"), NewChild(side.gameObject, "TruePawprint") };
			side.falseObjects = new[] { NewChild(side.gameObject, "Crosses"), NewChild(side.gameObject, "FalsePawprint") };
			game._trueFX = NewChild(floor, "TrueFX");
			game._falseFX = NewChild(floor, "FalseFX");
			BestGuess_UIManagerScript ui = game.uiManager = NewChild<BestGuess_UIManagerScript>(inRoot, "UI");
			ui._game = game;
			FillScene(game, inRoot);
			foreach (GameObject popup in new[] { ui.obj_howToPlayPopup, ui.obj_endGamePopup, ui.obj_intraRoundGemBalancePop, ui.obj_joiningRoundInProgress, ui.obj_correctTextPopup, ui.obj_incorrectTextPopup })
			{
				popup.SetActive(false);
			}
			SceneSounds(inRoot);
		}

		/// <summary>Each sound of the scene (CoreAudioSource) plays from an audio source beside it.</summary>
		private static void SceneSounds(GameObject inRoot)
		{
			foreach (CoreAudioSource sound in inRoot.GetComponentsInChildren<CoreAudioSource>(true))
			{
				if (sound.GetComponent<AudioSource>() == null)
				{
					sound.gameObject.AddComponent<AudioSource>();
				}
			}
		}

		/// <summary>
		/// Breakout: the game's settings (no prize levels); two levels of nine columns, 4 x 2 units a
		/// block (the first: a red block in the middle and a yellow one at the right edge); the
		/// board's walls (each a 2D collider its side names), the camera over it, the input that moves
		/// the paddle; the paddle, ball (a trigger on a body, unseen by rays) and block prefabs; the
		/// UI: the level select's buttons in a scroll view, the results' counters, the how-to-play
		/// and results popups, which tween out into the manager's handlers.
		/// </summary>
		private static void BreakoutScene(GameObject inRoot, Component inManager)
		{
			BreakoutGameManager game = (BreakoutGameManager)inManager;
			SetField(game, "_miniGameData", new BreakoutGameData { prizeLevels = new int[0] });
			game.allLevelsData = ScriptableObject.CreateInstance<BreakoutData_Scriptable>();
			game.allLevelsData.levels = new[] { BreakoutLevel(0, 0, 0, 0, 2, 0, 0, 0, 4), BreakoutLevel(2, 3, 4, 5, 6, 7, 8, 50, 53) };
			GameObject board = NewChild(inRoot, "Board");
			board.transform.position = new Vector3(0f, 0f, -100f);
			game.gameCamera = NewChild<Camera>(board, "GameCamera");
			game.gameCamera.orthographic = true;
			game.gameCamera.orthographicSize = 22f;
			game.gameCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
			BreakoutLevelManager levels = game.levelManager = NewChild<BreakoutLevelManager>(board, "LevelManager");
			levels.columnWidth = 4f;
			levels.rowHeight = 2f;
			levels.levelTop = BreakoutPart<BoxCollider2D>(board, "WallTop", BreakoutData.EBoardData.WALL_TOP, new Vector3(0f, 20f), new Vector3(40f, 1f, 1f));
			levels.levelBottom = BreakoutPart<BoxCollider2D>(board, "WallBottom", BreakoutData.EBoardData.WALL_BOTTOM, new Vector3(0f, -20f), new Vector3(40f, 1f, 1f));
			levels.levelLeft = BreakoutPart<BoxCollider2D>(board, "WallLeft", BreakoutData.EBoardData.WALL_LEFT, Vector3.zero, new Vector3(1f, 44f, 1f));
			levels.levelRight = BreakoutPart<BoxCollider2D>(board, "WallRight", BreakoutData.EBoardData.WALL_RIGHT, Vector3.zero, new Vector3(1f, 44f, 1f));
			levels.paddle = (BreakoutPaddle)BreakoutPart<BoxCollider2D>(Prefabs.NewPrefab("Paddle"), null, BreakoutData.EBoardData.PADDLE, Vector3.zero, Vector3.one).GetComponent<BreakoutCollidableObject>();
			levels.paddle.paddleAnimator = levels.paddle.gameObject.AddComponent<Animator>();
			// The ball the level manager copies is read (its collider's radius) as well: it is parked
			// far above the board, still, on the paddle prefab.
			BreakoutBall ball = levels.ball = (BreakoutBall)BreakoutPart<CircleCollider2D>(board, "Ball", BreakoutData.EBoardData.BALL, new Vector3(0f, 1000f), Vector3.one).GetComponent<BreakoutCollidableObject>();
			ball.Paddle = levels.paddle;
			ball.myCol = ball.GetComponent<Collider2D>();
			ball.myCol.isTrigger = true;
			ball.ballRB = ball.gameObject.AddComponent<Rigidbody2D>();
			ball.ballRB.isKinematic = true;
			ball.gameObject.layer = 2;
			ball.powerBallFX = Prefabs.NewPrefab("PowerBallFX").AddComponent<ParticleSystem>();
			levels.enemyBouncy = ScenePrefab<BreakoutEnemy>("EnemyBouncy");
			levels.enemyBlockDropper = ScenePrefab<BreakoutEnemy>("EnemyBlockDropper");
			levels.enemyFloaty = ScenePrefab<BreakoutEnemy>("EnemyFloaty");
			levels.powerup = ScenePrefab<BreakoutPowerup>("Powerup");
			levels.block = BreakoutBlockPrefab("Block");
			levels.blockX2 = BreakoutBlockPrefab("BlockX2");
			levels.blockX0 = BreakoutBlockPrefab("BlockX0");
			foreach (string material in new[] { "blockMaterial", "blockHighlight", "blockGemHighlight" })
			{
				typeof(BreakoutLevelManager).GetField(material).SetValue(levels, new Material(Shader.Find("Unlit/Texture")));
			}
			game.inputHandler = NewChild<BreakoutInputHandler>(board, "Input");
			game.inputHandler.gameCamera = game.gameCamera;
			game.inputHandler.gameObject.SetActive(false);
			BreakoutUIManager ui = game.uiManager = NewChild<BreakoutUIManager>(inRoot, "UI");
			ui.levelSelectScrollView = NewChild<UIPanel>(ui.gameObject, "LevelSelect").gameObject.AddComponent<UIScrollView>();
			ui.levelImages = new Texture2D[game.allLevelsData.levels.Length];
			FillScene(game, inRoot);
			foreach (UILabel counter in new[] { ui.lbl_levelResultsGems_win, ui.lbl_levelResultsPoints_win, ui.lbl_levelResultsGems_fail, ui.lbl_levelResultsPoints_fail })
			{
				counter.gameObject.AddComponent<UI_Tick>();
			}
			BreakoutTween(ui.pop_infoTitleScreen, 7301, ui.BtnClicked_titleScreenInfoClose_tweenComplete);
			BreakoutTween(ui.pop_levelResultsWin, 7101, ui.BtnClicked_gotoMenuScreen_tweenComplete);
			BreakoutTween(ui.pop_levelResultsFail, 7101, ui.BtnClicked_gotoMenuScreen_tweenComplete);
			foreach (GameObject hidden in new[] { ui.obj_TitleScreen, ui.pop_infoTitleScreen, ui.pop_321Go, ui.obj_IngameUI, ui.pop_levelResultsWin, ui.pop_levelResultsFail, ui.pop_quitConfirmation, ui.pop_returnToMenu })
			{
				hidden.SetActive(false);
			}
		}

		/// <summary>A Breakout level: one row of nine columns (each an EBoardData value, 0 for none).</summary>
		private static BreakoutData.BreakoutLevelData BreakoutLevel(params int[] inRow)
		{
			BreakoutData.BreakoutLevelData level = new BreakoutData.BreakoutLevelData(1);
			level.rowsInfo[0] = new BreakoutData.BreakoutLevelData.rowInfo { columnsInfo = inRow };
			return level;
		}

		/// <summary>A part of the Breakout board: its 2D collider, what the ball takes it for, where it stands and its size.</summary>
		private static T BreakoutPart<T>(GameObject inParent, string inName, BreakoutData.EBoardData inType, Vector3 inPosition, Vector3 inScale) where T : Collider2D
		{
			GameObject part = inName == null ? inParent : NewChild(inParent, inName);
			part.transform.localPosition = inPosition;
			part.transform.localScale = inScale;
			System.Type type = inType == BreakoutData.EBoardData.PADDLE ? typeof(BreakoutPaddle) : inType == BreakoutData.EBoardData.BALL ? typeof(BreakoutBall) : typeof(BreakoutCollidableObject);
			((BreakoutCollidableObject)part.AddComponent(type)).collidableType = inType;
			return part.AddComponent<T>();
		}

		/// <summary>A Breakout block prefab: its collider and renderers, two cracks that show once it is hit.</summary>
		private static BreakoutBlock BreakoutBlockPrefab(string inName)
		{
			BreakoutBlock block = Prefabs.NewPrefab(inName).AddComponent<BreakoutBlock>();
			block.myCol = block.gameObject.AddComponent<BoxCollider2D>();
			block.myRenderer = block.gameObject.AddComponent<MeshRenderer>();
			block.highlightRenderer = NewChild<MeshRenderer>(block.gameObject, "Highlight");
			block.gemHighlightRenderer = NewChild<MeshRenderer>(block.gameObject, "GemHighlight");
			block.cracks = new[] { NewChild(block.gameObject, "Crack0"), NewChild(block.gameObject, "Crack1") };
			block.blockAppearCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			foreach (GameObject crack in block.cracks)
			{
				crack.SetActive(false);
			}
			return block;
		}

		/// <summary>A Breakout popup's out tween (its group), ending in the manager's handler.</summary>
		private static void BreakoutTween(GameObject inPopup, int inGroup, EventDelegate.Callback inDone)
		{
			UITweener tween = ShowTween(NewChild(inPopup, "Tween" + inGroup));
			tween.duration = 0.25f;
			tween.tweenGroup = inGroup;
			tween.enabled = false;
			EventDelegate.Add(tween.onFinished, inDone);
		}

		/// <summary>
		/// HiddenImage: the game's settings (the items a round hides and the stars of the last round
		/// for each of the six levels, three star payouts, no prize levels); the camera over the
		/// picture (the main camera) and the input that clicks and drags on it; eight things to find
		/// (each a small box mesh that rays hit, its name a localization row), kept inactive as the
		/// level manager's originals; six level templates, each twelve spawn places in a grid and the
		/// picture behind them; the foreground that fades out, the hint mask; the UI: the level
		/// select (its scroll view, centring and page prefab), the results' counters, the popups'
		/// out tweens into the manager's handlers, the popups hidden.
		/// </summary>
		private static void HiddenImageScene(GameObject inRoot, Component inManager)
		{
			HiddenImageGameManager game = (HiddenImageGameManager)inManager;
			SetField(game, "_miniGameData", new HiddenImageData
			{
				gemStarPayouts = new[] { 5, 10, 15 },
				Round1ItemsToFind = new[] { 2, 2, 2, 2, 2, 2 },
				Round2ItemsToFind = new[] { 2, 2, 2, 2, 2, 2 },
				Round3ItemsToFind = new[] { 3, 3, 3, 3, 3, 3 },
				Round4ItemsFor2Star = new[] { 3, 3, 3, 3, 3, 3 },
				Round4ItemsFor3Star = new[] { 4, 4, 4, 4, 4, 4 },
				prizeLevels = new int[0],
			});
			game.hiddenObjectDisappearCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			game.gameCamera = NewChild<Camera>(inRoot, "GameCamera");
			game.gameCamera.gameObject.tag = "MainCamera";
			game.UICamera = NewChild<Camera>(inRoot, "UICamera");
			game.inputHandler = NewChild<HiddenImageInputHandler>(inRoot, "Input");
			game.inputHandler.gameCamera = game.gameCamera;
			HiddenImageLevelManager levels = game.levelManager = NewChild<HiddenImageLevelManager>(inRoot, "LevelManager");
			levels.selectableObjects = NewChild(inRoot, "SelectableObjects");
			levels.selectableObjects.SetActive(false);
			Mesh box = new Mesh { vertices = new[] { new Vector3(-1f, -1f, -0.2f), new Vector3(1f, 1f, 0.2f) } };
			for (int i = 0; i < 8; i++)
			{
				HiddenImageSelectableObject thing = NewChild<HiddenImageSelectableObject>(levels.selectableObjects, "Thing" + i);
				thing.displayNameID = (33101 + i).ToString();
				thing.gameObject.AddComponent<MeshFilter>().sharedMesh = box;
				thing.gameObject.AddComponent<MeshCollider>().sharedMesh = box;
				thing.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			}
			HiddenImageLevelBackground picture = HiddenImagePicture(Prefabs.NewPrefab("Picture"));
			levels.foreground = HiddenImagePicture(NewChild(inRoot, "Foreground"));
			levels.levelTemplates = new HiddenImageLevel[6];
			for (int i = 0; i < levels.levelTemplates.Length; i++)
			{
				HiddenImageLevel level = levels.levelTemplates[i] = NewChild<HiddenImageLevel>(inRoot, "Level" + (i + 1));
				level.backGround = picture;
				for (int place = 0; place < 12; place++)
				{
					NewChild<HiddenImageObjectSpawnLocation>(level.gameObject, "Place" + place).transform.position = new Vector3(-18f + 12f * (place % 4), -12f + 12f * (place / 4), 0f);
				}
			}
			game.hintMask = Prefabs.NewPrefab("HintMask").AddComponent<HiddenImageHintMask>();
			game.hintMask.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			HiddenImageUIManager ui = game.uiManager = NewChild<HiddenImageUIManager>(inRoot, "UI");
			ui.levelSelectCenterOnChild = NewChild<UICenterOnChild>(ui.gameObject, "LevelSelect");
			ui.levelSelectCenterOnChild.gameObject.AddComponent<UIScrollView>();
			ui.levelSelectCenterOnChild.gameObject.AddComponent<HiddenImageUILevelSelectManager>().levelPagePrefab = ScenePrefab<HiddenImageUILevelSelectPage>("LevelPage");
			FillScene(game, inRoot);
			foreach (UILabel counter in new[] { ui.lbl_xxxItemsFoundGems, ui.lbl_xHintsLeftGems, ui.lbl_totalGemsEarned, ui.lbl_xxxItemsFoundGemsFinalRound, ui.lbl_xHintsLeftGemsFinalRound, ui.lbl_starGemsEarnedFinalRound, ui.lbl_totalGemsEarnedFinalRound })
			{
				counter.gameObject.AddComponent<UI_Tick>();
			}
			BreakoutTween(ui.pop_infoTitleScreen, 7301, ui.BtnClicked_titleScreenInfoClose_tweenComplete);
			BreakoutTween(ui.pop_infoMenuScreen, 7401, ui.BtnClicked_levelSelectInfoClose_tweenComplete);
			BreakoutTween(ui.pop_roundComplete, 7001, ui.btnClicked_playNextLevel_tweenComplete);
			BreakoutTween(ui.pop_roundComplete, 7101, ui.BtnClicked_gotoMenuScreen_tweenComplete);
			BreakoutTween(ui.pop_finalRoundComplete, 7101, ui.BtnClicked_gotoMenuScreen_tweenComplete);
			foreach (GameObject hidden in new[] { ui.obj_TitleScreen, ui.obj_SelectLevelScreen, ui.obj_IngameUI, ui.obj_WrongClick, ui.tex_theIcon.gameObject, ui.pop_roundComplete, ui.pop_finalRoundComplete, ui.pop_infoTitleScreen, ui.pop_infoMenuScreen, ui.pop_beginningRoundInfo, ui.pop_findXNext, ui.pop_quitConfirmation, ui.pop_returnToMenu, ui.pop_321Go })
			{
				hidden.SetActive(false);
			}
		}

		/// <summary>A HiddenImage picture (the level's background or the foreground): a renderer whose colour it fades.</summary>
		private static HiddenImageLevelBackground HiddenImagePicture(GameObject inObject)
		{
			inObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			return inObject.AddComponent<HiddenImageLevelBackground>();
		}

		/// <summary>
		/// CarnivalDarts: the bow (its bounds and speed, where a loaded dart sits), the dart prefab
		/// (its trail, a thin trigger with a kinematic body, as it flies by its own motion), the
		/// balloon prefab (three colours with their pop effects, a letter a letter of PHANTOM, the
		/// ammo sign, its swaying tween, its trigger), one row of four balloon spawners 6 ahead of
		/// the bow, where the dart flies (the bow's -z, at the dart's height), drifting across it and
		/// each getting a new balloon as it comes round again, the pool both come from; the HUD,
		/// how-to-play and short-of-gems screens and the carnival results.
		/// </summary>
		private static void CarnivalDartsScene(GameObject inRoot, Component inManager)
		{
			CarnivalDartsGameManager game = (CarnivalDartsGameManager)inManager;
			GameObject range = NewChild(inRoot, "Range");
			range.transform.position = new Vector3(0f, 0f, -100f);
			CarnivalDartsProjectile dart = ScenePrefab<CarnivalDartsProjectile>("Dart");
			BoxCollider tip = dart.gameObject.AddComponent<BoxCollider>();
			tip.isTrigger = true;
			tip.size = new Vector3(0.2f, 0.2f, 1f);
			dart.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			CarnivalDartsWeapon bow = NewChild<CarnivalDartsWeapon>(range, "Bow");
			SetField(bow, "_xBounds", new Vector2(-4f, 4f));
			SetField(bow, "_speedFalloff", AnimationCurve.Linear(0f, 1f, 1f, 1f));
			SetField(bow, "_projectilePrefab", dart);
			SetField(bow, "_projectileParent", NewChild(bow.gameObject, "Loaded").transform);
			SetField(bow, "_anim", bow.gameObject.AddComponent<Animator>());
			SetField(game, "_weapon", bow);
			CarnivalDartsBalloonTarget balloon = ScenePrefab<CarnivalDartsBalloonTarget>("Balloon");
			balloon.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			GameObject[] colours = new GameObject[3], pops = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				colours[i] = NewChild(balloon.gameObject, "Colour" + i);
				pops[i] = NewChild(balloon.gameObject, "Pop" + i);
				NewChild<UILabel>(pops[i], "Points");
			}
			SetField(balloon, "_colorObjects", colours);
			SetField(balloon, "_fxObjects", pops);
			List<KeyGameObjectPair> letters = new List<KeyGameObjectPair>();
			foreach (char letter in "PHANTOM")
			{
				letters.Add(new KeyGameObjectPair(NewChild(balloon.gameObject, "Letter" + letter), letter));
			}
			SetField(balloon, "_letterObjects", letters);
			SetField(balloon, "_tween", NewChild<TweenRotation>(balloon.gameObject, "Sway"));
			GameObjectPoolManager pool = NewChild<GameObjectPoolManager>(inRoot, "Pool");
			pool.objectsToPool = new[]
			{
				new GameObjectPoolManager.ObjectPool { prefab = dart.gameObject, poolSize = 3 },
				new GameObjectPoolManager.ObjectPool { prefab = balloon.gameObject, poolSize = 6 },
			};
			// Ready before the game's start spawns from it (the game starts first under the root).
			pool.InitializePools();
			SetField(game, "_objectPool", pool);
			CarnivalDartsLinearTargetGroup row = NewChild<CarnivalDartsLinearTargetGroup>(range, "Balloons");
			row.transform.localPosition = new Vector3(0f, 0f, -6f);
			SetField(row, "_numSpawners", 4);
			SetField(row, "_spacing", 3f);
			List<CarnivalDartsTargetSpawner> spawners = new List<CarnivalDartsTargetSpawner>();
			for (int i = 0; i < 4; i++)
			{
				CarnivalDartsTargetSpawner spawner = NewChild<CarnivalDartsTargetSpawner>(row.gameObject, "Spawner" + i);
				spawner.transform.localPosition = new Vector3(3f * i - 4.5f, 0f, 0f);
				SetField(spawner, "_targetPrefab", balloon);
				spawners.Add(spawner);
			}
			SetField(row, "_spawners", spawners);
			SetField(game, "_targetGroups", new List<CarnivalDartsTargetGroup> { row });
			CarnivalDartsUIManager ui = NewChild<CarnivalDartsUIManager>(inRoot, "UI");
			// Each screen its own group (the scene filler would hand them all the results).
			foreach (string group in new[] { "HUD", "HowToPlay", "notEnoughGems" })
			{
				SetField(ui, "_group_" + group, NewChild<MGUIGroup>(ui.gameObject, group));
			}
			SetField(ui, "_group_results", CarnivalResults(ui.gameObject));
			SetField(game, "_uiManager", ui);
		}

		/// <summary>
		/// ClawMachine: the crane (its claw, whose two halves open and close as tweens that wait to
		/// be played, the prize holder under it), the claw base's body, the drop button's light,
		/// the prizes a win shows (a prefab, the prize machine's set active); the pay menu and the
		/// short-of-gems popup; the "go" text and the results, whose tweens end in the game's
		/// GoTextFinished and ShowResultsTextFinished; the machine's bounds and speeds.
		/// </summary>
		private static void ClawMachineLevel(GameObject inRoot, Component inManager)
		{
			Claw3DGameManager game = (Claw3DGameManager)inManager;
			game.moveSpeed = 1f;
			game.boundsX = 2f;
			game.boundsFrontZ = -1f;
			game.boundsBackZ = 1f;
			game.clawDropDistY = -1f;
			game.clawDropSpeed = 4f;
			game.clawDropDelay = 0.1f;
			game.clawHoldDelay = 0.3f;
			GameObject machine = NewChild(inRoot, "Machine");
			machine.transform.position = new Vector3(0f, 0f, -100f);
			game.crane = NewChild(machine, "Crane").transform;
			game.craneClaw = NewChild(game.crane.gameObject, "Claw").transform;
			game.giftTrans = NewChild(game.craneClaw.gameObject, "GiftHolder").transform;
			game.clawLeft = NewChild<TweenRotation>(game.craneClaw.gameObject, "ClawLeft");
			game.clawRight = NewChild<TweenRotation>(game.craneClaw.gameObject, "ClawRight");
			foreach (UITweener half in new[] { game.clawLeft, game.clawRight })
			{
				half.duration = 0.3f;
				half.enabled = false;
			}
			EventDelegate.Add(game.clawLeft.onFinished, game.OpenClawFinished);
			game.clawBaseRigidBody = NewChild<Rigidbody>(machine, "ClawBase");
			game.clawBaseRigidBody.isKinematic = true;
			game.joystick = NewChild(machine, "Joystick").transform;
			game.buttonBlink = NewChild<ClawButtonBlink>(machine, "DropButtonLight");
			game.buttonBlink.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			GameObject prizes = NewChild(machine, "Prizes");
			game.prizeTypes = new[] { NewChild(prizes, "Plushies"), NewChild(prizes, "PrizeBoxes") };
			game.randomPrizeObjects = new[] { Prefabs.NewPrefab("PrizeBox") };
			game.defaultPrize = game.randomPrizeObjects[0];
			GameObject ui = NewChild(inRoot, "UI");
			game.menuPopUp = NewChild(ui, "MenuPopUp");
			game.menuPopLabel = NewChild<UILabel>(game.menuPopUp, "Label");
			game.notEnoughGemsPopUp = NewChild(ui, "NotEnoughGemsPopUp");
			game.playerGems = NewChild<UILabel>(ui, "PlayerGems").gameObject.AddComponent<UI_Tick>();
			game.goTextObj = NewChild(ui, "GoText");
			EventDelegate.Add(ShowTween(game.goTextObj).onFinished, game.GoTextFinished);
			game.resultsObj = NewChild(ui, "Results");
			EventDelegate.Add(ShowTween(game.resultsObj).onFinished, game.ShowResultsTextFinished);
			game.resultsLabelWin = NewChild(game.resultsObj, "Win");
			game.resultsLabelLose = NewChild(game.resultsObj, "Lose");
			game.resultsObj.SetActive(false);
			game.goTextObj.SetActive(false);
			game.popup_QuitConfirmation = NewChild(ui, "QuitConfirmation");
			game.popup_QuitConfirmation.SetActive(false);
		}

		/// <summary>A one-second scale tween that plays when its object is shown.</summary>
		private static UITweener ShowTween(GameObject inObject)
		{
			TweenScale tween = inObject.AddComponent<TweenScale>();
			tween.from = tween.to = Vector3.one;
			return tween;
		}

		/// <summary>
		/// Cookoff: the main camera, the kitchen's events; the levels (the theatre, none of its
		/// stages here, and the juice hut's first stage: two customers at two counter places, each
		/// wanting a candy bar, A and B, within 10 s); the candy bar orders, the customer (its
		/// order bubble) and the two tips, as prefabs; a shelf a candy bar that hands one out as it
		/// is dragged; the results' gem count ticking.
		/// </summary>
		private static void CookoffScene(GameObject inRoot, Component inManager)
		{
			CookoffGameManager game = (CookoffGameManager)inManager;
			GameObject kitchen = NewChild(inRoot, "Kitchen");
			kitchen.transform.position = new Vector3(0f, 0f, -100f);
			NewChild<Camera>(kitchen, "Main Camera").tag = "MainCamera";
			NewChild<CookoffEventManager>(inRoot, "Events");
			CookoffStageData stage = ScriptableObject.CreateInstance<CookoffStageData>();
			SetField(stage, "_userVarDefID", "40108");
			stage.CustomerPositions.AddRange(new[] { Vector3.zero, Vector3.right });
			stage.TipPositions.AddRange(stage.CustomerPositions);
			BasicItemType[] bars = { BasicItemType.CandyBarA, BasicItemType.CandyBarB };
			CookoffOrderItem[] barOrders = { CookoffOrderItem.CandyBarAOrder, CookoffOrderItem.CandyBarBOrder };
			CookoffOrder[] orders = new CookoffOrder[Enum.GetValues(typeof(CookoffOrderItem)).Length];
			for (int i = 0; i < 2; i++)
			{
				CustomerData customer = new CustomerData { SlotIndex = i };
				SetField(customer, "_waitDuration", 10f);
				customer.OrderList.Add(barOrders[i]);
				stage.Customers.Add(customer);
				CookoffBasicItemOrder order = ScenePrefab<CookoffBasicItemOrder>(bars[i] + "Order");
				SetField(order, "_itemType", bars[i]);
				orders[MiniGames.EnumListAttribute.EnumValueToIndex(barOrders[i])] = order;
				CookoffBasicItem bar = Prefabs.NewPrefab(bars[i].ToString()).AddComponent<CookoffBasicItem>();
				bar.gameObject.AddComponent<BoxCollider>();
				SetField(bar, "_itemType", bars[i]);
				CookoffItemProducer shelf = NewChild<CookoffItemProducer>(kitchen, bars[i] + "Shelf");
				shelf.gameObject.AddComponent<BoxCollider>();
				SetField(shelf, "_itemPrefab", bar);
			}
			CookoffLevelData hut = new CookoffLevelData();
			hut.StageConfigurations.Add(stage);
			SetField(game, "_levelObjects", new[] { new CookoffLevelData(), hut });
			SetField(game, "_cookoffOrderPrefabs", orders);
			CookoffCustomer customerPrefab = ScenePrefab<CookoffCustomer>("Customer");
			customerPrefab.gameObject.AddComponent<CookoffTutorialProcessor>();
			GameObject orderGroup = (GameObject)typeof(CookoffCustomer).GetField("_orderGroup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(customerPrefab);
			orderGroup.transform.SetParent(NewChild(customerPrefab.gameObject, "Bubble").transform, false);
			SetField(game, "_customerPrefab", customerPrefab);
			SetField(game, "_smallTipPrefab", ScenePrefab<CookoffTip>("SmallTip"));
			SetField(game, "_largeTipPrefab", ScenePrefab<CookoffTip>("LargeTip"));
			CookoffUIManager ui = NewChild<CookoffUIManager>(inRoot, "UI");
			ui._stageSelectGrid = NewChild<UIGrid>(inRoot, "StageSelectGrid");
			ui._stageSelectBtnPrefab = NewChild<CookoffUIStageSelectButton>(ui._stageSelectGrid.gameObject, "StageButton");
			SetField(game, "_uiManager", ui);
			FillScene(game, inRoot);
			ui.lbl_levelComplete_header.localizationDefID = ui.lbl_yourGoal_level.localizationDefID = "40120";
			ui.lbl_levelComplete_gemsThisRound.gameObject.AddComponent<UI_Tick>();
			ui._stageSelectBtnPrefab.gameObject.SetActive(false);
			// Each screen and popup tweens in and out by its group, the out tween ending in the
			// manager's handler; the popups start hidden.
			GameObject quit = (GameObject)typeof(CookoffUIManager).GetField("_pop_quitGameConfirmation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
			CookoffTweens(ui._screen_levelSelect, 3, ui._levelSelect_tweenIn_tweenComplete, 4, null);
			CookoffTweens(ui._screen_stageSelect, 10003, ui._stageSelect_TweenIn_tweenComplete, 10004, ui._stageSelect_tweenOut_tweenComplete);
			CookoffTweens(ui._hud, 6800, null, 6801, ui.HUD_tweenOut_tweenComplete);
			CookoffTweens(ui._pop_yourGoal, 7100, null, 7101, ui._yourGoal_tweenOut_tweenComplete);
			CookoffTweens(quit, 7200, null, 7201, ui._quitGameConfrimation_tweenOut_tweenComplete);
			CookoffTweens(ui._pop_levelComplete, 7300, null, 7301, ui._levelComplete_tweenOut_tweenComplete);
			CookoffTweens(ui._pop_howToPlay, 7400, null, 7401, ui._howToPlay_tweenOut_tweenComplete);
			CookoffTweens(ui._pop_CMRconf, 7600, null, 7601, ui._CMRconf_tweenOut_tweenComplete);
		}

		/// <summary>A Cookoff screen's in and out tweens (their groups, what each ends in); it starts hidden.</summary>
		private static void CookoffTweens(GameObject inScreen, int inIn, EventDelegate.Callback inInDone, int inOut, EventDelegate.Callback inOutDone)
		{
			foreach ((int group, EventDelegate.Callback done) in new[] { (inIn, inInDone), (inOut, inOutDone) })
			{
				UITweener tween = ShowTween(NewChild(inScreen, "Tween" + group));
				tween.duration = 0.25f;
				tween.tweenGroup = group;
				tween.enabled = false;
				if (done != null)
				{
					EventDelegate.Add(tween.onFinished, done);
				}
			}
			inScreen.SetActive(false);
		}

		/// <summary>
		/// CottonCandy, as its camera (the main camera, 10 in front of the machine) sees it: the
		/// cone stand below (a selector a cone type in a row, which the player clicks), the eight
		/// sugar boxes in a row above, the machine between them: its collider in front (a pointer
		/// over it tilts the cone down into the floss, ConeTilt), behind it the cone (a capsule
		/// trigger tagged Player with a kinematic body, on only while tilted down, the six cone
		/// models) and the spun floss around the cone's tip: four pieces, each with a top, middle
		/// and bottom layer, so each dip takes a layer of each; the three sugar blobs that grow on
		/// the cone. A sugar spins the machine's centre, whose "Machine_Spin" clip ends in
		/// FlossSwitcher.ChangeFloss.
		/// </summary>
		private static void CottonCandyScene(GameObject inRoot, Component inManager)
		{
			CottonCandy_GM game = (CottonCandy_GM)inManager;
			foreach (string material in new[] { "machineMat", "machineCenterMat", "flossMaterial", "sugarMaterial" })
			{
				typeof(CottonCandy_GM).GetField(material).SetValue(game, new Material(Shader.Find("Unlit/Texture")));
			}
			// The machine stands behind the UI camera, whose rays (all layers) would otherwise
			// take its colliders for UI under the pointer.
			GameObject machine = NewChild(inRoot, "Machine");
			machine.transform.position = new Vector3(0f, 0f, -100f);
			game.mainCam = NewChild<Camera>(machine, "MainCamera");
			game.mainCam.tag = "MainCamera";
			game.mainCam.transform.localPosition = new Vector3(0f, 0f, -10f);
			game.mainCam.gameObject.AddComponent<Animator>();
			game.coneStand = NewChild(machine, "ConeStand");
			game.coneStand.transform.localPosition = new Vector3(0f, -3.5f, 0f);
			game.coneStand.AddComponent<Animator>();
			game.cone = NewChild(machine, "Cone");
			game.cone.transform.localPosition = new Vector3(0f, 0f, 1f);
			Animator coneAnimator = game.cone.AddComponent<Animator>();
			game.cone.tag = "Player";
			game.coneCollider = game.cone.AddComponent<CapsuleCollider>();
			((CapsuleCollider)game.coneCollider).isTrigger = true;
			game.cone.AddComponent<Rigidbody>().isKinematic = true;
			game.cones = new GameObject[6];
			List<BoxCollider> coneBoxes = new List<BoxCollider>();
			foreach (ConeType type in Enum.GetValues(typeof(ConeType)))
			{
				Cones selector = NewChild<Cones>(game.coneStand, type.ToString());
				selector.transform.localPosition = new Vector3(1.5f * (int)type - 3.75f, 0f, 0f);
				coneBoxes.Add(selector.gameObject.AddComponent<BoxCollider>());
				selector.myConeType = type;
				selector.cc = game;
				game.cones[(int)type] = NewChild(game.cone, "Cone" + (int)type);
				game.cones[(int)type].SetActive(false);
			}
			GameObject boxes = NewChild(machine, "SugarBoxes");
			boxes.transform.localPosition = new Vector3(0f, 3.5f, 0f);
			List<GameObject> sugarBoxes = new List<GameObject>();
			foreach (SugarColor color in Enum.GetValues(typeof(SugarColor)))
			{
				SugarBoxes box = NewChild<SugarBoxes>(boxes, color.ToString());
				box.transform.localPosition = new Vector3(1.5f * (int)color - 5.25f, 0f, 0f);
				box.gameObject.AddComponent<BoxCollider>();
				box.mySugarColor = color;
				box.cc = game;
				sugarBoxes.Add(box.gameObject);
			}
			game.sugarBoxes = sugarBoxes.ToArray();
			game.boxColliders = coneBoxes.ToArray();
			game.machineCenter = NewChild(machine, "MachineCenter");
			Animator spin = game.machineCenter.AddComponent<Animator>();
			AnimationClip spinClip = new AnimationClip { name = "Machine_Spin" };
			spinClip.SetLength(1.5f);
			spinClip.AddEvent(new AnimationEvent { functionName = "ChangeFloss", time = 1.5f });
			spin.runtimeAnimatorController = new RuntimeAnimatorController();
			spin.runtimeAnimatorController.SetClips(spinClip);
			spin.runtimeAnimatorController.SetTriggerState("Machine_Spin", "Machine_Spin");
			game.machineCenter.AddComponent<FlossSwitcher>().cc = game;
			// The floss spinning in the machine shows from a sugar until the spin ends.
			game.animatedFloss = NewChild(game.machineCenter, "AnimatedFloss");
			game.animatedFloss.SetActive(false);
			game.flossCollision = NewChild(machine, "FlossCollision");
			game.flossCollision.SetActive(false);
			game.machineCollider = NewChild(machine, "MachineCollider");
			game.machineCollider.transform.localPosition = new Vector3(0f, 0f, -1f);
			game.machineCollider.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
			ConeTilt tilt = game.machineCollider.AddComponent<ConeTilt>();
			tilt.cone = coneAnimator;
			tilt.coneCollider = game.coneCollider;
			game.floss = NewChild(machine, "Floss");
			game.floss.transform.localPosition = new Vector3(0f, 0f, 1f);
			List<GameObject> models = new List<GameObject>();
			for (int i = 0; i < 4; i++)
			{
				Floss piece = NewChild<Floss>(game.floss, "Piece" + i);
				piece.transform.localPosition = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, i < 2 ? 0.5f : -0.5f, 0f);
				piece.gameObject.AddComponent<BoxCollider>().isTrigger = true;
				piece.cc = game;
				piece.topFloss = NewChild(piece.gameObject, "Top");
				piece.midFloss = NewChild(piece.gameObject, "Mid");
				piece.bottomFloss = NewChild(piece.gameObject, "Bottom");
				models.AddRange(new[] { piece.topFloss, piece.midFloss, piece.bottomFloss });
			}
			game.flossModels = models.ToArray();
			foreach (string blob in new[] { "sugar", "sugar2", "sugar3" })
			{
				GameObject sugar = NewChild(game.cone, blob);
				sugar.AddComponent<Animator>();
				sugar.SetActive(false);
				typeof(CottonCandy_GM).GetField(blob).SetValue(game, sugar);
			}
		}

		/// <summary>
		/// DogJump: the dog's spawner (DogJumpReset, the pet prefab it puts at the origin), the
		/// swipe launcher that reads the mouse and moves that dog, the camera that follows it.
		/// </summary>
		private static void DogJumpScene(GameObject inRoot, Component inManager)
		{
			DogJumpManager game = (DogJumpManager)inManager;
			DogJumpReset reset = NewChild<DogJumpReset>(inRoot, "DogJumpReset");
			reset.pet = Prefabs.NewPrefab("Dog");
			reset.launcher = NewChild<DogJumpLauncher>(inRoot, "DogJumpLauncher");
			reset.launcher.newPet = reset;
			game.gameCamera = NewChild<Camera>(inRoot, "GameCamera");
			game.gameCamera.gameObject.AddComponent<PVPDogCameraFollow>().targetNew = reset;
		}
	}
}
