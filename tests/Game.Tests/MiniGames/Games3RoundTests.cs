using System;
using MiniGames;
using MiniGames.Marbles;
using MiniGames.Match3;
using MiniGames.MatchingCube;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of Marbles, MatchingCube and Match3 through the games' own code: the server's messages go to the
	/// game's handlers, the player's input to the game's own input methods, and the rule that
	/// decides the result is checked with the gems sent.
	/// </summary>
	public class Games3RoundTests : IDisposable
	{
		public void Dispose()
		{
			Game.Tests.Screens.ScreenWorld.Leave();
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
		}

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

		#region MatchingCube

		private static MatchingCubeGameManager CubeGame()
		{
			MatchingCubeGameManager game = Level<MatchingCubeGameManager>("MG_MatchingCube");
			game.MiniGameInit();
			return game;
		}

		[Fact]
		public void MatchingCubeSeedGivesTheSame32PairsOnBothSides()
		{
			// The cube dealt from one seed (the server's "round" seed, CubeHolder.Init) on two sides.
			MatchingCubeGameManager game = CubeGame();
			game.cubeHolder.Init(1234);
			int[] idsA = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			game = CubeGame();
			game.cubeHolder.Init(1234);
			int[] idsB = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			Assert.Equal(64, idsA.Length);
			Assert.Equal(idsA, idsB);
			Assert.All(Enumerable.Range(0, 32), t => Assert.Equal(2, idsA.Count(id => id == t)));

			// A pair is removed once; asking again finds nothing.
			Assert.Equal(1, game.cubeHolder.removeMatch(7));
			Player.Step();
			Assert.Equal(0, game.cubeHolder.removeMatch(7));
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

	}
}
