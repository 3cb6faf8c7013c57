using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.Painting;
using MiniGames.PhantomBlast;
using MiniGames.PhantomVortexGame;
using MiniGames.Pushy;
using MiniGames.PVPCheckers;
using MiniGames.PVPStack;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the games P (PVP games, Painting, the Phantom games, PillBugs, Pushy)
	/// through the games' own code: the server's messages go to the game's handlers, the
	/// player's input to the game's own input methods, and the rule that decides the result is
	/// checked with the gems sent.
	/// </summary>
	public class Games4RoundTests
	{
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
