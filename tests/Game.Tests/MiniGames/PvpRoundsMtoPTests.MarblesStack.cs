using System.Linq;
using MiniGames;
using MiniGames.Marbles;
using MiniGames.PVPStack;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>Marbles and PVPStack played by Alice (the program) against Bob (a bare client) from his invite.</summary>
	public partial class PvpRoundsMtoPTests
	{
		/// <summary>Alice's finger on the ground of the ring: down at one point, moved to another over four frames, up there (as the game's camera sees them).</summary>
		private static void AliceDrags(Vector3 inFrom, Vector3 inTo)
		{
			for (int i = 0; i <= 5; i++)
			{
				Vector3 at = Camera.main.WorldToScreenPoint(Vector3.Lerp(inFrom, inTo, Mathf.Min(i, 4) / 4f));
				Input.SetMouse(new Vector3(at.x, at.y, 0f), 0, i < 5);
				Player.Step();
			}
		}

		[Fact]
		public void MarblesAFlickKnocksTheOwnersMarbleOutAndSixOutForBobEndsItALossPaid()
		{
			MarblesGameManager game = InvitedByBob<MarblesGameManager>("90122");
			int gems = _server.GetAccount("Alice").Gems;

			// Alice (seat 1, invited) closes the how-to-play, Bob (the inviter) picks the ring:
			// both are told to start it, Alice shoots first.
			Assert.True(Wait(() => game.uiManager.howToPlay.activeSelf));
			game.uiManager.BtnClicked_CloseHowToPlay();
			Bob("mm", "90122", "ready", "0");
			Assert.True(BobGets("mm", d => d[2] == "start" && d[3] == "1" && d[5] == "0"));
			Assert.True(Wait(() => game.CurState == MarblesGameManager.MarbleGameState.PlacingMarble));
			Assert.Equal(13, game.marbles.Count);

			// She holds her shooter at the ring's edge (0, 22) and drags it a little further out
			// (placing), then pulls it back 4 and lets go: it flies at the ring's centre and knocks
			// her red marble at (0, 12) out of the ring. Bob sees the shot and the turn's end: her
			// point in seat 1's place and where every marble lies.
			Vector3 edge = new Vector3(0f, 0f, 22f);
			AliceDrags(edge, new Vector3(0f, 0f, 24f));
			AliceDrags(edge, new Vector3(0f, 0f, 26f));
			Assert.True(BobGets("mm", d => d[2] == "shoot" && d[3] == "0,2200" && d[4].StartsWith("0,-")));
			Assert.True(BobGets("mm", d => d[2] == "endTurn"));
			Assert.True(Wait(() => game.CurState == MarblesGameManager.MarbleGameState.WaitForOpponentsShot));
			string[] endTurn = _bob.Got.Last(d => d[2] == "endTurn");
			Assert.Equal(new[] { "0", "1" }, endTurn.Skip(3).Take(2));
			Assert.True(game.marbles[0].IsOutOfRing);
			Assert.Equal(1, game.marbles.Count(m => m.IsOutOfRing));

			// Bob's shot: the ring as he says it lies, six of his out. Alice's next flick ends the
			// game (he went second, his six count): the server names him the winner; she is paid
			// the loser's gems (chart 32431), her results' close offers a rematch, she leaves.
			Bob("mm", "90122", "shoot", "0,-2200", "0,0");
			Bob("mm", "90122", "endTurn", "6", "1", endTurn[5]);
			Assert.True(Wait(() => game.CurState == MarblesGameManager.MarbleGameState.PlacingMarble, 15000));
			AliceDrags(edge, new Vector3(0f, 0f, 24f));
			AliceDrags(edge, new Vector3(0f, 0f, 26f));
			Assert.True(BobGets("mm", d => d[2] == "gameover" && d[3] == "0"));
			Assert.True(Wait(() => game.winCondition == EWinCondition.FAILURE));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 25));
			Assert.True(Wait(() => game.uiManager.results.activeSelf));
			game.uiManager.BtnClicked_CloseResults();
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Red();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
			// the marbles the game spawned went with its level
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Marble>(true));
		}

		[Fact]
		public void PVPStackTheTallerTidierStackWinsTheCategoriesAndPaysCombosCategoriesAndTheWin()
		{
			BobLogsIn();
			Bob("rj", RoomManager.instance.CurrentRoomName);
			Assert.True(Wait(() => UserInfo.GetByUserName("Bob") != null));
			PVPStackGame game = InvitedByBob<PVPStackGame>("90129");
			PVPStackUI ui = UnityEngine.Object.FindObjectOfType<PVPStackUI>();
			int gems = _server.GetAccount("Alice").Gems;

			// Bob, beside her in the hub, invited her. Alice closes the how-to-play, Bob is ready: both are dealt the layers from one seed;
			// the round runs after the ready-go countdown.
			Assert.True(Wait(() => ui.howToPlayScreen.IsOpen));
			ui.howToPlayScreen.Close();
			Bob("mm", "90129", "ready");
			Assert.True(BobGets("mm", d => d[2] == "start"));
			Assert.True(Wait(() => game.GameplayTimer > 0));

			// Alice taps as each sliding layer is over the one below (within 0.04 of the centre):
			// three great stacks in a row (5, 5, then 10 gems); Bob is told each.
			Stacker mine = game.player1.stacker;
			for (int layer = 1; layer <= 3; layer++)
			{
				Assert.True(Wait(() => mine.GetComponentsInChildren<CakeLayer>().Length == layer && Mathf.Abs(mine.GetComponentsInChildren<CakeLayer>().Last().transform.localPosition.x) < 0.04f, 15000));
				Input.SetMouse(new Vector3(10f, 10f, 0f), 0, true);
				Player.Step();
				Input.SetMouse(new Vector3(10f, 10f, 0f), 0, false);
				Assert.True(Wait(() => mine.StackHeight == layer));
			}
			Assert.True(BobGets("mm", d => d[2] == "stacked" && d[3] == "3"));
			Assert.Equal("20", ui.gemsLabel.text);

			// Bob stacks two layers half a unit off: his tower on her screen takes them as his
			// layers pass there, no combo.
			Bob("mm", "90129", "stacked", "1", "0.5");
			Bob("mm", "90129", "stacked", "2", "0.5");
			Assert.True(Wait(() => game.player2.stacker.StackHeight == 2, 20000));

			// At the end of the 60 s the stacks are judged: hers is taller, tidier and holds more
			// gems, so she wins: combos 20, three categories of 50, the win 150.
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS, 90000));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 320));
			Assert.True(Wait(() => ui.judgementScreen_OKbuttonGroup.activeSelf));
			ui.ButtonClick_JudgementScreen_OK();
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Red();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
		}
	}
}
