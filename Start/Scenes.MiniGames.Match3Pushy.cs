using System;
using System.Collections.Generic;
using MiniGames.Match3;
using MiniGames.Pushy;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes of Match3 and Pushy: each game's own objects under its level root, as the scene
	/// files would hold them (blank art; the objects the code reads, casts at or instantiates).
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesMatch3Pushy(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_Match3", (root, manager) => FillMatch3(root, (Match3GameManager)manager));
			ioScenes.Add("MG_Pushy", (root, manager) => FillPushy(root, (PushyGameManager)manager));
		}

		#region Match3

		/// <summary>
		/// Match3: the camera looking at the 8 x 8 board (column c, row r at x c, y r, z 0) from in
		/// front; the board, its tile prefab (a unit 2D box the touch finds, its sprite); the chain;
		/// the phantoms' prefabs (one of each kind, with its health bar) and their spawn points above
		/// the board (one group for each size of wave); the attack values (10 a tile, more for longer
		/// chains: 5 tiles x1.5, 8 x2, the top combo at 12 x3) and the avatar's spot beside the board;
		/// the levels (the difficulty screen's "Level 1" to "Level 3", or a random one).
		/// </summary>
		private static void FillMatch3(GameObject inRoot, Match3GameManager inGame)
		{
			inGame.gameCamera = GameCamera(inRoot, new Vector3(3.5f, 5f, -30f), Vector3.zero);
			inGame.gameCamera.fieldOfView = inGame.gameCamFOV_16x9;
			inGame.gameBoard = NewChild<GameBoard>(inRoot, "GameBoard");
			inGame.gameBoard.spawnParent = inGame.gameBoard.transform;
			BoardTile tile = Template<BoardTile>(inRoot, "BoardTile");
			tile.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one;
			tile.tileSprite = NewChild<SpriteRenderer>(tile.gameObject, "Sprite");
			SetField(tile, "_tileModifier", TileModifierType.None);
			SetField(tile, "tileSprites", new Sprite[0]);
			SetField(tile, "tileSpriteHighlights", new Sprite[0]);
			SetField(tile, "tileModifiers", new[] { NewChild(tile.gameObject, "Sludge"), NewChild(tile.gameObject, "Spikes") });
			inGame.gameBoard.tilePrefab = tile.gameObject;
			inGame.chainer = NewChild<Chainer>(inRoot, "Chainer");

			WaveManager waves = NewChild<WaveManager>(inRoot, "Waves");
			inGame.waveManager = waves;
			HealthBar bar = Template<HealthBar>(inRoot, "PhantomHealthBar", typeof(HudTracker));
			bar.healthBar = NewChild<UISlider>(bar.gameObject, "Health");
			bar.powerBar = NewChild<UIProgressBar>(bar.gameObject, "Power");
			waves.phantomHealthBarPrefab = bar;
			List<EnemyPhantom> phantoms = new List<EnemyPhantom>();
			foreach (PhantomType type in Enum.GetValues(typeof(PhantomType)))
			{
				EnemyPhantom phantom = Template<EnemyPhantom>(inRoot, "Phantom" + type);
				phantom.phantomType = type;
				phantom.phantomAnimator = phantom.gameObject.AddComponent<Animator>();
				phantoms.Add(phantom);
			}
			waves.phantomPrefabs = phantoms.ToArray();
			waves.spawnGroups = new WaveManager.SpawnGroup[3];
			for (int size = 1; size <= 3; size++)
			{
				waves.spawnGroups[size - 1] = new WaveManager.SpawnGroup { spawns = new Transform[size] };
				for (int i = 0; i < size; i++)
				{
					waves.spawnGroups[size - 1].spawns[i] = NewChild(inRoot, "Spawn" + size + "_" + i).transform;
					waves.spawnGroups[size - 1].spawns[i].position = new Vector3(3.5f + 3f * (i - (size - 1) * 0.5f), 10f, 0f);
				}
			}

			AttackManager attacks = NewChild<AttackManager>(inRoot, "Attacks");
			inGame.attackManager = attacks;
			attacks.baseDamagePerTile = 10f;
			attacks.comboValues = new[]
			{
				new AttackManager.ComboValues { threshold = 5, multiplier = 1.5f },
				new AttackManager.ComboValues { threshold = 8, multiplier = 2f },
				new AttackManager.ComboValues { threshold = 12, multiplier = 3f }
			};
			attacks.shakeCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
			attacks.playerHeightAnimation = NewChild<Animation>(inRoot, "AvatarJump");
			inGame.avatarSpawnPos = NewChild(attacks.playerHeightAnimation.gameObject, "AvatarSpot").transform;
			inGame.avatarSpawnPos.position = new Vector3(-2.5f, 0f, 0f);

			Match3LevelManager levels = NewChild<Match3LevelManager>(inRoot, "Levels");
			inGame.levelManager = levels;
			levels.boardLayouts = new[] { new BoardLayout { name = "Open", layout = string.Join("\n", new string('0', 8), new string('0', 8), new string('0', 8), new string('0', 8), new string('0', 8), new string('0', 8), new string('0', 8), new string('0', 8)) } };
			levels.levels = new[]
			{
				Match3Level(new PhantomInfo { type = PhantomType.Standard, health = 60f, attackDamageBase = 20f, attackDamageMaxBonus = 10f, turnsToAttack = 2 }),
				Match3Level(new PhantomInfo { type = PhantomType.Standard, health = 80f, attackDamageBase = 20f, attackDamageMaxBonus = 10f, turnsToAttack = 2 },
					new PhantomInfo { type = PhantomType.Spiky, health = 80f, attackDamageBase = 30f, attackDamageMaxBonus = 10f, turnsToAttack = 3 }),
				Match3Level(new PhantomInfo { type = PhantomType.Heavy, health = 300f, attackDamageBase = 110f, attackDamageMaxBonus = 0f, turnsToAttack = 1 })
			};
			FillScene(inGame, inRoot);
		}

		/// <summary>A level on the open board: one wave of the given phantoms.</summary>
		private static LevelInfo Match3Level(params PhantomInfo[] inPhantoms)
		{
			return new LevelInfo { boardLayoutIndex = 0, waves = new[] { new WaveInfo { phantoms = inPhantoms } } };
		}

		#endregion

		#region Pushy

		/// <summary>
		/// Pushy: the camera above the pool deck (x from the fall edge at -4.25..-6.25 on the left to
		/// 9..12.75 on the right, z from -6 to 6), looking down; the two platforms the avatars start on
		/// (player 1 at z 3, player 2 at z -3); the mover prefab (its body a capsule the prizes meet);
		/// the floaters' spawn points off the right edge (four small lanes, two large), the floater
		/// prefab (its four looks, one colour set each, its prize bag; a trigger sphere on a kinematic
		/// body) and no stored patterns (each side makes its own); the results' counters and their
		/// close tween (7101) that leads to the rematch question; the game's sounds.
		/// </summary>
		private static void FillPushy(GameObject inRoot, PushyGameManager inGame)
		{
			inGame.gameCamera = GameCamera(inRoot, new Vector3(3f, 25f, 0f), new Vector3(90f, 0f, 0f));
			inGame.player1 = new PushyGameManager.Player { platformTransform = NewChild(inRoot, "Platform1").transform };
			inGame.player1.platformTransform.position = new Vector3(4f, 0f, 3f);
			inGame.player2 = new PushyGameManager.Player { platformTransform = NewChild(inRoot, "Platform2").transform };
			inGame.player2.platformTransform.position = new Vector3(4f, 0f, -3f);
			PushyInputHandler mover = Template<PushyInputHandler>(inRoot, "Mover");
			mover.gameObject.AddComponent<CapsuleCollider>();
			mover.localHighlight = NewChild(mover.gameObject, "Highlight").transform;
			mover.splashFX = NewChild(mover.gameObject, "Splash");
			mover.moveSpeed = 4f;
			mover.turnSpeed = 360f;
			inGame.inputHandler = mover;

			PushyObstacleManager obstacles = NewChild<PushyObstacleManager>(inRoot, "Obstacles");
			inGame.obstacleManager = obstacles;
			obstacles.gameData = ScriptableObject.CreateInstance<PushyData_Scriptable>();
			Transform[] small = new Transform[4], large = new Transform[2];
			for (int i = 0; i < small.Length; i++)
			{
				small[i] = NewChild(inRoot, "SmallLane" + i).transform;
				small[i].position = new Vector3(14f, 0f, -4.5f + 3f * i);
			}
			for (int i = 0; i < large.Length; i++)
			{
				large[i] = NewChild(inRoot, "LargeLane" + i).transform;
				large[i].position = new Vector3(15f, 0f, -3f + 6f * i);
			}
			SetField(obstacles, "_spawnPoints_Small", small);
			SetField(obstacles, "_spawnPoints_Large", large);
			SetField(obstacles, "_xMinPrize", 8f);
			SetField(obstacles, "_xMaxPrize", 6f);
			PushyObstacle floater = Template<PushyObstacle>(inRoot, "Floater");
			floater.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			floater.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			PushyObstacle.AccessoryColors[] colors = { new PushyObstacle.AccessoryColors { redColor = Color.red, greenColor = Color.green, blueColor = Color.blue } };
			floater.snorkleObstacle = NewChild<Animator>(floater.gameObject, "Snorkle");
			floater.beachBallObstacle = NewChild<Animator>(floater.gameObject, "BeachBall");
			floater.tubeObstacle = NewChild<Animator>(floater.gameObject, "Tube");
			floater.heavyObstacle = NewChild<Animator>(floater.gameObject, "Heavy");
			floater.snorkleColors = floater.beachBallColors = floater.tubeColors = floater.heavyShortsColors = colors;
			floater.prize = NewChild(floater.gameObject, "Prize");
			floater.prizeFX = NewChild(floater.gameObject, "PrizeFX");
			obstacles.obstacle = floater;

			PushyUIManager ui = NewChild<PushyUIManager>(inRoot, "UI");
			inGame.uiManager = ui;
			FillScene(inGame, inRoot);
			foreach (UILabel label in new[] { ui.lbl_resultsPop_score, ui.lbl_resultsPop_bonusGems, ui.lbl_resultsPop_gemsEarned })
			{
				label.gameObject.AddComponent<UI_Tick>();
			}
			BreakoutTween(ui.pop_levelResultsWin, 7101, ui.resultsPopupClose_tweenComplete);
			GameAudio<PushyAudio>(inRoot);
		}

		#endregion
	}
}
