using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using MiniGames;
using MiniGames.HorseRace;
using MiniGames.HorseRacePVP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The server-run games D–L played online: the program logged in to the server stand-in, the
	/// game launched the way the program launches it.
	/// </summary>
	public class OnlineRoundsDtoLTests : PvpTestBase
	{
		public OnlineRoundsDtoLTests() : base("rider")
		{
		}

		[Fact]
		public void HorseRaceOnTheServerStandInRunsTheRaceAndPaysThePlace()
		{
			// The rider, logged in from the start, starts the race: the stand-in seats the rider in
			// lane 0, the AI riders in the others.
			int gems = _server.GetAccount("rider").Gems;
			HorseRaceGameManager game = FromStart<HorseRaceGameManager>("90116");
			Assert.True(Wait(() => game._gameState == HorseRaceGameManager.GameState.RACING, 30000));

			// The race is run to the line; the stand-in places the riders and the rider is paid
			// the place's gems.
			Assert.True(Wait(() => game._gameState == HorseRaceGameManager.GameState.RACE_RESULTS, 60000));
			Assert.InRange(game._myPlayer._finishPlace, 1, 6);
			int place = game._myPlayer._finishPlace;
			Assert.True(Wait(() => _server.GetAccount("rider").Gems != gems));
			Assert.Equal(RoundsDtoOTests.HORSE_RACE_PLACE_GEMS[place - 1], _server.GetAccount("rider").Gems - gems);
		}

		#region HorseRacePVP

		/// <summary>
		/// Bob, a second player on a socket client of his own, invites the rider to HorseRacePVP;
		/// the rider accepts from the invite popup and the program loads the game's level.
		/// </summary>
		private HorseRacePVPGameManager BobInvitesTheRider()
		{
			HorseRacePVPGameManager game = InvitedByBob<HorseRacePVPGameManager>("90117", 30000);
			Assert.True(Wait(() => game.Player != null, 30000));
			return game;
		}

		[Fact]
		public void HorseRacePVPTheFirstOverTheLineWinsAndIsPaidTheWinAndItsPickups()
		{
			HorseRacePVPGameManager game = BobInvitesTheRider();
			int gems = _server.GetAccount("rider").Gems;

			// Bob invited, so Bob picks the stage (the rider waits); both horses walk to the
			// start, both are ready, the countdown runs and the race begins.
			Assert.Equal("Bob", game.Opponent._username);
			Bob("mm", "90117", "stageSelect", "1");
			Assert.True(Wait(() => game.SelectedLevelIndex == 1 && game.State == HorseRacePVPGameManager.GameState.WAITING_FOR_START, 20000));
			Bob("mm", "90117", "ready");
			Assert.True(Wait(() => game.State == HorseRacePVPGameManager.GameState.RACING, 20000));

			// The rider jumps (space) and boosts; Bob's horse slows to a trot. The rider crosses
			// the line first: a win, 250 gems and the pickups, paid by the server.
			Input.TapKey(KeyCode.Space);
			game.uiManager.btnPressedBoost();
			Bob("mm", "90117", "position", "100", "100", "650");
			Assert.True(Wait(() => game.GameHasEnded && _server.GetAccount("rider").Gems != gems, 60000));
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.InRange(game.TotalGemsEarned, 250, 400);
			Assert.Equal(gems + game.TotalGemsEarned, _server.GetAccount("rider").Gems);
			Assert.True(_bob.Got.Exists(d => d[2] == "position"));

			// The results close to the rematch question; no rematch: back to the world.
			game.uiManager.BtnClicked_CloseResults();
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Red();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 20000));
		}

		[Fact]
		public void HorseRacePVPTheOpponentLeavingBeforeTheRaceIsAWinPaidAsATie()
		{
			HorseRacePVPGameManager game = BobInvitesTheRider();
			int gems = _server.GetAccount("rider").Gems;

			// Bob leaves while he still has the stage to pick: the rider wins by his quit and is
			// paid the tie's 125 gems; the results close straight back to the world.
			Bob("ml");
			Assert.True(Wait(() => game.GameHasEnded && _server.GetAccount("rider").Gems != gems, 20000));
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(gems + 125, _server.GetAccount("rider").Gems);
			game.uiManager.BtnClicked_CloseResults();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 20000));
		}

		#endregion
	}
}
