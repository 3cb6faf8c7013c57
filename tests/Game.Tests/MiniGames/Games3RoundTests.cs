using MiniGames;
using MiniGames.Marbles;
using MiniGames.Match3;
using MiniGames.MazeRunner;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the games M–O through the games' own code: the server's messages go to the
	/// game's handlers, the player's input to the game's own input methods, and the rule that
	/// decides the result is checked with the gems sent.
	/// </summary>
	public class Games3RoundTests
	{
		#region Marbles

		[Theory]
		[InlineData("0", 16f, EWinCondition.SUCCESS, 100)]
		[InlineData("0", 2f, EWinCondition.SUCCESS, 50)]
		[InlineData("1", 16f, EWinCondition.FAILURE, 25)]
		[InlineData("2", 16f, EWinCondition.TIE, 50)]
		public void MarblesServersGameOverPaysTheChartAmountAQuickWinOnlyTheTie(string inWinner, float inSeconds, EWinCondition inResult, int inGems)
		{
			MarblesGameManager game = NewGame<MarblesGameManager>("90122");
			game.MiniGameInit();
			// We sent the invite and sit in seat 0.
			ServerStarts("room", "0", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			Player.RunSeconds(inSeconds);
			ServerSays("gameover", inWinner);
			// A second game over (or the opponent leaving) pays nothing more.
			ServerSays("gameover", inWinner);
			Player.Step();
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(new[] { inGems }, GemsSent());
		}

		#endregion

		#region Match3

		[Fact]
		public void Match3PaysTheLevelsGemsWhenThePhantomsAreDefeatedAndHeartsHealUpToFull()
		{
			Match3GameManager game = NewGame<Match3GameManager>("90123");
			// The level has started: full health (200), no gems yet; the avatar stands at its spot.
			SetField(game, "_playerHealth", game.playerStartHealth);
			SetField(game, "_avatarAttractPoint", new GameObject("Waist_Accessory_Attach").transform);

			// Two chains reach the top combo: 25 gems each.
			game.AddEarnedGems(25, Vector3.zero);
			game.AddEarnedGems(25, Vector3.zero);

			// The phantoms hit for 150 in one turn; a heart heals 100; two more can't pass full.
			game.PlayerAccumulateDamage(100f);
			game.PlayerAccumulateDamage(50f);
			game.ShowPlayerAttacked();
			Assert.Equal(50f, game.PlayerHealth);
			game.OnHeartCollected();
			Assert.Equal(150f, game.PlayerHealth);
			game.OnHeartCollected();
			game.OnHeartCollected();
			Assert.Equal(200f, game.PlayerHealth);
			Assert.Empty(GemsSent());

			// The last wave falls: the level's gems are paid.
			game.OnPhantomsDefeated();
			Player.RunSeconds(5f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 50 }, GemsSent());
		}

		[Fact]
		public void Match3DeathEndsTheLevelWithoutGems()
		{
			Match3GameManager game = NewGame<Match3GameManager>("90123");
			SetField(game, "_playerHealth", game.playerStartHealth);
			SetField(game, "_avatarAttractPoint", new GameObject("Waist_Accessory_Attach").transform);
			game.AddEarnedGems(25, Vector3.zero);
			game.PlayerAccumulateDamage(250f);
			game.ShowPlayerAttacked();
			Player.RunSeconds(5f);
			Assert.Equal(0f, game.PlayerHealth);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.Empty(GemsSent());
		}

		#endregion

		#region MazeRunner

		[Fact]
		public void MazeRunnerTakesTheRoomsAvatarAndItsCloseButtonLeavesOnce()
		{
			MazeRunnerGame game = NewGame<MazeRunnerGame>("90125");
			game.MiniGameInit();
			GameObject avatar = new GameObject("localAvatar");
			avatar.SetActive(false);
			Avatar_Local.instance = avatar.AddComponent<Avatar_Local>();

			// The server starts the game: the player's own avatar in the room plays it.
			ServerStarts("90125");
			Player.Run(2);
			Assert.True(avatar.activeSelf);

			// The close button leaves the game ("ml" once, however often it is pressed).
			MazeRunnerUI ui = (MazeRunnerUI)GetField(game, "_uiManager");
			ui.BtnClicked_Close();
			Assert.True((bool)GetField(game, "_leftGame"));
			Avatar_Local.instance = null;
		}

		#endregion
	}
}
