using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.Pushy;
using MiniGames.PVPHotAirBalloon;
using MiniGames.PVPStack;
using MiniGames.PvpTrivia;
using MiniGames.PVPWoodChop;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the games P (PVP games, Painting, the Phantom games, PillBugs, PopN, Pushy,
	/// Trivia) through the games' own code: the server's messages go to the game's handlers, the
	/// player's input to the game's own input methods, and the rule that decides the result is
	/// checked with the gems sent.
	/// </summary>
	public class Games4RoundTests
	{
		#region PVPWoodChop

		[Theory]
		[InlineData(5, 3, false, EWinCondition.SUCCESS, 250)]
		[InlineData(1, 3, false, EWinCondition.FAILURE, 100)]
		[InlineData(1, 3, true, EWinCondition.SUCCESS, 250)]
		public void PVPWoodChopMoreChopsIn15SecondsWinsAndAnOpponentWhoQuitsLosesEvenAhead(int inMine, int inTheirs, bool inTheyQuit, EWinCondition inResult, int inGems)
		{
			Input.Reset();
			PVPWoodChopGameManager game = Level<PVPWoodChopGameManager>("MG_PVPWoodChop");
			game.MiniGameInit();
			ServerStarts("90130", "me", "them", "7");
			// The how-to-play closes by itself (10 s); both are ready, then the 3 s countdown.
			Player.RunSeconds(10.5f);
			ServerSays("start");
			Player.RunSeconds(3.5f);
			Assert.Equal(15, game.GameplayTimer);

			// The player chops with the arrow keys (a branch stuns for 2 s); the opponent's chops
			// come from the server.
			for (int i = 0; i < 600 && game.PlayerScore < inMine; i++)
			{
				Input.TapKey(i % 4 < 2 ? KeyCode.LeftArrow : KeyCode.RightArrow);
				Player.Step();
			}
			Assert.Equal(inMine, game.PlayerScore);
			for (int i = 0; i < inTheirs; i++)
			{
				ServerSays("chop", "1");
			}
			Assert.Equal(inTheirs, game.OpponentScore);
			if (inTheyQuit)
			{
				OpponentLeaves();
			}
			Assert.Empty(GemsSent());

			// Time is up: the result, paid with the gems picked up on the way.
			Player.RunSeconds(17f);
			Assert.Equal(inResult, game.winCondition);
			Assert.Single(GemsSent());
			Assert.InRange(GemsSent()[0], inGems, inGems + 50);
		}

		#endregion

		#region PVPHotAirBalloon

		/// <summary>The finger at a screen point, held or lifted, for a frame.</summary>
		private static void Finger(float inX, float inY, bool inHeld)
		{
			Input.SetMouse(new Vector3(inX, inY, 0f), 0, inHeld);
			Player.Step();
		}

		[Fact]
		public void PVPHotAirBalloonTapsFillTheBalloonStrokesCutItsRopesASwipeFloatsItAndTheOpponentsFollowsTheServer()
		{
			Input.Reset();
			PVPHotAirBalloonGameManager game = Level<PVPHotAirBalloonGameManager>("MG_PVPHotAirBalloon");
			game.MiniGameInit();
			ServerStarts("90128", "0", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			Transform mine = game.player1.position.parent, theirs = game.player2.position.parent;
			PVPHotAirBalloonBlowUp blowUp = mine.GetComponent<PVPHotAirBalloonBlowUp>();
			Player.Step();
			// A tap before the race starts pumps nothing.
			Finger(679f, 400f, true);
			Finger(679f, 400f, false);
			Assert.False(blowUp.enabled);

			// Both are ready: the server starts the race. Quick taps on the screen fill the envelope.
			game.GetComponentInChildren<PVPHotAirBalloonUIManager>().BtnClicked_CloseHowToPlay();
			ServerSays("start");
			for (int i = 0; i < 60 && blowUp.enabled; i++)
			{
				Finger(679f, 400f, true);
				Finger(679f, 400f, false);
			}
			Assert.False(blowUp.enabled);
			Assert.Equal(Vector3.one, mine.Find("Envelope").localScale);

			// A stroke above the ropes cuts nothing; one sideways stroke across each rope cuts it.
			Finger(581f, 1000f, true);
			Finger(637f, 1000f, true);
			Finger(637f, 1000f, false);
			Assert.True(mine.Find("Rope0").gameObject.activeSelf);
			foreach (float x in new[] { 581f, 651f, 721f })
			{
				Finger(x, 400f, true);
				Finger(x + 56f, 400f, true);
				Finger(x + 56f, 400f, false);
			}
			Assert.All(new[] { "Rope0", "Rope1", "Rope2" }, r => Assert.False(mine.Find(r).gameObject.activeSelf));

			// A swipe up floats it.
			Finger(679f, 300f, true);
			Finger(679f, 700f, true);
			Finger(679f, 700f, false);
			Player.Run(30);
			Assert.True(mine.position.y > 1f);

			// The opponent's balloon follows the server: pumped full (a broken pump is ignored),
			// its ropes cut (a repeat and an unknown rope change nothing), pushed up by its swipe.
			ServerSays("pump", "NaN", "0.1");
			ServerSays("pump", "1", "1");
			Player.Run(2);
			foreach (string rope in new[] { "0", "0", "7", "1", "2" })
			{
				ServerSays("cutrope", rope);
				Player.Step();
			}
			Assert.All(new[] { "Rope0", "Rope1", "Rope2" }, r => Assert.False(theirs.Find(r).gameObject.activeSelf));
			ServerSays("swipe", "40");
			Player.Run(5);
			Assert.True(theirs.position.y > 0f);
		}

		[Fact]
		public void PVPHotAirBalloonOpponentLeavingEndsTheMatchAsAWinPaidTheWinnersGems()
		{
			PVPHotAirBalloonGameManager game = Level<PVPHotAirBalloonGameManager>("MG_PVPHotAirBalloon");
			game.MiniGameInit();
			ServerStarts("room", "0", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			Player.Run(5);
			ServerSays("start");

			// The opponent leaves mid-match: after the result text the win is paid (250), once.
			OpponentLeaves();
			Player.RunSeconds(1f);
			Assert.Empty(GemsSent());
			Player.RunSeconds(1f);
			OpponentLeaves();
			Player.RunSeconds(2f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 250 }, GemsSent());
			PostPVPManager.PostPVPResult result = (PostPVPManager.PostPVPResult)GetField(PostPVPManager.instance, "_postPVPResult");
			Assert.Equal(PostPVPManager.PostPVPResult.PVPResult.WON_BY_QUIT, result.result);
		}

		#endregion
	}
}
