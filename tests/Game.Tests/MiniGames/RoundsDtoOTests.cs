using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiniGames;
using MiniGames.FallingPhantoms;
using MiniGames.FourGem;
using MiniGames.GemBreaker;
using MiniGames.HorseRace;
using MiniGames.JourneysMineSweeper;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the minigames D–O as the program plays them: launched from the start (FromStart),
	/// the player's input, the rule that decides the result and the gems the server paid.
	/// </summary>
	public partial class RoundsDtoOTests : MiniGameTestBase
	{
		#region FallingPhantoms

		/// <summary>The gems of 1st to 8th place (MiniGameBalanceChartData 17990 ... 17989).</summary>
		private static readonly int[] FALLING_PHANTOMS_RANK_GEMS = { 100, 75, 60, 50, 40, 30, 20, 10 };

		[Fact]
		public void FallingPhantomsRanksThePlayerByTheOrderOfTheHitsAndPaysTheRankTablePlusTheBonusBags()
		{
			FallingPhantomsGameManager game = FromStart<FallingPhantomsGameManager>("90111");

			// The eight avatars are built, the countdown runs, then the phantoms fall; the player
			// runs to the right.
			Assert.True(Player.RunUntil(() => game.input.enabled, 1200));
			Assert.Equal(7, ((GameObject[])MiniGameScene.GetField(game, "_opponents")).Length);
			Input.SetAxis("Horizontal", 1f);
			Player.RunSeconds(1f);
			Input.SetAxis("Horizontal", 0f);

			// The phantoms hit the avatars (the ground takes the others) until all are hit or the
			// minute is up; the player's place is counted from the hits and paid by the rank
			// table, with the bags picked up; the fun fact comes up.
			Assert.True(Player.RunUntil(() => (bool)MiniGameScene.GetField(game, "_roundFinished"), 60 * 90));
			Player.RunSeconds(1f);
			Assert.Null(Player.LastException);
			int rank = (int)MiniGameScene.GetField(game, "_playerRank");
			Assert.InRange(rank, 1, 8);
			Assert.Equal(FALLING_PHANTOMS_RANK_GEMS[rank - 1] + (int)MiniGameScene.GetField(game, "_bonusGems"), GemsEarned());
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<MiniGamePopupUI>(), p => p.type == MiniGamePopupType.ResultSingleRoundFunFact);
		}

		#endregion

		#region HorseRace

		/// <summary>The gems of 1st to 6th place (MiniGameBalanceChartData 30406 ... 30414).</summary>
		internal static readonly int[] HORSE_RACE_PLACE_GEMS = { 150, 100, 75, 50, 40, 30 };

		[Fact]
		public void HorseRaceServerPlacesTheRidersInTheOrderTheyCrossTheLineAndPaysThePlace()
		{
			HorseRaceGameManager game = FromStart<HorseRaceGameManager>("90116");

			// The server seats the player in lane 0 with AI riders in the others; once the player
			// is ready and the intro has run, the countdown and the start.
			Player.RunUntil(() => game._gameState == HorseRaceGameManager.GameState.RACING, 60 * 40);
			Assert.Null(Player.LastException);
			Assert.Equal(HorseRaceGameManager.GameState.RACING, game._gameState);
			HorseRacePlayer[] ai = (HorseRacePlayer[])MiniGameScene.GetField(game, "_aiplayers");
			List<HorseRacePlayer> riders = new List<HorseRacePlayer> { game._myPlayer };
			riders.AddRange(ai.Skip(1));

			// Each rider's frame over the line, until the results come.
			Dictionary<HorseRacePlayer, int> crossed = new Dictionary<HorseRacePlayer, int>();
			for (int frame = 0; frame < 60 * 120 && game._gameState == HorseRaceGameManager.GameState.RACING; frame++)
			{
				Player.Step();
				foreach (HorseRacePlayer rider in riders)
				{
					if (!crossed.ContainsKey(rider) && (int)MiniGameScene.GetField(rider, "_raceCompleteState") > 0)
						crossed[rider] = frame;
				}
			}
			Assert.Null(Player.LastException);
			Assert.Equal(HorseRaceGameManager.GameState.RACE_RESULTS, game._gameState);
			Assert.Equal(6, crossed.Count);

			// Places 1 to 6 follow the order over the line; the player is paid the place's gems.
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, riders.Select(r => r._finishPlace).OrderBy(p => p).ToArray());
			foreach (HorseRacePlayer a in riders)
			{
				foreach (HorseRacePlayer b in riders)
				{
					if (crossed[a] < crossed[b])
						Assert.True(a._finishPlace < b._finishPlace);
				}
			}
			Assert.Equal(HORSE_RACE_PLACE_GEMS[game._myPlayer._finishPlace - 1], GemsEarned());

			// The next race follows the results.
			Assert.True(Player.RunUntil(() => game._gameState == HorseRaceGameManager.GameState.RACE_INTRO, 60 * 12));
		}

		#endregion

		#region JourneysMineSweeper

		/// <summary>The journey from the start, its board dealt by the offline server.</summary>
		private JourneysMineSweeperGameManager NewJourney()
		{
			JourneysMineSweeperGameManager game = FromStart<JourneysMineSweeperGameManager>("90119");
			Assert.True(Player.RunUntil(() => game.CanTouchTap(), 120));
			return game;
		}

		/// <summary>
		/// A tap on the board's cell x, row y, where the game's camera sees it (the board's touchable
		/// passes it on); held, the finger stays on it longer than a hold takes before it is lifted.
		/// </summary>
		private static void TapCell(JourneysMineSweeperGameManager inGame, int inX, int inY, bool inHeld = false)
		{
			Vector3 at = inGame.gameCamera.WorldToScreenPoint(new Vector3(inX, 0f, -inY));
			Input.SetMouse(new Vector2(at.x, at.y), 0, true);
			if (inHeld)
				Player.RunSeconds(0.7f);
			else
				Player.Step();
			Input.SetMouse(new Vector2(at.x, at.y), 0, false);
			Player.Run(3);
		}

		[Fact]
		public void JourneysMineSweeperPaysEachTreasureWalkedOntoUntilAPhantomOrTheExitEndsTheWalk()
		{
			JourneysMineSweeperGameManager game = NewJourney();
			int[,] open = (int[,])MiniGameScene.GetField(game, "_revealedStatus");
			Assert.Equal(new[] { 2, 5 }, new[] { open.GetLength(0), open.GetLength(1) });
			Assert.Equal(4f, game._objExit.transform.localPosition.x);

			// The player walks the fogged cells column by column, each from the open cell beside it.
			for (int x = 2; x < 5 && game.CanTouchTap(); x++)
			{
				for (int y = 0; y < 2 && game.CanTouchTap(); y++)
				{
					TapCell(game, x, y);
					Assert.True(game.CanTouchTap() || open[y, x] == 1);
				}
			}
			Assert.Null(Player.LastException);

			// A phantom ends the walk (the board holds one), or the exit is reached: taps go unanswered.
			Assert.False(game.CanTouchTap());
			GameObject phantom = game._gameBoard.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(o => o.name == "Phantom");
			Assert.True(phantom != null || (int)MiniGameScene.GetField(game, "_gameState") == 3);

			// Each treasure walked onto was paid as the counter shows, and at the exit the journey's prize
			// (PrizeChartData 5401: two chests, so the prize wheel, spun, pays one); the close button leaves.
			int[] prizes = { 0 };
			if ((int)MiniGameScene.GetField(game, "_gameState") == 3)
			{
				prizes = PrizeChartData.GetDefWithDefID("5401").prizeChestRefArray.Select(c => PrizeChestChartData.GetDefWithDefID(c).gems).ToArray();
				UI_Window_SpinWheel wheel = Screens.ScreenWorld.WaitOpen<UI_Window_SpinWheel>(UIWindowId.SpinWheel);
				UICamera.Click(wheel.spinButton.gameObject);
				Assert.True(Player.RunUntil(() => !wheel.prizeWheel.enabled, 600));
				Player.RunSeconds(2f);
			}
			Assert.Contains(GemsEarned() - int.Parse(game.uiManager.labelGems.text), prizes);
			game.uiManager.BtnClicked_Closed();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.defID == "1446" && !LevelManager.IsLoading, 300));
		}

		[Fact]
		public void JourneysMineSweeperMovesOnlyNextToOpenCellsAndFlagsOnlyFog()
		{
			JourneysMineSweeperGameManager game = NewJourney();
			int[,] open = (int[,])MiniGameScene.GetField(game, "_revealedStatus");

			// Column 3 lies two cells from the open start area: a tap there asks nothing.
			int row = open[0, 4] == 1 ? 0 : 1;
			TapCell(game, 3, row);
			Assert.True(game.CanTouchTap());
			Assert.Equal(0, open[row, 3]);

			// A hold flags that fogged cell, a second takes the flag off; an open cell takes none.
			TapCell(game, 3, row, true);
			Assert.Contains(game._gameBoard.GetComponentsInChildren<Transform>(true), t => t.name == "Marker");
			TapCell(game, 3, row, true);
			Player.Step();
			Assert.DoesNotContain(game._gameBoard.GetComponentsInChildren<Transform>(true), t => t.name == "Marker");
			TapCell(game, 1, 0, true);
			Assert.DoesNotContain(game._gameBoard.GetComponentsInChildren<Transform>(true), t => t.name == "Marker");

			// A flagged fogged cell is not walked into.
			TapCell(game, 2, 0, true);
			TapCell(game, 2, 0);
			Assert.Equal(0, open[0, 2]);
			Assert.True(game.CanTouchTap());
		}

		#endregion
	}
}
