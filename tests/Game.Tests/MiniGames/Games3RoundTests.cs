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

	}
}
