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

		#region Pushy

		[Fact]
		public void PushyOpponentFallingIsAWinPaidMoreTheLessTimeWasLeft()
		{
			PushyGameManager game = NewGame<PushyGameManager>("90138", g =>
			{
				g.localPlayer = new GameObject("myMover").AddComponent<PushyInputHandler>();
				g.otherPlayer = new GameObject("theirMover").AddComponent<PushyInputHandler>();
				g.inputHandler = Prefab<PushyInputHandler>("mover");
				Fill(new GameObject("audio").AddComponent<PushyAudio>(), new Dictionary<System.Type, object>(), 2);
				g.obstacleManager = new GameObject("obstacles").AddComponent<PushyObstacleManager>();
				g.obstacleManager.obstacleUsage = PushyObstacleManager.EObstacleUsage.LOCAL_RANDOM;
				g.obstacleManager.gameData = ScriptableObject.CreateInstance<PushyData_Scriptable>();
			});
			game.MiniGameInit();
			ServerStarts("90138", "room", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			// Each mover carries its loaded avatar, as the game sets them up once the avatars are in.
			game.localPlayer.Init(PushyInputHandler.EMoverType.LOCAL, new GameObject("myAvatar").AddComponent<ActorMesh>().transform);
			game.otherPlayer.Init(PushyInputHandler.EMoverType.NETWORKED, new GameObject("theirAvatar").AddComponent<ActorMesh>().transform);
			game.localPlayer.reset(game.player1.platformTransform.position);
			game.otherPlayer.reset(game.player2.platformTransform.position);
			game.uiManager.btnClicked_closeHowToPlay();

			// Countdown, then the server's go at its clock 1000 ms.
			ServerSays("start");
			Player.RunSeconds(5.5f);
			ServerSays("goFinished", "1000", "0");
			Assert.Equal(PushyGameManager.EgameState.gameRunning, game.gameState);

			// At 19000 ms (12 s left) the opponent is at the edge.
			ServerSays("move", "-20", "0", "19000");
			Player.Step();
			Assert.Equal("12", game.uiManager.lbl_timerUI.text);
			// The opponent's mover, pushed past the edge, reports the fall.
			ServerSays("opponentfell");
			Assert.True(game.otherPlayer.opponentFell);
			game.SomeoneFell(false);
			Player.RunSeconds(3f);

			// Time gems run from 100 (nobody left) down to 25 (all 30 s left): 12 s left pays 70.
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 70 }, GemsSent());
		}

		#endregion
	}
}
