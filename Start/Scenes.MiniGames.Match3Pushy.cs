using System;
using System.Collections.Generic;
using MiniGames.Match3;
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
	}
}
