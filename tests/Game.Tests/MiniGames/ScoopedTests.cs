using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiniGames;
using MiniGames.Scooped;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Scooped, the PVP ice-cream race, on the server stand-in: the program logged in as the
	/// scooper, a rival on a socket client of its own who invites the scooper.
	/// </summary>
	public class ScoopedTests : PvpTestBase
	{
		public ScoopedTests() : base("scooper")
		{
		}

		private bool RivalGot(string inCmd, params string[] inData)
		{
			return BobGets("mm", d => d[2] == inCmd && inData.All(d.Contains));
		}

		[Fact]
		public void ScoopedByInviteFirstToFillTheFiveSeededConesWinsAndIsPaidTheWinnersGems()
		{
			// The rival invites the scooper, who accepts: the server starts the game for both with
			// the seed the five cones are built from; the how-to-play shows.
			BobLogsIn("rival");
			int gems = _server.GetAccount("scooper").Gems;
			ScoopedGameManager game = InvitedByBob<ScoopedGameManager>("90150");
			FieldInfo conesField = typeof(ScoopedGameManager).GetField("_cones", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.True(Wait(() => conesField.GetValue(game) != null && game.uiManager.howToPlay.activeSelf));
			var cones = (List<ScoopedSelectionType>[])conesField.GetValue(game);
			Assert.Equal(new[] { 1, 2, 4, 5, 7 }, cones.Select(c => c.Count).ToArray());

			// Both close the how-to-play: the server starts the round.
			game.uiManager.BtnClicked_CloseHowToPlay();
			Bob("mm", "90150", "ready");
			Assert.True(RivalGot("start"));
			Player.RunSeconds(2f);

			// A wrong tub empties the cone; then the scooper taps every cone's flavours and toppings
			// in order on the counter and fills the five cones first; the rival sees the right taps.
			ScoopedSelection[] counter = game.GetComponentsInChildren<ScoopedSelection>();
			Action<ScoopedSelectionType> tap = type =>
			{
				Vector3 p = game.gameCamera.WorldToScreenPoint(counter.First(c => c.selectionType == type).transform.position);
				Input.SetMouse(new Vector3(p.x, p.y, 0f), 0, true);
				Player.Step();
				Input.SetMouse(new Vector3(p.x, p.y, 0f), 0, false);
				Player.Step();
			};
			ScoopedSelectionType wrong = (ScoopedSelectionType)(((int)cones[0][0] + 1) % 6);
			tap(wrong);
			Player.RunSeconds(1f);
			foreach (var cone in cones)
				foreach (ScoopedSelectionType type in cone)
				{
					tap(type);
					Player.RunSeconds(0.6f);
				}

			// The rival hears the scooper is done; the winner's gems (chart 27301: 15) are paid.
			Assert.True(RivalGot("sc_click", ((int)cones[4].Last()).ToString()));
			Assert.True(RivalGot("sc_done"));
			Assert.True(Wait(() => _server.GetAccount("scooper").Gems == gems + 15));
			Assert.True((game.player1.playerIndex == 0 ? game.player1 : game.player2).winnerFX.activeSelf);

			// A rematch: the scooper asks from the results, the rival gets the rematch's seed and
			// asks too; the scooper's cones come from the same seed and the round starts again.
			Assert.True(Wait(() => game.uiManager.results.activeSelf));
			game.uiManager.BtnClicked_CloseResults();
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Green();
			Assert.True(RivalGot("mr"));
			string seed = _bob.Got.Last(d => d[2] == "mr")[3];
			_bob.Got.Clear();
			Bob("mm", "90150", "mr");
			Assert.True(RivalGot("start"));
			Assert.True(Wait(() => (bool)typeof(ScoopedGameManager).GetField("_gameStarted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game)));
			Assert.Equal(seed, typeof(ScoopedGameManager).GetField("_storedRandomSeed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game).ToString());

			// The scooper leaves: back in the world.
			game.uiManager.BtnClicked_TryClose();
			game.uiManager.BtnClicked_QuitConfirmationYes();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
		}
	}
}
