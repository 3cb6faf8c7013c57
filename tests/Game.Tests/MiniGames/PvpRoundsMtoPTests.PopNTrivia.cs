using System.Linq;
using MiniGames;
using MiniGames.PopN;
using MiniGames.PvpTrivia;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// PopN and PvpTrivia by Bob's invite: Alice's taps and clicks come through the engine, Bob's
	/// moves through the server stand-in, which counts the scores and gives the questions.
	/// </summary>
	public partial class PvpRoundsMtoPTests
	{
		/// <summary>A press of Alice's on a rising balloon of that colour that the game's camera sees (nothing in front); it pops.</summary>
		private void AliceTapsA(PopNGameManager inGame, BalloonType inType)
		{
			BalloonMover balloon = null;
			Vector3 at = Vector3.zero;
			RaycastHit hit;
			Assert.True(Wait(() => (balloon = Object.FindObjectsOfType<BalloonMover>().FirstOrDefault(b => b.balloonType == inType && b.name.EndsWith("(Clone)")
				&& (at = inGame.gameCamera.WorldToScreenPoint(b.transform.position)).y > 0f && at.y < Screen.height
				&& Physics.Raycast(inGame.gameCamera.ScreenPointToRay(at), out hit) && hit.transform == b.transform)) != null));
			Input.SetMouse(new Vector3(at.x, at.y, 0f), 0, true);
			Player.Step();
			Input.SetMouse(new Vector3(at.x, at.y, 0f), 0, false);
			Player.Step();
			Assert.True(balloon == null);
		}

		/// <summary>The rematch popup's leave button: back to the world.</summary>
		private void AliceLeavesAfterTheResults()
		{
			Assert.True(Wait(() => MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.gameObject.activeSelf));
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Red();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
		}

		[Fact]
		public void PopNTapsOnTheirOwnColourScoreAndTheHigherScoreWhenTheClockRunsOutWins()
		{
			PopNGameManager game = InvitedByBob<PopNGameManager>("90137");
			int gems = _server.GetAccount("Alice").Gems;

			// Both are ready (Alice closes the how-to-play): the server's seed starts the balloons.
			// Bob invited (seat 0, yellow): Alice pops purple.
			Bob("mm", "90137", "init");
			Bob("mm", "90137", "ready");
			Assert.True(Wait(() => game.uiManager.howToPlay.activeSelf));
			game.uiManager.BtnClicked_CloseHowToPlay();
			Assert.True(BobGets("mm", d => d[2] == "start"));
			Assert.True(Wait(() => game.IsRoundActive()));
			Assert.Equal(BalloonType.Purple, game.GetMyBalloonType());

			// Two purple balloons count for her (Bob is told, and of the balloon, which leaves his
			// screen); a yellow one, Bob's colour, counts for nobody.
			AliceTapsA(game, BalloonType.Purple);
			AliceTapsA(game, BalloonType.Purple);
			AliceTapsA(game, BalloonType.Yellow);
			Assert.True(Wait(() => _bob.Got.Count(d => d[2] == "score") == 3));
			Assert.True(_bob.Got.Where(d => d[2] == "score").All(d => d[7] != "-1"));
			Assert.Equal("20", _bob.Got.Last(d => d[2] == "score")[4]);
			Assert.True(Wait(() => game.uiManager.player1Hud.playerMatches.text == "20"));
			Bob("mm", "90137", "score", "1", "10", "100");
			Assert.True(Wait(() => game.uiManager.player2Hud.playerMatches.text == "10"));

			// The clock runs out; once both say so the server names Alice's seat (1) the winner.
			Assert.True(Wait(() => !game.IsRoundActive(), 60000));
			Bob("mm", "90137", "gameover");
			Assert.True(BobGets("mm", d => d[2] == "gameover" && d[3] == "1"));
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 100));
			Assert.True(Wait(() => game.uiManager.results.activeSelf));
			game.uiManager.BtnClicked_CloseResults();
			AliceLeavesAfterTheResults();
		}

		[Fact]
		public void PvpTriviaFiveQuestionsFromTheServerTheMostRightAnswersWin()
		{
			PvpTriviaGameManager game = InvitedByBob<PvpTriviaGameManager>("90139");
			int gems = _server.GetAccount("Alice").Gems;

			// Both set up and past the instructions (hers close by themselves): the questions start.
			Bob("mm", "90139", "init");
			Assert.True(BobGets("mm", d => d[2] == "init" && d[3] == "5"));
			Bob("mm", "90139", "ready");
			Bob("mm", "90139", "ready");
			Assert.True(BobGets("mm", d => d[2] == "startup"));
			Bob("mm", "90139", "ready");

			// Five questions: Alice clicks the right answer but on the second; Bob is right on the
			// first two only.
			UIButton[] buttons = { game.uiManager.answerOneButton, game.uiManager.answerTwoButton, game.uiManager.answerThreeButton };
			for (int q = 1; q <= 5; q++)
			{
				Assert.True(BobGets("mm", d => d[2] == "question" && d[4] == q.ToString()));
				int right = int.Parse(_bob.Got.Last(d => d[2] == "question")[3]);
				Assert.True(Wait(() => game.uiManager.labelTheQuestion.text == LocalizationChartData.GetString((90607 + 4 * q).ToString())));
				UICamera.Click(buttons[q == 2 ? (right + 1) % 3 : right].gameObject);
				Bob("mm", "90139", "question", (q <= 2 ? right : (right + 1) % 3).ToString());
				string alice = q == 1 ? "1" : (q - 1).ToString(), bob = q == 1 ? "1" : "2";
				Assert.True(BobGets("mm", d => d[2] == "answer" && d[3] == (q == 5 ? "1" : "0") && d[5] == (q <= 2 ? "1" : "0") && d[6] == bob && d[8] == alice));
				if (q < 5)
					Bob("mm", "90139", "ready");
			}

			// 4 against 2: she wins, paid the win (not the perfect bonus), and her end popup shows.
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + (game.GameTime > 15f ? 100 : 50)));
			Assert.True(Wait(() => game.uiManager.groupEndGamePopup.activeSelf));
			Assert.Equal("4", game.uiManager.labelPlayer1Score.text);
			game.uiManager.btnClicked_closeEndGamePopup();
			AliceLeavesAfterTheResults();
		}
	}
}
