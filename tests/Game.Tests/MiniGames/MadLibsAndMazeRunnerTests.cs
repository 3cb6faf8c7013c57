using System;
using System.Linq;
using MiniGames;
using MiniGames.MadLibs;
using MiniGames.MazeRunner;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of MadLibs and MazeRunner as the program plays them: the program as the start runs it,
	/// offline in the hub (its first popups closed), the game launched from the games list's call,
	/// the avatar walked with the keyboard's axes.
	/// </summary>
	public class MadLibsAndMazeRunnerTests : MiniGameTestBase
	{
		public override void Dispose()
		{
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
			base.Dispose();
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

		/// <summary>The word that the sign of that choice shows.</summary>
		private static string SignText(int inChoice)
		{
			MadLibsWordSign sign = UnityEngine.Object.FindObjectsOfType<MadLibsWordSign>().Single(s => (int)MiniGameScene.GetField(s, "_wordOptionIndex") == inChoice);
			return ((UILabel)MiniGameScene.GetField(sign, "_wordLabel")).text;
		}

		[Fact]
		public void MadLibsTheScenesServerCountsTheVoteOfTheQuadrantTheAvatarStandsInPaysItAndTellsTheStory()
		{
			MadLibsGameManager game = FromStart<MadLibsGameManager>("90121", inClosePopups: true);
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
			string animal = SignText(2);
			Assert.True(Player.RunUntil(() => chosen >= 0, 1200));
			Assert.Equal(2, chosen);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 50, 300));

			// The second slot (a food): the avatar walks to the front-right quadrant (1); the
			// story comes with both chosen words, the animal's vote filling both of its slots
			// (the story's first and third slots share an ID).
			string story = null;
			game.OnCompletedStoryProvided += (title, text) => story = title + "|" + text;
			Assert.True(Player.RunUntil(() => game.RoundTimer > 10, 600));
			chosen = -1;
			Walk(1f, 1f, () => avatar.position.x > 1f && avatar.position.z > 1f);
			string food = SignText(1);
			Assert.True(Player.RunUntil(() => chosen >= 0, 1200));
			Assert.Equal(1, chosen);
			Assert.True(Player.RunUntil(() => story != null, 1800));
			Assert.Equal("The Picnic|A hungry [000000]" + animal + "[-] packed a [000000]" + food + "[-] for the picnic. The [000000]" + animal + "[-] ate it all.", story);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 100, 300));

			// The close button asks first; confirmed, the player is back in the hub.
			game.GetComponentInChildren<MadLibsUIManager>(true).BtnClicked_TryClose();
			game.GetComponentInChildren<global::MiniGames.UI.MGUICancelConfirmGroup>(true).BtnClicked_Confirm();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 3000));
		}

		#endregion

		#region MazeRunner

		[Fact]
		public void MazeRunnerBringsTheAvatarInAndTheBackKeysQuitPopupLeavesForTheHub()
		{
			MazeRunnerGame game = FromStart<MazeRunnerGame>("90125", inClosePopups: true);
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
