using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.MadLibs;
using MiniGames.MatchingCube;
using MiniGames.PVPCheckers;
using MiniGames.PVPHotAirBalloon;
using MiniGames.PVPWoodChop;
using MiniGames.UI;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes of the minigames M–P (MadLibs, Marbles, Match3, MatchingCube, MazeRunner and the
	/// PVP games Checkers, HotAirBalloon, Stack and WoodChop): each game's own objects under its
	/// level root, as the scene files would hold them (blank art; the objects the code reads, casts
	/// at, finds by name or instantiates).
	/// </summary>
	public static partial class Scenes
	{
		static partial void AddMiniGameScenesMtoP(Dictionary<string, Action<GameObject, Component>> ioScenes)
		{
			ioScenes.Add("MG_MadLibs", (root, manager) => FillMadLibs(root, (MadLibsGameManager)manager));
			ioScenes.Add("MG_PVPCheckers", (root, manager) => FillCheckers(root, (CheckerManager)manager));
			ioScenes.Add("MG_MatchingCube", (root, manager) => FillMatchingCube(root, (MatchingCubeGameManager)manager));
			ioScenes.Add("MG_PVPHotAirBalloon", (root, manager) => FillHotAirBalloon(root, (PVPHotAirBalloonGameManager)manager));
			ioScenes.Add("MG_PVPWoodChop", (root, manager) => FillWoodChop(root, (PVPWoodChopGameManager)manager));
		}

		#region MadLibs

		/// <summary>
		/// MadLibs: the round's server in the scene (MadLibsFakeServer, stories and words from the
		/// charts), the floor's four quadrants around the origin that the avatar stands in, a word
		/// sign with its geyser in each (choice 0 front left, 1 front right, 2 back left, 3 back right).
		/// </summary>
		private static void FillMadLibs(GameObject inRoot, MadLibsGameManager inGame)
		{
			for (int i = 0; i < 4; i++)
			{
				MadLibsWordSign sign = NewChild<MadLibsWordSign>(inRoot, "Sign" + i);
				sign.transform.localPosition = new Vector3(i % 2 == 0 ? -3f : 3f, 0f, i < 2 ? 3f : -3f);
				MadLibsGeyser geyser = NewChild<MadLibsGeyser>(sign.gameObject, "Geyser");
				SetField(geyser, "_animator", geyser.gameObject.AddComponent<Animator>());
				SetField(geyser, "_flipFX", NewChild(geyser.gameObject, "FlipFX"));
				SetField(geyser, "_geyser", NewChild(geyser.gameObject, "Water"));
				SetField(sign, "_wordOptionIndex", i);
				SetField(sign, "_wordLabel", NewChild<UILabel>(sign.gameObject, "Word"));
				SetField(sign, "_geyser", geyser);
			}
			// The signs first, so they start listening before the round's server sends the first words.
			FillScene(inGame, inRoot);
		}

		#endregion

		#region PVPCheckers

		/// <summary>
		/// PVPCheckers: the board's 32 dark squares on the ground (row r, column c at x 2c + r % 2,
		/// z r; row 0 the player's side), each a unit box that the touches cast at, with its move
		/// highlight; the camera above it looking down; the two pieces (the player's and the
		/// opponent's), the coin pile and gem bag a capture drops, the two avatars' platforms; the
		/// results' gem counters tick.
		/// </summary>
		private static void FillCheckers(GameObject inRoot, CheckerManager inGame)
		{
			GameBoard board = NewChild<GameBoard>(inRoot, "GameBoard");
			board.gameCamera = GameCamera(inRoot, new Vector3(3.5f, 12f, 3.5f), new Vector3(90f, 0f, 0f));
			board.alphaCoin = CheckerPiecePrefab(inRoot, "AlphaCoin", CheckerPiece.CheckerType.Player);
			board.phantomCoin = CheckerPiecePrefab(inRoot, "PhantomCoin", CheckerPiece.CheckerType.NetworkPlayer);
			GameObject highlight = Template(inRoot, "CellHighlight");
			board.boardSquares = new List<GameBoardCell>();
			for (int row = 0; row < 8; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					GameBoardCell cell = NewChild<GameBoardCell>(board.gameObject, "Cell" + row + col);
					cell.transform.position = new Vector3(2 * col + row % 2, 0f, row);
					cell.gameObject.AddComponent<BoxCollider>();
					cell.highlightPrefab = highlight;
					board.boardSquares.Add(cell);
				}
			}
			inGame.gameBoard = board;
			inGame.player1 = CheckersSeat(inRoot, "Player1", -2f);
			inGame.player2 = CheckersSeat(inRoot, "Player2", 9f);
			inGame.coinPile = Template(inRoot, "CoinPile");
			inGame.gemBag = Template(inRoot, "GemBag");
			CheckersMinigameUIManager ui = NewChild<CheckersMinigameUIManager>(inRoot, "UI");
			inGame.uiManager = ui;
			FillScene(inGame, inRoot);
			foreach (UILabel label in new[] { ui.lbl_resultsPop_gemsEarned, ui.lbl_resultsPop_bonusGems, ui.lbl_resultsPop_totalGemsEarned })
			{
				label.gameObject.AddComponent<UI_Tick>();
			}
		}

		/// <summary>A side's platform (the avatar's seat) beside the board, its turn highlight off.</summary>
		private static CheckerManager.Player CheckersSeat(GameObject inRoot, string inName, float inZ)
		{
			GameObject platform = NewChild(inRoot, inName + "Platform");
			platform.transform.position = new Vector3(3.5f, 0f, inZ);
			GameObject highlight = NewChild(platform, "Highlight");
			highlight.SetActive(false);
			return new CheckerManager.Player { platformPosition = platform.transform, platformHighlight = highlight };
		}

		/// <summary>A piece: its standard and king looks (the king hidden) with their animators and clips, its highlights and explosions (off), its body (moved by tweens, not by gravity).</summary>
		private static CheckerPiece CheckerPiecePrefab(GameObject inRoot, string inName, CheckerPiece.CheckerType inType)
		{
			CheckerPiece piece = Template<CheckerPiece>(inRoot, inName);
			piece.checkerType = inType;
			piece.standard = NewChild(piece.gameObject, "Standard");
			piece.standardAnim = piece.standard.AddComponent<Animator>();
			piece.king = NewChild(piece.gameObject, "King");
			piece.king.SetActive(false);
			piece.kingAnim = piece.king.AddComponent<Animator>();
			piece.standardBreak = new AnimationClip();
			piece.standardJump = new AnimationClip();
			piece.kingDie = new AnimationClip();
			piece.kingJump = new AnimationClip();
			piece.kingKing = new AnimationClip();
			piece.rb = piece.gameObject.AddComponent<Rigidbody>();
			piece.rb.isKinematic = true;
			foreach (string part in new[] { "coinHighlight", "kingHighlight", "blueHighlight", "coinExplosion", "kingExplosion" })
			{
				GameObject child = NewChild(piece.gameObject, part);
				child.SetActive(false);
				typeof(CheckerPiece).GetField(part).SetValue(piece, child);
			}
			return piece;
		}

		#endregion

		#region PVPHotAirBalloon

		/// <summary>
		/// PVPHotAirBalloon: the camera (the main one) looking at two balloons on the ground, the
		/// player's on the left (x -3) and the opponent's on the right (x 3), each an envelope that
		/// taps blow up (8 quick taps fill it), three ropes (x -0.75, 0, 0.75 from its middle, 5
		/// high) that a sideways stroke cuts one at a time, then upward swipes float it; the
		/// avatars' seats in the baskets; the touch trail on the plane before the ropes.
		/// </summary>
		private static void FillHotAirBalloon(GameObject inRoot, PVPHotAirBalloonGameManager inGame)
		{
			GameCamera(inRoot, new Vector3(0f, 2.5f, -10f), Vector3.zero);
			inGame.player1.position = Balloon(inRoot, "PlayerBalloon", -3f, true);
			inGame.player2.position = Balloon(inRoot, "OpponentBalloon", 3f, false);
			FillScene(inGame, inRoot);
		}

		private static Transform Balloon(GameObject inRoot, string inName, float inX, bool inLocal)
		{
			GameObject balloon = NewChild(inRoot, inName);
			balloon.transform.localPosition = new Vector3(inX, 0f, 0f);
			PVPHotAirBalloonBlowUp blowUp = balloon.AddComponent<PVPHotAirBalloonBlowUp>();
			SetField(blowUp, "_objectToScale", NewChild(balloon, "Envelope").transform);
			SetField(blowUp, "_targetScale", 1f);
			SetField(blowUp, "_isLocal", inLocal);
			SetField(blowUp, "_deaccelerationRate", 1f);
			SetField(blowUp, "_speedRange", new Vector2(-0.25f, 1f));
			PVPHotAirBalloonCutRopes cutRopes = balloon.AddComponent<PVPHotAirBalloonCutRopes>();
			SetField(cutRopes, "_isLocal", inLocal);
			List<PVPHotAirBalloonRope> ropes = new List<PVPHotAirBalloonRope>();
			for (int i = 0; i < 3; i++)
			{
				PVPHotAirBalloonRope rope = NewChild<PVPHotAirBalloonRope>(balloon, "Rope" + i);
				rope.transform.localPosition = new Vector3(0.75f * (i - 1), 0f, 0f);
				SetField(rope, "_cutRopes", cutRopes);
				ropes.Add(rope);
			}
			SetField(cutRopes, "_ropes", ropes);
			SetField(balloon.AddComponent<PVPHotAirBalloonFloatUp>(), "_isLocal", inLocal);
			PVPHotAirBalloonBalloonController controller = balloon.AddComponent<PVPHotAirBalloonBalloonController>();
			SetField(controller, "_blowUp", blowUp);
			SetField(controller, "_cutRopes", cutRopes);
			SetField(controller, "_floatUp", balloon.GetComponent<PVPHotAirBalloonFloatUp>());
			return NewChild(balloon, "Seat").transform;
		}

		#endregion

		#region PVPWoodChop

		/// <summary>
		/// PVPWoodChop: the camera (the main one) looking at two trees, the player's on the left
		/// (x -3) and the opponent's on the right (x 3), each with its chopper standing at it (a tap
		/// left or right of the tree chops that side); the pool of tree tiles (a clear one, one with
		/// a branch on the left, one on the right, a gem slot each side) and the chop effects; the
		/// start countdown shows for 3 s.
		/// </summary>
		private static void FillWoodChop(GameObject inRoot, PVPWoodChopGameManager inGame)
		{
			GameCamera(inRoot, new Vector3(0f, 2f, -10f), Vector3.zero);
			GameObject gemFX = Template(inRoot, "GemFX");
			List<PVPWoodChopTreeTile> tiles = new List<PVPWoodChopTreeTile>
			{
				WoodChopTile(inRoot, "TileClear", false, false, gemFX),
				WoodChopTile(inRoot, "TileBranchLeft", true, false, gemFX),
				WoodChopTile(inRoot, "TileBranchRight", false, true, gemFX)
			};
			GameObject[] effects = { Template(inRoot, "WoodChunkFX"), Template(inRoot, "WoodHitFX"), Template(inRoot, "TrunkFallFX"), gemFX };
			GameObjectPoolManager pool = NewChild<GameObjectPoolManager>(inRoot, "Pool");
			pool.allowPoolsToGrow = true;
			List<GameObjectPoolManager.ObjectPool> pools = new List<GameObjectPoolManager.ObjectPool>();
			foreach (GameObject prefab in new[] { tiles[0].gameObject, tiles[1].gameObject, tiles[2].gameObject }.Concat(effects))
			{
				pools.Add(new GameObjectPoolManager.ObjectPool { prefab = prefab, poolSize = 8 });
			}
			pool.objectsToPool = pools.ToArray();
			SetField(inGame, "_pool", pool);
			for (int side = 0; side < 2; side++)
			{
				bool local = side == 0;
				PVPWoodChopTree tree = NewChild<PVPWoodChopTree>(inRoot, local ? "PlayerTree" : "OpponentTree");
				tree.transform.localPosition = new Vector3(local ? -3f : 3f, 0f, 0f);
				SetField(tree, "_isLocal", local);
				SetField(tree, "_tilePrefabs", tiles);
				SetField(tree, "_woodChunkFX", effects[0]);
				SetField(tree, "_woodHitFX", effects[1]);
				SetField(tree, "_trunkFallFX", effects[2]);
				PVPWoodChopPlayer chopper = NewChild<PVPWoodChopPlayer>(tree.gameObject, "Chopper");
				SetField(chopper, "_isLocal", local);
				SetField(chopper, "_targetTree", tree);
				SetField(chopper, "_playerPivot", tree.transform);
				SetField(chopper, "_artGroup", NewChild(chopper.gameObject, "Art").transform);
				SetField(chopper, "_dazedFX", NewChild(chopper.gameObject, "DazedFX"));
				SetField(chopper, "_animator", chopper.gameObject.AddComponent<Animator>());
				SetField(chopper, "_leftSidePos", new Vector3(-1f, 0f, 0f));
				SetField(chopper, "_rightSidePos", new Vector3(1f, 0f, 0f));
			}
			PVPWoodChopUIManager ui = NewChild<PVPWoodChopUIManager>(inRoot, "UI");
			SetField(inGame, "_uiManager", ui);
			MGUITimedGroup countdown = NewChild<MGUITimedGroup>(ui.gameObject, "StartCountdown");
			SetField(countdown, "_timeToDisplay", 3f);
			SetField(ui, "_grp_startCountdown", countdown);
			FillScene(inGame, inRoot);
		}

		/// <summary>A tree tile prefab: its branch (an obstacle) on one side or none, a gem slot each side.</summary>
		private static PVPWoodChopTreeTile WoodChopTile(GameObject inRoot, string inName, bool inBranchLeft, bool inBranchRight, GameObject inGemFX)
		{
			PVPWoodChopTreeTile_Simple tile = Template<PVPWoodChopTreeTile_Simple>(inRoot, inName);
			SetField(tile, "_hasLeftObstacle", inBranchLeft);
			SetField(tile, "_hasRightObstacle", inBranchRight);
			GameObject[] branch = inBranchLeft || inBranchRight ? new[] { NewChild(tile.gameObject, "Branch") } : new GameObject[0];
			SetField(tile, "_obstacles", branch);
			SetField(tile, "_obstacleFX", new GameObject[0]);
			SetField(tile, "_treeLimb", NewChild(tile.gameObject, "Limb"));
			SetField(tile, "_branchFX", NewChild(tile.gameObject, "BranchFX"));
			foreach (string side in new[] { "Left", "Right" })
			{
				PVPWoodChopGem gem = NewChild<PVPWoodChopGem>(tile.gameObject, "Gem" + side);
				gem.transform.localPosition = new Vector3(side == "Left" ? -1f : 1f, 0f, 0f);
				GameObject[] looks = new GameObject[6];
				for (int i = 0; i < looks.Length; i++)
				{
					looks[i] = NewChild(gem.gameObject, "Look" + i);
					looks[i].SetActive(false);
					NewChild(looks[i], "Sparkle");
				}
				SetField(gem, "_gemObjects", looks);
				SetField(gem, "_gemFXPrefab", inGemFX);
				SetField(tile, "_gemObject" + side, gem);
			}
			return tile;
		}

		#endregion

		#region MatchingCube

		/// <summary>
		/// MatchingCube: the camera 10 in front of the cube holder (the 4 x 4 x 4 cube is dealt
		/// around it), the input on it; the cube prefab (a unit box on the touch layer that the taps
		/// cast at, its icon, the two outlines) and the explosion; the avatars' places either side;
		/// the end popup with its counters.
		/// </summary>
		private static void FillMatchingCube(GameObject inRoot, MatchingCubeGameManager inGame)
		{
			inGame.gameCamera = GameCamera(inRoot, new Vector3(0f, 0f, -10f), Vector3.zero);
			inGame.cubeHolder = NewChild<CubeHolder>(inRoot, "CubeHolder");
			GameObject cube = Template(inRoot, "Cube", typeof(MatchingCubeCube));
			cube.layer = LayerMask.NameToLayer("TouchCollision");
			cube.AddComponent<BoxCollider>();
			NewChild<MeshRenderer>(cube, "Icon_Mesh").material = new Material(Shader.Find("Unlit/Texture"));
			NewChild(cube, "Outline_Yellow").SetActive(false);
			NewChild(cube, "Outline_Green").SetActive(false);
			inGame.cubeHolder.cubePrefab = cube;
			inGame.cubeHolder.cubeExplode = Template(inRoot, "CubeExplode");
			inGame.input = inGame.gameObject.AddComponent<MatchingCubeInputHandler>();
			inGame.input.cubeHolder = inGame.cubeHolder;
			inGame._avatarPos1 = NewChild(inRoot, "AvatarPos1");
			inGame._avatarPos1.transform.localPosition = new Vector3(-5f, -2f, 0f);
			inGame._avatarPos2 = NewChild(inRoot, "AvatarPos2");
			inGame._avatarPos2.transform.localPosition = new Vector3(5f, -2f, 0f);
			FillScene(inGame, inRoot);
			// the end popup: its labels, the gem and match counts ticking up
			MatchingCubeEndGamePopUp end = inGame.uiManager.groupEndGamePopup.AddComponent<MatchingCubeEndGamePopUp>();
			FillScene(end, end.gameObject, 1);
			end.labelNumGems.gameObject.AddComponent<UI_Tick>();
			end.labelNumMatches.gameObject.AddComponent<UI_Tick>();
		}

		#endregion
	}
}
