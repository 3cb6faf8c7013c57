using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.Painting;
using MiniGames.PhantomBlast;
using MiniGames.PhantomVortexGame;
using MiniGames.PopN;
using MiniGames.PVPCheckers;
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
	/// Rounds of the games P (PVP games, Painting, the Phantom games, PillBugs, PopN,
	/// Trivia) through the games' own code: the server's messages go to the game's handlers, the
	/// player's input to the game's own input methods, and the rule that decides the result is
	/// checked with the gems sent.
	/// </summary>
	public class Games4RoundTests
	{
		#region PvpTrivia

		private static PvpTriviaGameManager NewTrivia()
		{
			PvpTriviaGameManager game = NewGame<PvpTriviaGameManager>("90139", g => g._answerFXs = new GameObject[4]);
			game.MiniGameInit();
			// The server seats the opponent first (slot 0) and us second (slot 1), 3 questions.
			ServerSays("init", "3", OPPONENT.ToString(), "them", "0", ME.ToString(), "me", "0");
			ServerSays("startup");
			return game;
		}

		/// <summary>One question: the server asks, we click an answer, the server sends both results.</summary>
		private static void Question(PvpTriviaGameManager inGame, int inNumber, int inAnswer, int inClicked, int inTheirTotal, int inMyTotal, bool inFinal)
		{
			ServerSays("question", inAnswer.ToString(), inNumber.ToString(), "q", "a1", "a2", "a3");
			if (inClicked == 0) inGame.Answer1Click();
			else if (inClicked == 1) inGame.Answer2Click();
			else inGame.Answer3Click();
			ServerSays("answer", inFinal ? "1" : "0", "2", "1", inTheirTotal.ToString(), inClicked == inAnswer ? "1" : "0", inMyTotal.ToString());
			inGame.ReadyForNextQuestion();
		}

		[Fact]
		public void PvpTriviaMostCorrectWinsAndAPerfectGameAdds25Gems()
		{
			PvpTriviaGameManager game = NewTrivia();
			Player.RunSeconds(16f);

			// We answer all three right; the opponent gets two. We are slot 1 of the server's order.
			Question(game, 1, 2, 2, 1, 1, false);
			Question(game, 2, 0, 0, 2, 2, false);
			Assert.Empty(GemsSent());
			Question(game, 3, 1, 1, 2, 3, true);

			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 100 + 25 }, GemsSent());
		}

		[Theory]
		[InlineData(3, 3, EWinCondition.TIE, 50 + 25)]
		[InlineData(2, 3, EWinCondition.FAILURE, 25)]
		public void PvpTriviaTieAndLossPayTheirAmountsThePerfectBonusOnlyWhenAllAreRight(int inMine, int inTheirs, EWinCondition inResult, int inGems)
		{
			PvpTriviaGameManager game = NewTrivia();
			Question(game, 1, 0, 0, 1, 1, false);
			Question(game, 2, 0, 0, 2, 2, false);
			Question(game, 3, 0, inMine == 3 ? 0 : 1, inTheirs, inMine, true);

			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(new[] { inGems }, GemsSent());
		}

		[Fact]
		public void PvpTriviaOpponentLeavingMidGameIsAWinByQuit()
		{
			PvpTriviaGameManager game = NewTrivia();
			Question(game, 1, 0, 0, 0, 1, false);
			OpponentLeaves();
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			// A quick win (under 15 s) pays the tie amount.
			Assert.Equal(new[] { 50 }, GemsSent());
		}

		#endregion

		#region PopN

		private static GameObject Balloon(BalloonType inType)
		{
			GameObject prefab = new GameObject(inType + "Balloon");
			prefab.SetActive(false);
			BalloonMover mover = prefab.AddComponent<BalloonMover>();
			mover.balloonType = inType;
			mover.balloonBurstFX = new GameObject("burst");
			mover.balloonBurstFXNegative = new GameObject("burstNegative");
			mover.balloonBurstWrongFX = new GameObject("burstWrong");
			prefab.SetActive(true);
			return prefab;
		}

		private static PopNGameManager NewPopN()
		{
			PopNGameManager game = NewGame<PopNGameManager>("90137", g =>
			{
				g.gameRoundTime = 20;
				g.balloons = new GameObject("balloons").AddComponent<BalloonManager>();
				g.balloons.yellowBalloons = new[] { Balloon(BalloonType.Yellow) };
				g.balloons.purpleBalloons = new[] { Balloon(BalloonType.Purple) };
				g.balloons.negativeBalloons = new[] { Balloon(BalloonType.Negative) };
				g.balloons.positiveBalloons = new[] { Balloon(BalloonType.Positive) };
			});
			game.MiniGameInit();
			// We are the server's second player: our balloons are the purple ones.
			ServerSays("init", OPPONENT.ToString(), "them", "0", ME.ToString(), "me", "0");
			game.OnHowToPlayClosed();
			ServerSays("start", "7");
			return game;
		}

		[Fact]
		public void PopNServerNamesTheWinnerWhoIsPaidOnce()
		{
			PopNGameManager game = NewPopN();
			Assert.Equal(BalloonType.Purple, game.GetMyBalloonType());
			Player.RunSeconds(4f);
			Assert.True(game.IsRoundActive());

			// We tap a spawned purple balloon: it pops, and the server counts it for us.
			BalloonMover purple = Object.FindObjectsOfType<BalloonMover>().First(b => b.balloonType == BalloonType.Purple && b.gameObject.name.Contains("Clone"));
			purple.PopBalloon(PoppedType.LocalPlayer);
			Player.Step();
			Assert.True(purple == null);
			ServerSays("score", ME.ToString(), "10", "x", "0", "-1");
			Assert.Equal("10", game.uiManager.player1Hud.playerMatches.text);

			// The round runs out; the server names slot 1 (us) the winner after more than 15 s.
			Player.RunSeconds(18f);
			Assert.False(game.IsRoundActive());
			ServerSays("gameover", "1");
			Player.RunSeconds(2f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 100 }, GemsSent());
		}

		[Theory]
		[InlineData("0", EWinCondition.FAILURE, 25)]
		[InlineData("2", EWinCondition.TIE, 50)]
		public void PopNLossAndDrawPayTheirChartAmounts(string inWinner, EWinCondition inResult, int inGems)
		{
			PopNGameManager game = NewPopN();
			Player.RunSeconds(2f);
			ServerSays("gameover", inWinner);
			Player.RunSeconds(2f);
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(new[] { inGems }, GemsSent());
		}

		#endregion

		#region PhantomBlast

		/// <summary>A level from the level select: it loads, the how-to-play closes, the start button starts it.</summary>
		private static void PlayBlastLevel(PhantomBlastGameManager inGame, int inLevel)
		{
			inGame.uiManager.BtnClicked_Menu();
			EventDelegate.Execute(inGame.uiManager.pagedLevelSelectScreen.levelButtons[inLevel].GetComponent<UIButton>().onClick);
			Player.RunSeconds(2.5f);
			inGame.uiManager.BtnClicked_Continue();
			Player.Step();
			inGame.uiManager.BtnClicked_StartLevel();
			// The finger drags up from where it touched: the ball rolls ahead over the gem to the finish.
			Input.SetMouse(new Vector3(400f, 300f, 0f), 0, true);
			Player.Step();
			Input.SetMouse(new Vector3(400f, 400f, 0f), 0, true);
			Assert.True(Player.RunUntil(() => inGame.uiManager.successPopup.gameObject.activeSelf, 600));
			Input.SetMouse(new Vector3(400f, 400f, 0f), 0, false);
			Player.Step();
			inGame.uiManager.successPopup.gameObject.SetActive(false);
		}

		[Fact]
		public void PhantomBlastPaysGemsTimesTheStarMultiplierPlusTheNewStarsBonus()
		{
			Input.Reset();
			PhantomBlastGameManager game = Level<PhantomBlastGameManager>("MG_PhantomBlast");
			game.MiniGameInit();
			Player.Run(5);
			Assert.True(game.uiManager.startScreenContainer.activeSelf);
			game.uiManager.BtnClicked_StartGame();

			// Level 1, finished well under its three-star time (20 s) with its gem: the gem counts
			// three times, and all three stars are new (5 + 10 + 20).
			PlayBlastLevel(game, 0);
			Assert.Equal(new[] { 1 * 3 + 35 }, GemsSent());

			// The same level again: no star is new, so only the gem counts.
			PlayBlastLevel(game, 0);
			Assert.Equal(new[] { 38, 3 }, GemsSent());
		}

		[Fact]
		public void PhantomBlastStarsComeFromTheLevelTimes()
		{
			Player.Reset();
			PhantomBlastLevelManager levels = new GameObject("levels").AddComponent<PhantomBlastLevelManager>();
			// Level 2: two stars under 60 s, three under 30 s; any finishing time earns one.
			Assert.Equal(3, levels.CaclulateStarsEarned(1, 29999));
			Assert.Equal(2, levels.CaclulateStarsEarned(1, 30000));
			Assert.Equal(2, levels.CaclulateStarsEarned(1, 59999));
			Assert.Equal(1, levels.CaclulateStarsEarned(1, 60000));
			Assert.Equal(0, levels.CaclulateStarsEarned(1, 0));
		}

		#endregion

		#region PhantomVortex

		private static PVGameManager NewVortex()
		{
			Input.Reset();
			PVGameManager game = Level<PVGameManager>("MG_PhantomVortex");
			game.MiniGameInit();
			return game;
		}

		/// <summary>
		/// The player holds the torch just behind the next phantom, on its far side from the
		/// nearest lit shaft: the phantom flees from the torch into a shaft.
		/// </summary>
		private static void CatchOnePhantom(PVGameManager inGame)
		{
			PhantomMover phantom = null;
			Assert.True(Player.RunUntil(() => (phantom = Object.FindObjectsOfType<PhantomMover>().FirstOrDefault(p => p.gameObject.activeInHierarchy)) != null, 300), "" + Player.LastException);
			int caught = inGame.gameTotalPhantoms;
			Assert.True(Player.RunUntil(() =>
			{
				if (inGame.gameTotalPhantoms > caught)
				{
					return true;
				}
				Vector3 lit = inGame.lights.Where(l => l != null && l.state == PhantomKiller.EState.on)
					.Select(l => l.transform.parent.position).OrderBy(l => Vector3.Distance(l, phantom.transform.position)).First();
				Vector3 away = phantom.transform.position - lit;
				away.y = 0f;
				Input.SetMouse(inGame.gameCamera.WorldToScreenPoint(phantom.transform.position + away.normalized * 1.2f));
				return false;
			}, 3000), "caught " + inGame.gameTotalPhantoms + ", success " + inGame.success);
		}

		[Fact]
		public void PhantomVortexPaysPerCatchWhenTheLevelsPhantomsAreCaught()
		{
			PVGameManager game = NewVortex();
			game.uiManager.BtnClicked_titleScreenPlay();
			game.uiManager.BtnClicked_infoScreenClose();

			// Level 1: one phantom; catching it ends the level, 3 gems a catch.
			CatchOnePhantom(game);
			Player.RunSeconds(1.5f);
			Assert.True(game.success);
			Assert.Equal(new[] { 3 }, GemsSent());

			// Level 2: two phantoms; the level goes on after the first catch.
			game.uiManager.BtnClicked_levelCompleteNext();
			Assert.Equal(2, game.level);
			CatchOnePhantom(game);
			Player.RunSeconds(1.5f);
			Assert.Equal(new[] { 3 }, GemsSent());
			CatchOnePhantom(game);
			Player.RunSeconds(1.5f);
			Assert.Equal(new[] { 3, 6 }, GemsSent());
			Assert.Equal(3, game.gameTotalPhantoms);
		}

		[Fact]
		public void PhantomVortexPastSixPhantomsGetsFasterAndSpawnsSoonerDownToTheMinimum()
		{
			PVGameManager game = NewVortex();
			game.PlayGame();
			for (int i = 0; i < 5; i++)
			{
				game.NextLevel();
			}
			Assert.Equal(6, game.level);
			Assert.Equal(2f, game.currentPhantomSpeed);
			for (int i = 0; i < 8; i++)
			{
				game.NextLevel();
			}
			Assert.Equal(2f + 8 * 0.2f, game.currentPhantomSpeed, 3);
			Assert.Equal(0.75f, (float)GetField(game, "_currentDelayTime"), 3);
		}

		#endregion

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

		#region Painting

		private static void Stroke(float inX)
		{
			Input.SetMouse(new Vector3(inX, 100f, 0f), 0, true);
			Player.Step();
			Input.SetMouse(new Vector3(inX + 40f, 140f, 0f), 0, true);
			Player.Step();
			Input.SetMouse(new Vector3(inX + 40f, 140f, 0f), 0, false);
			Player.Step();
		}

		private static void Key(KeyCode inKey)
		{
			Input.TapKey(inKey);
			Player.Step();
		}

		private static int[] Visible(PaintingCanvas inCanvas)
		{
			var queue = (LinkedList<PaintAction>)GetField(inCanvas, "_paintQueue");
			return queue.Select(a => (int)a.points[0].x).ToArray();
		}

		[Fact]
		public void PaintingUndoesAndRedoesStrokesWithinItsBuffer()
		{
			Player.Reset();
			Input.Reset();
			PaintingCanvas canvas = new GameObject("canvas").AddComponent<PaintingCanvas>();
			canvas.paintActionBufferSize = 3;
			canvas.minMoveDistance = 5f;
			canvas.checkInputOverNGUI = false;
			Fill(canvas, new Dictionary<System.Type, object>(), 1);
			Player.Step();

			// Two strokes, Z takes the last back, X brings it again.
			Stroke(10f);
			Stroke(20f);
			Assert.Equal(new[] { 10, 20 }, Visible(canvas));
			Assert.True(((List<PaintAction>)GetField(canvas, "_paintActions"))[1].points.Count > 2);
			Key(KeyCode.Z);
			Assert.Equal(new[] { 10 }, Visible(canvas));
			Key(KeyCode.X);
			Assert.Equal(new[] { 10, 20 }, Visible(canvas));

			// A new stroke after an undo drops what could be redone.
			Key(KeyCode.Z);
			Stroke(30f);
			Key(KeyCode.X);
			Assert.Equal(new[] { 10, 30 }, Visible(canvas));

			// The buffer holds three strokes: the oldest goes to the permanent layer and can no
			// longer be undone.
			Stroke(40f);
			Stroke(50f);
			Assert.Equal(new[] { 30, 40, 50 }, Visible(canvas));
			Key(KeyCode.Z);
			Key(KeyCode.Z);
			Key(KeyCode.Z);
			Key(KeyCode.Z);
			Assert.Empty(Visible(canvas));
			Key(KeyCode.X);
			Assert.Equal(new[] { 30 }, Visible(canvas));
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

		#region PVPCheckers

		[Theory]
		[InlineData("0", EWinCondition.SUCCESS)]
		[InlineData("1", EWinCondition.FAILURE)]
		[InlineData("-1", EWinCondition.TIE)]
		public void PVPCheckersServersGameOverPaysAtLeastTheMinimumInFifties(string inWinner, EWinCondition inResult)
		{
			CheckerManager game = Level<CheckerManager>("MG_PVPCheckers");
			game.MiniGameInit();
			// We invited (seat 0); the opponent is seat 1.
			ServerStarts("90127", "room", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			ServerSays("gameover", inWinner);
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(CheckerManager.CheckersGameState.GameEnded, game.gameState);
			// A game over in seconds pays the minimum, 50; a loss halves it, floored to a
			// multiple of 50 but never below the minimum.
			Assert.Equal(new[] { 50 }, GemsSent());
		}

		#endregion

		#region PVPStack

		[Fact]
		public void PVPStackJudgesHeightAccuracyAndGemsAndPaysTheCategoriesPlusTheWin()
		{
			PVPStackGame game = NewGame<PVPStackGame>("90129", g => SetField(g, "_miniGameData", new PVPStackData
			{
				gemComboLevels = new[] { 1, 3 },
				gemComboLevelAmounts = new[] { 5, 10 },
				stackBonusHeights = new int[0],
				stackBonusGemAmounts = new int[0]
			}));
			game.MiniGameInit();
			ServerStarts("90129", "room", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");

			// Our stacker reports a streak of three combos (5, 5, then 10 from the third), then a
			// miss; the opponent's one combo pays 5.
			game.OnPlayerComboScoreChange(1);
			game.OnPlayerComboScoreChange(1);
			game.OnPlayerComboScoreChange(1);
			game.OnPlayerComboScoreChange(-1);
			game.OnOpponentComboScoreChange(1);

			// The round ends with two equal (empty) stacks: height and accuracy are ties (both get
			// the category gems), the gem count is ours; one point to none wins.
			game.OnGameFinished();
			Player.RunSeconds(15f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 20 + 3 * 50 + 150 }, GemsSent());
		}

		#endregion
	}
}
