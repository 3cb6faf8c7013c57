using System.Reflection;
using MiniGames;
using MiniGames.GemBreaker;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class RoundsDtoOTests
	{
		/// <summary>
		/// The level select leads to level 1, a 3-row playfield (the row below it is the death line)
		/// of the start's level 1: two blue gems at the top, a phantom hanging from them and a blue
		/// gem from that.
		/// </summary>
		private GemBreakerGame NewGemBreakerLevel()
		{
			GemBreakerGame game = FromStart<GemBreakerGame>("90114");
			// Title, level select, level 1's button, then the how-to-play; the level comes in
			// and its round-start popup goes.
			Player.RunSeconds(1f);
			Assert.Null(Player.LastException);
			game.uiManager.BtnClicked_PlayGame();
			// Only the built level buttons show, not their prefab.
			Assert.All(Object.FindObjectsOfType<GemBreakerLevelButton>(), b => Assert.Same(game.uiManager.levelSelectScrollView.transform, b.transform.parent));
			game.uiManager.levelSelectScrollView.GetComponentInChildren<GemBreakerLevelButton>().BtnClicked_LevelSelected();
			game.uiManager.BtnClicked_HowToPlayClose();
			Assert.True(Player.RunUntil(() => Ready(game), 600));
			return game;
		}

		/// <summary>The game takes a shot (its state is Ready).</summary>
		private static bool Ready(GemBreakerGame inGame)
		{
			return typeof(GemBreakerGame).GetProperty("gameState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inGame).Equals(GemBreakerGame.GameState.Ready);
		}

		/// <summary>
		/// The player holds the mouse on a point of the playfield (the launcher turns towards it)
		/// and lets go: the gem flies until the board has settled (the next shot, or the level's end).
		/// </summary>
		private static void Shoot(GemBreakerGame inGame, float inX, float inY)
		{
			Vector3 screen = inGame.gameCamera.WorldToScreenPoint(new Vector3(inX, inY, 0f));
			Input.SetMouse(screen, 0, true);
			Player.RunSeconds(0.5f);
			Input.SetMouse(screen, 0, false);
			Player.Step();
			Assert.False(Ready(inGame));
			Assert.True(Player.RunUntil(() => Ready(inGame) || inGame.winCondition != EWinCondition.NOT_AVAILABLE, 600));
			Player.RunSeconds(2f);
			Assert.Null(Player.LastException);
		}

		[Fact]
		public void GemBreakerAShotOffTheWallsFallsOutThenThreeBluesPopDropTheLastPhantomAndWinScoreOver100Gems()
		{
			GemBreakerGame game = NewGemBreakerLevel();
			Assert.Equal("1", game.uiManager.phantomCountLabel.text);

			// A shot into the left wall bounces off it, off the ceiling (no slot between two gems
			// there) and the right wall, and falls out below the launcher: nothing scored or lost.
			Shoot(game, 0f, -4f);
			Assert.Equal("0", game.uiManager.scoreLabel.text);
			Assert.Equal(EWinCondition.NOT_AVAILABLE, game.winCondition);

			// A blue gem aimed at the blue pair's right side: the three blues pop (3 × 100), the
			// phantom and the blue gem under them fall (the blue one 100, the phantom 1 × 1000):
			// the level's one phantom is in, a win paying 1400 / 100 = 14 gems.
			Vector3 blue = game.board.grid.GetCell(5, 1).Center;
			Shoot(game, blue.x + 0.8f, blue.y - 0.2f);
			Assert.Equal("1400", game.uiManager.scoreLabel.text);
			Assert.Equal("0", game.uiManager.phantomCountLabel.text);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal("14", game.uiManager.roundEndGemsLabel.text);
			Assert.Equal(14, GemsEarned());
			Assert.Equal(1, MiniGameUserData.GemBreaker.GetHighestLevelUnLocked());

			// The results' quit: back to the world.
			game.uiManager.BtnClicked_Quit();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !LevelManager.IsLoading, 3000));
		}

		[Fact]
		public void GemBreakerAGemStuckOnTheDeathLineLosesTheLevel()
		{
			GemBreakerGame game = NewGemBreakerLevel();

			// A blue gem shot at the lowest one sticks under it, on the death line: two blues, no
			// match, a loss.
			Vector3 lowest = game.board.grid.GetCell(3, 0).Center;
			Shoot(game, lowest.x, lowest.y);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.True(game.uiManager.gameEndPopup.activeSelf);
			Assert.Equal("1", game.uiManager.phantomCountLabel.text);
			Assert.Equal(0, GemsEarned());
		}

		[Fact]
		public void GemBreakerDealsOnlyPlainColoursAndABombBesideAMatchTakesItsNeighboursWithIt()
		{
			// Level 1 won, its next-level button: level 2 has two blues, a bomb and a phantom on
			// the top row.
			GemBreakerGame game = NewGemBreakerLevel();
			Vector3 blue = game.board.grid.GetCell(5, 1).Center;
			Shoot(game, blue.x + 0.8f, blue.y - 0.2f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			game.uiManager.BtnClicked_NextLevel();
			Assert.True(Player.RunUntil(() => Ready(game), 600));
			Assert.Equal("1", game.uiManager.phantomCountLabel.text);

			// The launcher is only dealt the plain colours on the board, not the phantom.
			Assert.Equal(new[] { GemColors.Blue }, game.GetAvailableColors());

			// A blue gem under the two blues pops them; the bomb beside them breaks and takes the
			// phantom next to it: the level is won.
			Vector3 under = game.board.grid.GetCell(4, 1).Center;
			Shoot(game, under.x, under.y);
			Assert.Equal("0", game.uiManager.phantomCountLabel.text);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
		}
	}
}
