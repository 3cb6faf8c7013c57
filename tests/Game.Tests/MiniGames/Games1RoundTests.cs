using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.ArtStudio;
using MiniGames.Bowling;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
using MiniGames.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the single-player scoring games and the server-run games A–L that had none,
	/// launched the way the program launches them (SharedUtils.LoadMiniGame), with the objects
	/// of the game's scene filled the way the scene wires them.
	/// </summary>
	public class Games1RoundTests : MiniGameTestBase
	{
		private T Launch<T>(string inMiniGameID, Action<T> inSceneObjects = null, bool inPVP = false) where T : MiniGameBase
		{
			return NewGame<T>(inMiniGameID, g =>
			{
				if (inSceneObjects != null)
					inSceneObjects(g);
				Games3Scene.Fill(g, new Dictionary<Type, object> { { typeof(T), g } }, 4);
			}, inPVP, inLaunch: true);
		}

		#region Bowling

		[Theory]
		[InlineData(0, EWinCondition.SUCCESS, 50)]
		[InlineData(1, EWinCondition.FAILURE, 15)]
		[InlineData(2, EWinCondition.TIE, 25)]
		public void BowlingServersWinnerDecidesTheRoundAndItsGems(int inWinner, EWinCondition inResult, int inGems)
		{
			// We bowl from seat 0. The how-to-play closes itself after 5 s and the match clock
			// starts then; the three frames take longer than the 15 s of an early end.
			BowlingGameManager game = Launch<BowlingGameManager>("90104", null, true);
			Player.RunSeconds(22f);

			// The server's "gameover" names the winner's seat (2: a tie); a second one pays
			// nothing more.
			ServerSays("gameover", inWinner.ToString());
			ServerSays("gameover", inWinner.ToString());
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(inGems, GemsEarned());
		}

		#endregion
	}
}
