using System;
using System.Collections.Generic;
using System.Reflection;
using MiniGames;
using MiniGames.Marbles;
using MiniGames.Marbles.DPhysics;
using MiniGames.PVPStack;
using MiniGames.UI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The levels of the PVP games Marbles and PVPStack: each game's own objects under its level
	/// root, as the scene files would hold them (blank art; the objects the code reads, casts at or
	/// instantiates).
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesMarblesStack(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_Marbles", (root, manager) => FillMarbles(root, (MarblesGameManager)manager));
			ioScenes.Add("MG_PVPStack", (root, manager) => FillStack(root, (PVPStackGame)manager));
		}

		#region Marbles

		/// <summary>
		/// Marbles: the ring (radius 20, 2000 engine units) on the ground the drags cast at; the
		/// camera on its anchor above the ring; the placer whose marble holder sits at the ring's
		/// edge (20 + 2 along the placer's aim), the flicker and its shot arrow; the shooter at the
		/// holder; one level: six blue marbles (seat 0's) and six red ones (seat 1's) placed by its
		/// spawners, the red one at (0, 12) on the line of the first shot; its item in the level
		/// select window; the scenery of its world; the two avatars' seats.
		/// </summary>
		private static void FillMarbles(GameObject inRoot, MarblesGameManager inGame)
		{
			inGame.ringRadius = 2000;
			BoxCollider ground = NewChild<BoxCollider>(inRoot, "Ground");
			ground.gameObject.layer = LayerMask.NameToLayer("MiniGame");
			ground.size = new Vector3(100f, 1f, 100f);
			ground.center = new Vector3(0f, -0.5f, 0f);
			LayerMask groundMask = 1 << ground.gameObject.layer;

			inGame.GameCamera = NewChild<MarblesCamera>(inRoot, "CameraRig");
			inGame.GameCamera.cameraAnchor = NewChild(inGame.GameCamera.gameObject, "Anchor").transform;
			GameCamera(inRoot, new Vector3(0f, 60f, 0f), new Vector3(90f, 0f, 0f)).transform.SetParent(inGame.GameCamera.cameraAnchor, true);

			inGame.Placer = NewChild<MarblePlacer>(inRoot, "Placer");
			inGame.Placer.gameManager = inGame;
			inGame.Placer.raycastLayerMask = groundMask;
			inGame.Placer.marbleHolder = NewChild(inGame.Placer.gameObject, "MarbleHolder").transform;
			inGame.Placer.marbleHolder.localPosition = new Vector3(0f, 0f, 22f);

			// a marble is a scene root: its body moves it (a marble under a parent stays at the parent)
			inGame.Shooter = MarbleObject(NewChild(inRoot, "Shooter"), true, 0);
			inGame.Shooter.transform.SetParent(null);
			inGame.Shooter.transform.position = inGame.Placer.marbleHolder.position;
			inGame.Shooter.gameObject.SetActive(false);

			inGame.Flicker = NewChild<MarbleFlicker>(inRoot, "Flicker");
			inGame.Flicker.shooterMarble = inGame.Shooter;
			inGame.Flicker.raycastLayerMask = groundMask;
			MarblesShotPointer arrow = NewChild<MarblesShotPointer>(inRoot, "ShotPointer");
			arrow.shooterMarble = inGame.Shooter.transform;
			arrow.arrowLength = NewChild(arrow.gameObject, "Arrow").transform;
			arrow.arrowRenderer = arrow.arrowLength.gameObject.AddComponent<MeshRenderer>();
			arrow.arrowRenderer.material = new Material(Shader.Find("Unlit/Texture"));
			arrow.arrowGradient = new Gradient();
			arrow.stretchAnimation = arrow.arrowLength.gameObject.AddComponent<Animation>();
			arrow.stretchAnimation.clip = new AnimationClip();
			arrow.gameObject.SetActive(false);
			inGame.Flicker.shotPointer = arrow;

			Marble blue = MarbleObject(Template(inRoot, "MarbleBlue"), false, 0);
			Marble red = MarbleObject(Template(inRoot, "MarbleRed"), false, 1);
			MarblesLevel level = Template<MarblesLevel>(inRoot, "LevelRing");
			Vector2[] blues = { new Vector2(6f, -6f), new Vector2(-6f, -6f), new Vector2(12f, 0f), new Vector2(-12f, 0f), new Vector2(6f, 14f), new Vector2(-6f, 14f) };
			Vector2[] reds = { new Vector2(0f, 12f), new Vector2(3f, -9f), new Vector2(-3f, -9f), new Vector2(9f, 4f), new Vector2(-9f, 4f), new Vector2(4f, 8f) };
			for (int i = 0; i < 12; i++)
			{
				MarbleSpawner spawner = NewChild<MarbleSpawner>(level.gameObject, "Spawner" + i);
				Vector2 at = i < 6 ? reds[i] : blues[i - 6];
				spawner.transform.localPosition = new Vector3(at.x, 0f, at.y);
				spawner.marbleType = i < 6 ? MarbleSpawner.MarbleType.Red : MarbleSpawner.MarbleType.Blue;
				spawner.blueMarblePrefab = blue;
				spawner.redMarblePrefab = red;
				level.mSpawners.Add(spawner);
			}
			inGame.Levels = new List<MarblesLevel> { level };

			MarblesWorldManager.MarbleWorld world = new MarblesWorldManager.MarbleWorld { worldGeometry = NewChild(inRoot, "WorldRing"), avatarStandLeft = NewChild(inRoot, "StandLeft"), avatarStandRight = NewChild(inRoot, "StandRight") };
			inGame.worldManager = NewChild<MarblesWorldManager>(inRoot, "Worlds");
			inGame.worldManager.worlds = new List<MarblesWorldManager.MarbleWorld> { world };
			inGame.worldManager.currentWorld = world;

			inGame.uiManager = NewChild<MarblesUIManager>(inRoot, "UI");
			inGame.uiManager.levelSelectWindow = NewChild(inGame.uiManager.gameObject, "LevelSelect");
			inGame.uiManager.levelSelectWindow.SetActive(false);
			MarblesUI_LevelItem item = NewChild<MarblesUI_LevelItem>(inGame.uiManager.levelSelectWindow, "Level0");
			item.window = inGame.uiManager.levelSelectWindow;
			FillScene(item, item.gameObject, 1);
			inGame.Player1 = new MarblesGameManager.Player { position = NewChild(inRoot, "Seat1").transform };
			inGame.Player2 = new MarblesGameManager.Player { position = NewChild(inRoot, "Seat2").transform };
			FillScene(inGame, inRoot);
			inGame.uiManager.howToPlay.SetActive(false);
			inGame.uiManager.results.SetActive(false);
		}

		/// <summary>
		/// A marble: its body in the game's physics (a circle 1.3 across-radius, as its look is 2.6
		/// wide), the joint that pulls its look (a rigidbody of its own, off gravity: it rolls on
		/// the ring), its effects and shadow.
		/// </summary>
		private static Marble MarbleObject(GameObject inObject, bool inShooter, int inOwner)
		{
			RBody body = inObject.AddComponent<RBody>();
			body.colliderType = ColliderEnum.Circle;
			body.radius = 1.3f;
			inObject.AddComponent<ConfigurableJoint>();
			Marble marble = inObject.AddComponent<Marble>();
			marble.isShooter = inShooter;
			marble.ownershipIndex = inOwner;
			marble.marbleVisual = NewChild<Rigidbody>(inObject, "Look");
			marble.marbleVisual.useGravity = false;
			marble.marbleVisual.transform.localScale = new Vector3(2.6f, 2.6f, 2.6f);
			marble.earnedEffect = NewChild<ParticleSystem>(inObject, "EarnedFX");
			marble.highlightEffect = NewChild<ParticleSystem>(inObject, "HighlightFX");
			marble.collisionEffect = NewChild<ParticleSystem>(inObject, "CollisionFX");
			marble.shadow = NewChild(inObject, "Shadow");
			return marble;
		}

		#endregion

		#region PVPStack

		/// <summary>
		/// PVPStack: the round's settings (60 s; a combo pays 5, from the third in a row 10, from
		/// the fifth 20; the 10th and 20th layer pay 25 and 50 to the first there); four cake kinds
		/// and colours; each player's side (seat, camera, stacker, effects): the stackers 10 apart,
		/// their layers (2 long, 0.5 high) sliding 3 either side along x, half a layer's length of
		/// overhang allowed; the cake layer prefab (its kinematic body, whole and broken looks,
		/// pieces with bodies, materials), the frosting bag, the bonus flag; the UI: how-to-play (10
		/// s, or its close), the ready-go countdown (3 s), the round timer, the judging screen's four
		/// categories with a mark each side.
		/// </summary>
		private static void FillStack(GameObject inRoot, PVPStackGame inGame)
		{
			typeof(MiniGameBase<PVPStackGame, PVPStackData>).GetField("_miniGameData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(inGame, new PVPStackData
			{
				gemComboLevels = new[] { 1, 3, 5 },
				gemComboLevelAmounts = new[] { 5, 10, 20 },
				stackBonusHeights = new[] { 10, 20 },
				stackBonusGemAmounts = new[] { 25, 50 }
			});
			inGame.layers = new List<LayerType> { LayerType.StripesVertical, LayerType.Flowers, LayerType.Arches, LayerType.Swirl };
			inGame.cakeColors = new List<Color> { Color.white, Color.yellow, Color.magenta, Color.cyan };
			inGame.frostingColors = new List<Color> { Color.red, Color.blue, Color.green, Color.white };
			inGame.avatarUICam = NewChild<Camera>(inRoot, "AvatarUICamera");
			inGame.bonusHeightIndicatorPrefab = Template(inRoot, "BonusHeight");
			NewChild(inGame.bonusHeightIndicatorPrefab, "Open");
			NewChild(inGame.bonusHeightIndicatorPrefab, "Claimed").SetActive(false);

			Material cake = new Material(Shader.Find("Unlit/Texture")) { name = "Cake" };
			Material frosting = new Material(Shader.Find("Unlit/Texture")) { name = "Frosting" };
			CakeLayer layer = Template<CakeLayer>(inRoot, "CakeLayer");
			layer.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			layer.cakeLayer = NewChild(layer.gameObject, "Cake");
			layer.layerGraphics = NewChild(layer.cakeLayer, "Graphics");
			NewChild<MeshRenderer>(layer.layerGraphics, "Model").sharedMaterials = new[] { cake, frosting };
			layer.brokenCakeLayer = NewChild(layer.gameObject, "Broken");
			for (int i = 0; i < 2; i++)
			{
				NewChild<Rigidbody>(layer.brokenCakeLayer, "Piece" + i);
			}
			layer.brokenCakeLayer.SetActive(false);
			layer.sharedCakeMat = cake;
			layer.sharedFrostingMat = frosting;

			inGame.player1 = StackSide(inRoot, "Player1", -5f, layer);
			inGame.player2 = StackSide(inRoot, "Player2", 5f, layer);

			PVPStackUI ui = NewChild<PVPStackUI>(inRoot, "UI");
			SetField(inGame, "_uiManager", ui);
			ui.howToPlayScreen = NewChild<MGUITimedGroup>(ui.gameObject, "HowToPlay");
			MGUITimedGroup countdown = NewChild<MGUITimedGroup>(ui.gameObject, "ReadyGo");
			SetField(countdown, "_timeToDisplay", 3f);
			ui.readyGoCountdown = countdown;
			ui.roundTimer = NewChild<MGUITimerGroup>(ui.gameObject, "RoundTimer");
			ui.judgementScreen = NewChild(ui.gameObject, "Judging");
			foreach (JudgingCategory category in Enum.GetValues(typeof(JudgingCategory)))
			{
				JudgeCategoryUI judged = NewChild<JudgeCategoryUI>(ui.judgementScreen, category.ToString());
				judged.player1Mark = NewChild(judged.gameObject, "Player1Mark");
				judged.player2Mark = NewChild(judged.gameObject, "Player2Mark");
				ui.categories.Add(judged);
			}
			ui.player1HeightBonus = NewChild(NewChild(ui.gameObject, "Player1Bonus"), "HeightBonus");
			ui.player2HeightBonus = NewChild(NewChild(ui.gameObject, "Player2Bonus"), "HeightBonus");
			FillScene(inGame, inRoot);
			foreach (MGUIGroup group in ui.GetComponentsInChildren<MGUIGroup>(true))
			{
				FillScene(group, group.gameObject, 1);
				group.gameObject.SetActive(false);
			}
			ui.judgementScreen.SetActive(false);
			ui.judgementScreen_OKbuttonGroup.SetActive(false);
			ui.waitingForOtherPlayerScreen.SetActive(false);
		}

		/// <summary>A player's side: the avatar's seat, the camera behind the stack, the stacker and its frosting bag, the effects.</summary>
		private static PVPStackGame.Player StackSide(GameObject inRoot, string inName, float inX, CakeLayer inLayer)
		{
			GameObject side = NewChild(inRoot, inName);
			side.transform.localPosition = new Vector3(inX, 0f, 0f);
			Stacker stacker = NewChild<Stacker>(side, "Stacker");
			stacker.stackMode = Stacker.StackMode.SingleAxisX;
			stacker.stackObjectPrefab = inLayer;
			stacker.stackObjectLength = 2f;
			stacker.stackObjectHeight = 0.5f;
			stacker.xBounds = 3f;
			stacker.allowedOverhang = 0.5f;
			stacker.frostingBag = NewChild(stacker.gameObject, "FrostingBag");
			stacker.frostingBag.transform.localPosition = new Vector3(0f, 2f, 0f);
			stacker.frostingBagAnim = stacker.frostingBag.AddComponent<Animation>();
			stacker.frostingBagFx = NewChild<ParticleSystem>(stacker.frostingBag, "Shower");
			Camera camera = NewChild<Camera>(side, "Camera");
			camera.transform.localPosition = new Vector3(0f, 2f, -8f);
			return new PVPStackGame.Player
			{
				position = NewChild(side, "Seat").transform,
				gameCam = camera,
				stacker = stacker,
				cakeFallCamFX = NewChild<ParticleSystem>(camera.gameObject, "CakeFallFX"),
				winnerFX = NewChild<ParticleSystem>(side, "WinnerFX"),
				glowLineRenderer = NewChild<MeshRenderer>(side, "GlowLine")
			};
		}

		#endregion
	}
}
