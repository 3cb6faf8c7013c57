using System;
using System.Linq;
using System.Reflection;
using MiniGames;
using MiniGames.Scooped;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class Games5RoundTests
	{
		#region Scooped

		[Fact]
		public void ScoopedFirstToFillTheFiveSeededConesWinsAndIsPaidTheWinnersGems()
		{
			ScoopedGameManager game = Launch<ScoopedGameManager>("90150");
			int gems = UserInfo.Me.Gems;

			// The server pairs the player with a rival and gives the seed the five cones are built
			// from (sent again with "mr": offline the rivals' avatars, which the game waits for
			// before it builds the cones from the pairing's seed, cannot load yet), then starts.
			// (The server stand-in's start has its own layout, which Scooped does not read: these
			// messages come as the game reads them.)
			UserInfo me = UserInfo.Me.User;
			CoreMessageManager.SendMessageOld("Network.ms", "message", new[] { "ms", "-1", "90150", me.sfsUserId.ToString(), "999", me.CurrentAvInfo.invId.ToString(), me.UserName, "1", "rival", "4242" });
			MiniGameTestBase.ServerSays("mr", "4242");
			MiniGameTestBase.ServerSays("start");
			Player.RunSeconds(2f);
			var cones = (System.Collections.Generic.List<ScoopedSelectionType>[])typeof(ScoopedGameManager).GetField("_cones", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
			Assert.Equal(new[] { 1, 2, 4, 5, 7 }, cones.Select(c => c.Count).ToArray());

			// A wrong tub empties the cone; then the player taps every cone's flavours and toppings
			// in order on the counter and fills the five cones first.
			ScoopedSelection[] counter = game.GetComponentsInChildren<ScoopedSelection>();
			Action<ScoopedSelectionType> tap = type =>
			{
				Vector3 p = Screen(game.gameCamera, counter.First(c => c.selectionType == type).transform.position);
				Input.SetMouse(p, 0, true);
				Player.Step();
				Input.SetMouse(p, 0, false);
				Player.Step();
			};
			tap((ScoopedSelectionType)(((int)cones[0][0] + 1) % 6));
			Player.RunSeconds(1f);
			foreach (var cone in cones)
				foreach (ScoopedSelectionType type in cone)
				{
					tap(type);
					Player.RunSeconds(0.6f);
				}

			// The winner's gems (chart 27301: 15) come from the server.
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 15, 400));
			Assert.True(game.player1.winnerFX.activeSelf);
		}

		#endregion
	}
}
