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
		private static readonly Vector2 LaneMiddle = new Vector2(960f, 540f);

		/// <summary>
		/// Our turn: a tap stops the aiming ball, then a swipe (up the screen is down the lane)
		/// throws it; runs until the ball is away.
		/// </summary>
		internal static void Bowl(BowlingGameManager inGame, Vector2 inSwipeTo)
		{
			Assert.True(Player.RunUntil(() => inGame.PlayerTurnState() == 1, 1800));
			Input.SetMouse(LaneMiddle, 0, true);
			Player.Run(2);
			Input.SetMouse(LaneMiddle, 0, false);
			Player.Run(2);
			Assert.Equal(2, inGame.PlayerTurnState());
			Input.SetMouse(new Vector2(960f, 300f), 0, true);
			Player.Run(3);
			Input.SetMouse(inSwipeTo);
			Player.Run(3);
			Input.SetMouse(inSwipeTo, 0, false);
			Player.Run(2);
			Assert.Equal(0, inGame.PlayerTurnState());
		}

		[Fact]
		public void BowledAloneFromTheGamesListTheKnockedPinsScoreAGutterBallNoneAndTheMatchPaysTheWin()
		{
			BowlingGameManager game = FromStart<BowlingGameManager>("90104");
			PVP_Bowling_UI_Manager ui = game.uiManager;

			// The first ball straight down the middle knocks pins over; the server scores them.
			Bowl(game, new Vector2(960f, 600f));
			Assert.True(Player.RunUntil(() => ui.lbl_player1_round1_2_active.text != "0", 1800));
			int first = int.Parse(ui.lbl_player1_round1_2_active.text);
			Assert.InRange(first, 1, 9);

			// The second swiped sideways runs into the gutter: no pin more, the frame's total.
			Bowl(game, new Vector2(1700f, 400f));
			Assert.True(Player.RunUntil(() => (bool)MiniGameScene.GetField(game, "_ballHasHitGutter"), 300));
			Assert.True(Player.RunUntil(() => ui.lbl_player1_round1_totalScore_active.text.Length > 0, 1800));
			Assert.Equal("0", ui.lbl_player1_round1_3_active.text);
			Assert.Equal(first.ToString(), ui.lbl_player1_round1_totalScore_active.text);

			// The other two frames straight on; alone we win: 50 gems.
			for (int ball = 0; ball < 5 && !game.GameHasEnded; ball++)
			{
				Bowl(game, new Vector2(960f, 600f));
				Player.RunUntil(() => game.PlayerTurnState() == 1 || game.GameHasEnded, 1800);
			}
			Assert.True(game.GameHasEnded);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.True(Player.RunUntil(() => ui.obj_endGamePopup.activeSelf, 600));
			Assert.Equal("50", ui.lbl_numGemsEarned.text);
			Assert.Equal(50, GemsEarned());

			// The popup closed, the rematch declined: back to the town.
			UICamera.Click(ui.btn_closeEndGamePopup.gameObject);
			Player.Run(2);
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Red();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		[Fact]
		public void OfflineServerAddsAStrikesNextTwoBallsAndASparesNextOneAndGivesTheLastFrameAThirdBallAfterASpare()
		{
			Boot();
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
