using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.Match3;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Match3 from the start: launched from the hub as the games list launches it, its level made by
	/// the start's scene loader (Start/Scenes.MiniGames.Match3Pushy.cs), played with the player's
	/// swipes to its result. (Pushy, a PVP game, plays by invite in PvpRoundsMtoPTests.Pushy.cs.)
	/// </summary>
	public class Match3PushyTests : MiniGameTestBase
	{
		#region Match3

		private static GameBoardState BoardState(Match3GameManager inGame)
		{
			return (GameBoardState)typeof(GameBoard).GetField("gameBoardState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(inGame.gameBoard);
		}

		/// <summary>The longest run (up to inMax) of touching tiles of one plain kind on the board, as the player sees it.</summary>
		private static List<BoardTile> FindChain(Match3GameManager inGame, int inMax, bool inBesideBoomseeds = false)
		{
			// Not beside a boomseed (its blast would add the tiles around it to the chain) while there is another.
			List<BoardTile> all = inGame.gameBoard.GetComponentsInChildren<BoardTile>().ToList();
			List<BoardTile> tiles = all.Where(t => t.Moveable && t.TileType <= BoardTileType.OrangeSun && (inBesideBoomseeds
				|| !all.Any(b => b.TileType == BoardTileType.Boomseed && Mathf.Abs(b.BoardPos.col - t.BoardPos.col) + Mathf.Abs(b.BoardPos.row - t.BoardPos.row) <= 1))).ToList();
			List<BoardTile> best = new List<BoardTile>();
			List<BoardTile> path = new List<BoardTile>();
			void Walk(BoardTile inTile)
			{
				path.Add(inTile);
				if (path.Count > best.Count)
					best = new List<BoardTile>(path);
				if (path.Count < inMax)
					foreach (BoardTile next in tiles.Where(t => !path.Contains(t) && t.TileType == inTile.TileType && Mathf.Abs(t.BoardPos.col - inTile.BoardPos.col) <= 1 && Mathf.Abs(t.BoardPos.row - inTile.BoardPos.row) <= 1))
						Walk(next);
				path.RemoveAt(path.Count - 1);
			}
			foreach (BoardTile tile in tiles)
				Walk(tile);
			return best.Count < 3 && !inBesideBoomseeds ? FindChain(inGame, inMax, true) : best;
		}

		/// <summary>The player's finger drawn over the tiles (the mouse held from the first to the last), then lifted.</summary>
		private static void Swipe(Match3GameManager inGame, IList<BoardTile> inTiles)
		{
			Vector3 at = Vector3.zero;
			for (int i = 0; i < inTiles.Count; i++)
			{
				at = inGame.gameCamera.WorldToScreenPoint(inTiles[i].transform.position);
				at.z = 0f;
				if (i == 0)
					Input.SetMouse(at, 0, true);
				else
					Input.SetMouse(at);
				Player.Step();
			}
			Input.SetMouse(at, 0, false);
			Player.Step();
		}

		/// <summary>Chains until the level ends (each chain once the board is ready for the next), then its popup of that type.</summary>
		private static MiniGamePopupUI PlayUntilTheEnd(Match3GameManager inGame, int inLongest, MiniGamePopupType inEnd)
		{
			for (int turn = 0; turn < 20 && BoardState(inGame) != GameBoardState.GameOver; turn++)
			{
				Assert.True(Player.RunUntil(() => BoardState(inGame) == GameBoardState.Ready || BoardState(inGame) == GameBoardState.GameOver, 1200));
				if (BoardState(inGame) == GameBoardState.Ready)
				{
					Swipe(inGame, FindChain(inGame, inLongest));
					Player.RunSeconds(1f);
				}
			}
			MiniGamePopupUI popup = null;
			Assert.True(Player.RunUntil(() => (popup = Object.FindObjectsOfType<MiniGamePopupUI>().FirstOrDefault(p => p.type == inEnd && p.gameObject.activeInHierarchy)) != null, 900));
			return popup;
		}

		/// <summary>Two tiles side by side or corner to corner.</summary>
		private static bool Next(BoardTile inA, BoardTile inB)
		{
			return inA != inB && System.Math.Abs(inA.BoardPos.col - inB.BoardPos.col) <= 1 && System.Math.Abs(inA.BoardPos.row - inB.BoardPos.row) <= 1;
		}

		[Fact]
		public void Match3DeathPaysNothingAndRetriesThenChainsDefeatThePhantomAndPayItsGemsBackToTheHub()
		{
			Match3GameManager game = FromStart<Match3GameManager>("90123");
			Assert.True(Player.RunUntil(() => game.uiManager.difficultySelectScreen.activeSelf, 600));

			// Level 3's heavy phantom hits 110 every turn from its second: the avatar (200) dies on the third.
			game.uiManager.BtnClicked_LevelSelect("Level 3");
			Assert.True(Player.RunUntil(() => BoardState(game) == GameBoardState.Ready, 600));
			// A harmless mistake: a tile dragged onto one of another kind, let go: no chain, no turn.
			List<BoardTile> tiles = game.gameBoard.GetComponentsInChildren<BoardTile>().ToList();
			BoardTile first = tiles.First(a => tiles.Any(b => Next(a, b) && b.TileType != a.TileType));
			Swipe(game, new[] { first, tiles.First(b => Next(first, b) && b.TileType != first.TileType) });
			Assert.Empty(game.chainer.chain);
			Assert.Equal(GameBoardState.Ready, BoardState(game));
			MiniGamePopupUI retry = PlayUntilTheEnd(game, 3, MiniGamePopupType.AlertChoiceRetryMenu);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.Equal(0f, game.PlayerHealth);
			Assert.Equal(0, GemsEarned());

			// The retry popup's green button goes back to the levels; level 1's phantom (60) falls to chains (10 a tile, x1.5 from 5).
			retry.BtnClicked_Green();
			Assert.True(Player.RunUntil(() => game.uiManager.difficultySelectScreen.activeSelf, 300));
			game.uiManager.BtnClicked_LevelSelect("Level 1");
			Assert.True(Player.RunUntil(() => BoardState(game) == GameBoardState.Ready, 600));
			MiniGamePopupUI results = PlayUntilTheEnd(game, 11, MiniGamePopupType.ResultSimplePVP);
			// The phantom pays 50 (25 more for a chain that reached the top combo, 12 tiles, which a boomseed's blast can make).
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			int gems = GemsEarned();
			Assert.Contains(gems, new[] { 50, 75 });
			Assert.Equal(gems.ToString(), results.labelGems.text);

			// The results' X leaves for the hub.
			results.BtnClicked_X();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !LevelManager.IsLoading, 600));
		}

		#endregion
	}
}
