using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.Overflow;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.MiniGameScene;

namespace Game.Tests.MiniGames
{
	public partial class RoundsOtoPTests
	{
		/// <summary>
		/// The quarter turns each pipe needs so that the water runs from the start tile to tile
		/// into a goal (found by trying each tile's four turns, the pipes already laid kept).
		/// </summary>
		private static bool FindTurns(OverflowGrid inGrid, OverflowTile inTile, OverflowGrid.GridDirection inFlow, Dictionary<OverflowTile, int> ioTurns)
		{
			if (inGrid.IsGoalTile(inTile))
			{
				return true;
			}
			Vector3 angles = inTile.TileEulerAngles;
			for (int turn = 0; turn < 4; turn++)
			{
				inTile.TileEulerAngles = angles + new Vector3(0f, 90f * turn, 0f);
				OverflowGrid.GridDirection flow = inFlow;
				OverflowTile next = inGrid.FindNextTileForWaterPath(inTile, ref flow);
				if (next != null && next.type != OverflowTile.TileType.Empty && !ioTurns.ContainsKey(next))
				{
					ioTurns[inTile] = turn;
					if (FindTurns(inGrid, next, flow, ioTurns))
					{
						inTile.TileEulerAngles = angles;
						return true;
					}
					ioTurns.Remove(inTile);
				}
			}
			inTile.TileEulerAngles = angles;
			return false;
		}

		/// <summary>A tap on a pipe where the game's camera sees it; the pipe has turned before the next.</summary>
		private static void TapPipe(OverflowGameManager inGame, OverflowTile inTile)
		{
			World.InteractiveTests.Tap(inGame.gameCamera.WorldToScreenPoint(inTile.transform.position));
			Player.RunSeconds(0.6f);
		}

		/// <summary>The player taps each pipe as often as it needs turning.</summary>
		private static void LayPipes(OverflowGameManager inGame)
		{
			Dictionary<OverflowTile, int> turns = new Dictionary<OverflowTile, int>();
			Assert.True(FindTurns(inGame.grid, inGame.grid.StartTile, OverflowGrid.GridDirection.South, turns));
			foreach (KeyValuePair<OverflowTile, int> pipe in turns)
			{
				for (int i = 0; i < pipe.Value; i++)
				{
					TapPipe(inGame, pipe.Key);
				}
			}
		}

		/// <summary>Overflow launched from the start (its scene: Scenes.MiniGames.cs).</summary>
		private OverflowGameManager NewOverflow()
		{
			return FromStart<OverflowGameManager>("90126");
		}

		[Fact]
		public void OverflowTurnedPipesLeadTheWaterIntoAGoalAndEachTileOnTheWayPaysGems()
		{
			OverflowGameManager game = NewOverflow();

			// Easy is picked: the level is laid out with its pipes turned at random.
			game.uiManager.BtnClicked_DifficultyEasy();
			Assert.True(Player.RunUntil(() => game.eventCamera.enabled, 600));
			Assert.Equal(5, game.GetCurrentLevelSolutionLength());

			// The player turns the pipes until they lead into a goal.
			LayPipes(game);
			List<OverflowTile> path = game.grid.CreateWaterPath();
			Assert.True(game.grid.IsGoalTile(path[path.Count - 1]));

			// A pipe on the way (a straight one where there is one) turned a quarter the wrong way
			// blocks the water before the goal; three more turns lay it back.
			OverflowTile turned = path.LastOrDefault(t => t.type == OverflowTile.TileType.Straight && t != game.grid.StartTile) ?? path.Last(t => t.type == OverflowTile.TileType.Turn && t != game.grid.StartTile);
			for (int i = 0; i < 4; i++)
			{
				TapPipe(game, turned);
				if (i == 0)
					Assert.DoesNotContain(game.grid.CreateWaterPath(), t => game.grid.IsGoalTile(t));
			}
			Assert.Equal(path, game.grid.CreateWaterPath());

			// The valve is opened.
			Assert.Equal(0, GemsEarned());
			game.StartWater();
			Assert.False(game.eventCamera.enabled);
			Player.RunSeconds(8f);

			// Every pipe the water ran through (not the goal) pays 3 gems; the level is won.
			Assert.Equal((path.Count - 1) * 3, GemsEarned());
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal((path.Count - 1) * 3, MiniGameUserData.Overflow.GetGemCount());
		}

		[Fact]
		public void OverflowMasterReleasesTheWaterWhenItsTimerRunsOutAndMultipliesTheTileGems()
		{
			OverflowGameManager game = NewOverflow();
			game.uiManager.BtnClicked_DifficultyMaster();
			Assert.True(Player.RunUntil(() => game.eventCamera.enabled, 600));
			Assert.Equal(OverflowGameManager.Difficulty.Master, game.GetCurrentLevelDifficulty());

			// The pipes are laid; nobody opens the valve.
			LayPipes(game);
			List<OverflowTile> path = game.grid.CreateWaterPath();
			float left = (float)GetField(game, "_masterTimer");
			Assert.InRange(left, 30f, 60f);
			Player.RunSeconds(left - 1f);
			Assert.False(game.waterTrail.gameObject.activeSelf);

			// The timer opens it: the water runs tile by tile into the goal; one gem a tile,
			// times the tier's 3.
			Player.RunSeconds(2f);
			Assert.True(game.waterTrail.gameObject.activeSelf);
			Player.RunSeconds(10f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal((path.Count - 1) * 3, GemsEarned());
			Assert.Equal((path.Count - 1) * 3, MiniGameUserData.Overflow.GetGemCount());
		}
	}
}
