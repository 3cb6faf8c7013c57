using System;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Network;
using GameServerStandIn;
using GameStart;
using MiniGames;
using MiniGames.FourGem;
using MiniGames.HotCocoaMachine;
using MiniGames.PVPHotAirBalloon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Minigames on the server stand-in: PVP games between two players, Alice (the program) and Bob
	/// (a bare client), and Alice's keepsakes, rewards and paid plays. The game's level comes from the start (Start/Scenes.cs: the game, its popups and
	/// its scene objects).
	/// </summary>
	public class PvpOnlineTests : PvpTestBase
	{
		[Fact]
		public void AnAcceptedInviteStartsTheGameForBothAndTheOpponentLeavingIsAWinPaid()
		{
			BobLogsIn();
			int gems = _server.GetAccount("Alice").Gems;

			// Bob invites Alice to a balloon match: the invite comes up; she accepts.
			Bob("mp", "90128", "0", "Alice");
			UI_Popup_GameInvite invite = null;
			Assert.True(Wait(() => (invite = AJPWWindowManager.GetWindow("UI_Popup_GameInvite") as UI_Popup_GameInvite) != null && invite.isSetup));
			invite.BtnClicked_Accept();

			// Both get the start; Alice's program loads the game's level and the game seats them
			// (Bob invited: seat 0).
			Assert.True(BobGets("ms", d => d.Contains("90128") && d.Contains("Alice")));
			Assert.True(Wait(() => MiniGameBase.baseInstance is PVPHotAirBalloonGameManager && !CoreLoadingManager.IsLoading
				&& ((PVPHotAirBalloonGameManager)MiniGameBase.baseInstance).player2.playerId == UserInfo.Me.User.sfsUserId));
			PVPHotAirBalloonGameManager game = (PVPHotAirBalloonGameManager)MiniGameBase.baseInstance;
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);

			// Bob leaves: Alice wins by his quit, and the server pays her the winner's gems.
			Bob("ml");
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 250));
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.True(game.GameHasEnded);
		}

		/// <summary>Alice's finger on a FourGem column: down over it on the game's camera, then up.</summary>
		private void AliceDropsInColumn(FourGemGameManager inGame, int inColumn)
		{
			Vector3 over = inGame.gameCamera.WorldToScreenPoint(new Vector3(inColumn - 3, 0f, 0f));
			Input.SetMouse(over, 0, true);
			Wait(() => true);
			Player.Step();
			Input.SetMouse(over, 0, false);
			Player.Step();
		}

		[Fact]
		public void AFourGemRoundOfTwoPlayersIsWonByTheFirstLineOfFourAndPaysTheWinner()
		{
			BobLogsIn();
			int gems = _server.GetAccount("Alice").Gems;

			// Bob invites Alice to FourGem; she accepts. The server's start sets up her game (it
			// asks for the players); both are ready once the instructions close: Bob (seat 0) plays.
			FourGemGameManager game = InvitedByBob<FourGemGameManager>("90113");
			Bob("mm", "90113", "init");
			Assert.True(BobGets("mm", d => d[2] == "init" && d.Contains("Alice") && d.Contains("Bob")));
			Bob("mm", "90113", "ready");
			Assert.True(BobGets("mm", d => d[2] == "round" && d[3] == "0"));

			// Bob drops in columns 0, 0, 1, 1; Alice four times in column 6, each once the
			// other's bug has landed on both boards. A drop out of turn is refused.
			string[] bob = { "0", "0", "1", "1" };
			for (int turn = 0; turn < 4; turn++)
			{
				_bob.Got.Clear();
				Bob("mm", "90113", "mark", bob[turn]);
				Assert.True(BobGets("mm", d => d[2] == "mark" && d[4] == bob[turn]));
				Bob("mm", "90113", "markdone");
				if (turn == 0)
				{
					Bob("mm", "90113", "mark", "3");
					Assert.True(BobGets("mm", d => d[2] == "invalid" && d[7] == "1"));
				}
				// Her turn (its timer runs) once Bob's bug has landed on her board.
				Assert.True(Wait(() => game._turnTimer > 0f));
				AliceDropsInColumn(game, 6);
				Assert.True(BobGets("mm", d => d[2] == "mark" && d[3] == "1" && d[4] == "6"));
				Bob("mm", "90113", "markdone");
				Assert.True(Wait(() => game._turnTimer < 0f || game.winCondition != EWinCondition.NOT_AVAILABLE));
			}

			// Her fourth makes a line of four: both are told she won with its cells; she wins and
			// is paid the win (the round took over 15 s: the full 100 gems), and her end popup shows.
			Assert.True(BobGets("mm", d => d[2] == "mark" && d[5] == "1" && d.Skip(7).Take(8).SequenceEqual(new[] { "6", "0", "6", "1", "6", "2", "6", "3" })));
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + (game.GameTime > 15f ? 100 : 50)));
			Assert.True(Wait(() => game.uiManager.groupEndGamePopup.activeSelf));

			// The win counts toward FourGem's first reward (AchievementGroupChartData): the
			// rewards window shows it ready, and its prize button collects it.
			Assert.True(Wait(() => UserInfo.Me.achievements.ContainsKey("46101") && UserInfo.Me.achievements["46101"].CanCollect));
			UI_Window_MiniGameRewards.OpenWindow();
			UI_MiniGameRewardGroup fourGem = null;
			Assert.True(Wait(() => (fourGem = UnityEngine.Object.FindObjectsOfType<UI_MiniGameRewardGroup>().FirstOrDefault(g => g.RewardGroupDef != null && g.RewardGroupDef.defID == "46120")) != null));
			Assert.Equal(1, fourGem.RewardsAvailable);
			UICamera.Click(fourGem.prizeButtons[0].gameObject);
			Assert.True(Wait(() => _server.GetAccount("Alice") != null && !UserInfo.Me.achievements["46101"].CanCollect));
		}

		[Fact]
		public void FourGemOpponentLeavingEarlyIsAWinPaidTheConsolationOnce()
		{
			BobLogsIn();
			int gems = _server.GetAccount("Alice").Gems;
			FourGemGameManager game = InvitedByBob<FourGemGameManager>("90113");

			// Bob leaves within the first 15 s: a win, paid as the consolation (chart 34155), not
			// the full win (34163); the fireworks go off. Nothing more is paid after.
			Bob("ml");
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS && _server.GetAccount("Alice").Gems == gems + 50));
			Assert.True(game._endGameEffect.activeSelf);
			Wait(() => false, 2000);
			Assert.Equal(gems + 50, _server.GetAccount("Alice").Gems);
		}

		/// <summary>The player taps the scene object of that name under inParent (the UI camera's click).</summary>
		private static void Tap(Component inParent, string inName)
		{
			UICamera.Click(inParent.GetComponentsInChildren<Transform>(true).First(t => t.name == inName).gameObject);
		}

		[Fact]
		public void HotCocoaMachineLaunchedFromTheHubKeepsTheFiveChoicesAsTheEmoteWornBackInTheWorld()
		{
			HCMGameManager game = FromStart<HCMGameManager>("90118");
			Assert.Equal("91118", RoomManager.instance.CurrentLevelDef.defID);
			Player.RunSeconds(1f);

			// The tall cup (1), then its second colour (1): emote index 1 × 2 colours + 1 = 3.
			UICamera.Click(game.cupSelector.cups[1].gameObject);
			game.cupSelector.OnSwapColorClicked();
			game.cupSelector.OnSelectColorClicked();
			Assert.True(game.selectedCup.cups[1].cupColors[1].activeSelf);
			Player.RunSeconds(2.5f);

			// Dark cocoa, poured hot (the lever stays up).
			Tap(game.cocoaSelector, "DarkBrown");
			Player.RunSeconds(3.5f);
			Assert.True(game.temperatureHotEffect.activeSelf);
			Assert.True(game.pourEffect.pourEffects[1].activeSelf);

			// Marshmallows, then chocolate chips: a secondary topping is stored per primary,
			// chips (2) on marshmallows is 2 × 2 + 1 = 5.
			Tap(game.toppingSelector1, "Marshmallow");
			Player.Step();
			Tap(game.toppingSelector2, "ChocolateChips");
			Player.RunSeconds(0.5f);

			Assert.True(game.secondaryToppingsMarshmallows[2].activeSelf);
			Assert.Equal("3578", UserInfo.Me.PendingPersistentEmoteDefId);
			int expected = SharedUtils.GetIntFromPersistentEmoteIndices(new[] { 3, 1, 1, 5, 0 });
			Assert.Equal(expected.ToString(), UserInfo.Me.PendingPersistentEmoteData);
			Assert.Equal(0, GemsEarned());

			// The game then leaves for the level the player came from, where the avatar wears it.
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && Avatar_Local.instance != null && Avatar_Local.instance.info.persistentEmote != null));
			Assert.Equal("3578", Avatar_Local.instance.info.persistentEmote.defID);
		}

		[Fact]
		public void TheClawMachineShortOfGemsShowsItsNotEnoughGemsPopup()
		{
			_server.GetAccount("Alice").Gems = 10;

			// A play costs 25 gems: the server refuses it and the machine says so.
			global::MiniGames.ClawMachine.Claw3DGameManager claw = FromStart<global::MiniGames.ClawMachine.Claw3DGameManager>("27649");
			claw.MenuYes();
			Assert.True(Wait(() => claw.notEnoughGemsPopUp.activeSelf));
			Assert.Equal(10, _server.GetAccount("Alice").Gems);
		}

		[Fact]
		public void AnotherPlayerJoiningTheHostedGameStartsItForBoth()
		{
			BobLogsIn();

			// Alice hosts a balloon match; Bob taps her bubble and joins it ("mcp"): no invite to
			// take, the game starts for both with the host in seat 0.
			Bob("mcp", "90128", "0", "Alice");
			Assert.True(BobGets("ms", d => d.Contains("90128") && d.Contains("Bob")));
			Assert.True(Wait(() => MiniGameBase.baseInstance is PVPHotAirBalloonGameManager && !CoreLoadingManager.IsLoading
				&& ((PVPHotAirBalloonGameManager)MiniGameBase.baseInstance).player1.playerId == UserInfo.Me.User.sfsUserId));
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
		}

		[Fact]
		public void BackFromALostGameThePostPvpPopupsRematchInvitesTheOpponentAgain()
		{
			BobLogsIn();
			UserInfo.Create("Bob", UserNameStatus.Moderated, 99);
			PostPVPManager.instance.SetPostPVPResult("90128", "Bob", PostPVPManager.PostPVPResult.PVPResult.LOST);

			// Back in the world: the popup offers the rematch (Alice and Bob aren't buddies: a
			// buddy request too); the rematch alone invites Bob to the same game.
			GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
			UI_Popup_PostPVP popup = null;
			Assert.True(Wait(() => (popup = AJPWWindowManager.GetWindow(UIWindowId.PostPVP) as UI_Popup_PostPVP) != null && popup.IsOpen));
			popup.BtnClicked_ToggleAddBuddy();
			popup.BtnClicked_Submit();
			Assert.True(BobGets("mp", d => d.Contains("90128") && d.Contains("Alice")));
			Assert.False(MinigameXtHandler.canSendPvpInvite());
		}
	}
}
