using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.Bowling;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Bowling (90104) launched from the start as the games list launches it, bowled with the mouse
	/// on the program's lane; its score kept by the offline server.
	/// </summary>
	public class BowlingTests : MiniGameTestBase
	{
		[Fact]
		public void OfflineServerAddsAStrikesNextTwoBallsAndASparesNextOneAndGivesTheLastFrameAThirdBallAfterASpare()
		{
			LoggedInInTown();
			List<string[]> said = new List<string[]>();
			CoreMessageManager.AddListener("Network.mm", m => said.Add(m.GetParam<string[]>("message").Skip(2).ToArray()));

			// A strike; 7 and 3, a spare; 5 and 5, a spare in the last frame, so a third ball: 2.
			MinigameXtHandler.SendMessage("90104", "ready");
			foreach (string pins in new[] { "10", "7", "3", "5", "5", "2" })
				MinigameXtHandler.SendMessage("90104", "pins", pins, "1", "0", "0");
			Assert.True(Player.RunUntil(() => said.Any(m => m[0] == "gameover"), 300));

			string[] balls = said.Where(m => m[0] == "ball").Select(m => string.Join(" ", m.Skip(1))).ToArray();
			Assert.Equal(new[] { "0 0 0", "0 1 0", "0 1 1", "0 2 0", "0 2 1", "0 2 2" }, balls);
			// The slots: frame 1 (10, none, bonus 7 + 3), frame 2 (7, 3, bonus 5), frame 3 (5, 5, 2): 47.
			Assert.Equal("score 0 2 2 10 -1 10 7 3 5 5 5 2", string.Join(" ", said.Last(m => m[0] == "score")));
			Assert.Equal(new[] { "gameover", "0" }, said.Last());
		}
	}
}
