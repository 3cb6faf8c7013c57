using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiniGames;
using MiniGames.Bowling;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>Bowling (90104) by invite: Alice (the program, from the start, online) against Bob (a bare client).</summary>
	public class BowlingPvpTests : PvpTestBase
	{
		[Fact]
		public void ABowlingMatchOfTwoPlayersTakesTurnsReplaysTheOpponentsBallsAndPaysTheLoser()
		{
			// Bob invites Alice to bowl; she accepts; both are ready: Bob (seat 0) bowls first.
			BowlingGameManager game = InvitedByBob<BowlingGameManager>("90104");
			int gems = _server.GetAccount("Alice").Gems;
			Bob("mm", "90104", "init");
			Bob("mm", "90104", "ready");

			// Bob's game: 9 pins and none in each frame (27), each of Alice's balls replayed (his
			// "pins" when done). Alice: straight down the lane once, then into the gutter.
			string[] knocked = { "1", "1", "1", "1", "1", "1", "1", "1", "1", "0" };
			int seen = 0, aliceBalls = 0;
			bool replayed = false;

			// Alice's device writes decimals with a comma: the contact points she sends Bob still
			// use a point.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			List<string> contacts = new List<string>();
			try
			{
				while (!game.GameHasEnded && Wait(() => game.GameHasEnded || game.PlayerTurnState() == 1 || _bob.Got.Count > seen, 30000))
				{
					for (; seen < _bob.Got.Count; seen++)
					{
						string[] d = _bob.Got[seen];
						if (d[0] == "mm" && d[2] == "ball" && d[3] == "0")
							Bob("mm", new[] { "90104", "pins", d[5] == "0" ? "9" : "0", "1", "-0.3", "4.5" }.Concat(knocked).ToArray());
						else if (d[0] == "mm" && d[2] == "pins")
						{
							contacts.AddRange(d.Skip(5).Take(2));
							Bob("mm", new[] { "90104", "pins", "0", "0", "0", "0" }.Concat(Enumerable.Repeat("0", 10)).ToArray());
							replayed = true;
						}
					}
					if (game.PlayerTurnState() == 1)
						BowlingTests.Bowl(game, aliceBalls++ == 0 ? new Vector2(960f, 600f) : new Vector2(1700f, 400f));
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}

			// Bob's balls came in on Alice's board (his row: 9 and 0 a frame, 27); hers went to Bob
			// (her row: the first ball's pins, then gutter balls).
			Assert.True(replayed);
			Assert.Contains(contacts, c => c.Contains("."));
			Assert.DoesNotContain(contacts, c => c.Contains(","));
			Assert.Equal("27", game.uiManager.lbl_player2_round3_totalScore_active.text);
			Assert.InRange(int.Parse(game.uiManager.lbl_player1_round3_totalScore_active.text), 1, 10);
			Assert.Equal("0", game.uiManager.lbl_player1_round3_2_active.text);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 15));
		}
	}
}
