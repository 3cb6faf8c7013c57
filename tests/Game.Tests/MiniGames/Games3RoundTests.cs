using System;
using MiniGames;
using MiniGames.MadLibs;
using MiniGames.Marbles;
using MiniGames.MatchingCube;
using MiniGames.MazeRunner;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the games M–O through the games' own code: the server's messages go to the
	/// game's handlers, the player's input to the game's own input methods, and the rule that
	/// decides the result is checked with the gems sent.
	/// </summary>
	public class Games3RoundTests : IDisposable
	{
		public void Dispose()
		{
			Game.Tests.Screens.ScreenWorld.Leave();
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
		}

		/// <summary>Holds the keyboard axes until the condition holds (the avatar walks).</summary>
		private static void Walk(float inHorizontal, float inVertical, Func<bool> inUntil)
		{
			Input.SetAxis("Horizontal", inHorizontal);
			Input.SetAxis("Vertical", inVertical);
			Assert.True(Player.RunUntil(inUntil, 600));
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
		}

		#region MadLibs

		/// <summary>The program as the start runs it, offline in the hub, launches the game from the games list's call.</summary>
		private static T Launched<T>(string inMiniGameID) where T : MiniGameBase
		{
			Game.Tests.Screens.ScreenWorld.Boot();
			// The hub's first popups closed, as the player does.
			for (int i = 0; i < 5; i++)
			{
				Player.RunSeconds(1f);
				foreach (FENSANOR.NGUI.AJPWWindow window in UnityEngine.Object.FindObjectsOfType<FENSANOR.NGUI.AJPWWindow>())
				{
					if (window.IsOpen && !(window is UI_HUD))
						window.Close();
				}
			}
			SharedUtils.LoadMiniGame(inMiniGameID);
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance is T && MiniGameBase.baseInstance.IsManagedStarted && !CoreLoadingManager.IsLoading, 3000));
			return (T)MiniGameBase.baseInstance;
		}

		[Fact]
		public void MadLibsTheScenesServerCountsTheVoteOfTheQuadrantTheAvatarStandsInPaysItAndTellsTheStory()
		{
			MadLibsGameManager game = Launched<MadLibsGameManager>("90121");
			int gems = UserInfo.Me.Gems;
			Assert.True(Player.RunUntil(() => Avatar_Local.instance != null, 300));
			Transform avatar = Avatar_Local.instance.transform;

			// The scene's server offers the first slot's words (an animal), 15 s to vote: the
			// avatar walks into the back-left quadrant (choice 2), whose word wins and pays 50.
			Assert.False(game.WaitingForFirstRound);
			int chosen = -1;
			game.OnChosenWordProvided += i => chosen = i;
			Walk(-1f, -1f, () => avatar.position.x < -1f && avatar.position.z < -1f);
			Assert.Equal(2, game.ChoiceDetector.CurrentChoiceIndex);
			Assert.True(Player.RunUntil(() => chosen >= 0, 1200));
			Assert.Equal(2, chosen);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 50, 300));

			// The second slot (a food): the avatar walks to the front-right quadrant (1); the
			// story comes with both chosen words.
			string story = null;
			game.OnCompletedStoryProvided += (title, text) => story = title + "|" + text;
			Assert.True(Player.RunUntil(() => game.RoundTimer > 10, 600));
			chosen = -1;
			Walk(1f, 1f, () => avatar.position.x > 1f && avatar.position.z > 1f);
			Assert.True(Player.RunUntil(() => story != null, 1800));
			Assert.Equal(1, chosen);
			Assert.StartsWith("The Picnic|A hungry ", story);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 100, 300));

			// The close button asks first; confirmed, the player is back in the hub.
			game.GetComponentInChildren<MadLibsUIManager>(true).BtnClicked_TryClose();
			game.GetComponentInChildren<global::MiniGames.UI.MGUICancelConfirmGroup>(true).BtnClicked_Confirm();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 3000));
		}

		#endregion

		#region Marbles

		[Theory]
		[InlineData("0", 16f, EWinCondition.SUCCESS, 100)]
		[InlineData("0", 2f, EWinCondition.SUCCESS, 50)]
		[InlineData("1", 16f, EWinCondition.FAILURE, 25)]
		[InlineData("2", 16f, EWinCondition.TIE, 50)]
		public void MarblesServersGameOverPaysTheChartAmountAQuickWinOnlyTheTie(string inWinner, float inSeconds, EWinCondition inResult, int inGems)
		{
			MarblesGameManager game = NewGame<MarblesGameManager>("90122");
			game.MiniGameInit();
			// We sent the invite and sit in seat 0.
			ServerStarts("room", "0", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			Player.RunSeconds(inSeconds);
			ServerSays("gameover", inWinner);
			// A second game over (or the opponent leaving) pays nothing more.
			ServerSays("gameover", inWinner);
			Player.Step();
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(new[] { inGems }, GemsSent());
		}

		#endregion

		#region MatchingCube

		private static MatchingCubeGameManager CubeGame()
		{
			MatchingCubeGameManager game = Level<MatchingCubeGameManager>("MG_MatchingCube");
			game.MiniGameInit();
			return game;
		}

		[Fact]
		public void MatchingCubeSeedGivesTheSame32PairsOnBothSides()
		{
			// The cube dealt from one seed (the server's "round" seed, CubeHolder.Init) on two sides.
			MatchingCubeGameManager game = CubeGame();
			game.cubeHolder.Init(1234);
			int[] idsA = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			game = CubeGame();
			game.cubeHolder.Init(1234);
			int[] idsB = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			Assert.Equal(64, idsA.Length);
			Assert.Equal(idsA, idsB);
			Assert.All(Enumerable.Range(0, 32), t => Assert.Equal(2, idsA.Count(id => id == t)));

			// A pair is removed once; asking again finds nothing.
			Assert.Equal(1, game.cubeHolder.removeMatch(7));
			Player.Step();
			Assert.Equal(0, game.cubeHolder.removeMatch(7));
		}

		#endregion

		#region MazeRunner

		[Fact]
		public void MazeRunnerBringsTheAvatarInAndTheBackKeysQuitPopupLeavesForTheHub()
		{
			MazeRunnerGame game = Launched<MazeRunnerGame>("90125");
			Assert.True(Player.RunUntil(() => Avatar_Local.instance != null && Avatar_Local.instance.gameObject.activeInHierarchy, 300));
			Transform avatar = Avatar_Local.instance.transform;
			Walk(0f, 1f, () => avatar.position.z > 2f);

			// The back key asks first: No keeps the game, Yes leaves it.
			Input.TapKey(KeyCode.Escape);
			FENSANOR.NGUI.UIPopup popup = Game.Tests.Screens.ScreenWorld.WaitOpen<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo");
			Game.Tests.Screens.ScreenWorld.Click(popup, "btn_no");
			Player.Run(30);
			Assert.Equal("91125", RoomManager.instance.CurrentLevelID);
			Input.TapKey(KeyCode.Escape);
			popup = Game.Tests.Screens.ScreenWorld.WaitOpen<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo");
			Game.Tests.Screens.ScreenWorld.Click(popup, "btn_yes");
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 3000));
		}

		#endregion
	}
}
