using static Game.Tests.Network.ServerStandIn;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HelpDeskStandIn;
using UnityEngine;
using Xunit;
using MiniGameBase = MiniGames.MiniGameBase;

namespace Game.Tests.Screens
{
	/// <summary>
	/// Help articles and tickets through the help-desk stand-in, the feedback form, and the game
	/// lists launching a minigame, through the program's own windows.
	/// </summary>
	public class HelpAndGamesTests : IDisposable
	{
		readonly HelpDesk _helpDesk = new HelpDesk();
		readonly string _webApiUrl = ServerSettings.webAPIURL;

		public HelpAndGamesTests()
		{
			_helpDesk.Start();
			_helpDesk.AddArticle("Forgot password", "Ask a parent to reset it from the parent site.");
			// The contact and feedback forms first ask whether the web API answers; the local help desk does.
			ServerSettings.webAPIURL = _helpDesk.Url;
			ServerSettings.helpDeskURL = _helpDesk.Url;
			ScreenWorld.Boot();
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
			_helpDesk.Dispose();
			ServerSettings.webAPIURL = _webApiUrl;
			ServerSettings.helpDeskURL = ServerSettings.HELP_DESK_DEFAULT_URL;
		}

		[Fact]
		public void HelpSearchFindsArticlesAndTheContactFormSendsATicket()
		{
			UI_Window_Help help = ScreenWorld.Open<UI_Window_Help>("UI_Window_Help");
			help.inputSearch.Text = "password";
			help.OnSearchChanged();
			help.BtnCLicked_Search();
			Assert.True(RunUntil(() => UI_Window_ZendeskHelp.instance != null && UI_Window_ZendeskHelp.instance.IsOpen));

			UI_Window_ZendeskHelp_Contact.Open("tester", "Forgot password", true);
			UI_Window_ZendeskHelp_Contact contact = ScreenWorld.WaitOpen<UI_Window_ZendeskHelp_Contact>("UI_Window_ZendeskHelp_Contact");
			contact.inputMessage.Text = "I cannot log in any more.";
			contact.inputEmail.Text = "parent@example.com";
			contact.BtnClicked_Send();
			// Without a parent e-mail on the account the first send asks for one; the second sends.
			Func<bool> sent = () => _helpDesk.Posts.Exists(p => p.Path.Contains("requests") && p.Body.Contains("I cannot log in"));
			if (!RunUntil(sent, 1500))
			{
				contact.BtnClicked_Send();
			}
			Assert.True(RunUntil(sent));
		}

		[Fact]
		public void FeedbackFormPostsTheMessage()
		{
			UI_Window_Feedback.Open(UI_Window_Feedback.FeedbackType.MessageBoard);
			UI_Window_Feedback feedback = ScreenWorld.WaitOpen<UI_Window_Feedback>("UI_Window_Feedback");
			feedback.Message = "The new map is great";
			feedback.BtnClicked_Send();
			Assert.True(RunUntil(() => _helpDesk.Posts.Exists(p => p.Path == "/feedback" && p.Body.Contains("map"))));
		}

		[Fact]
		public void GamesListOpensThePvpListBuiltFromTheChartWhoseGameTheAvatarHosts()
		{
			UI_HUD.instance.BtnClicked_Games();
			ScreenWorld.WaitOpen<UI_Window_Games>("UI_Window_Games").BtnClickedPVPTab();
			UI_Window_PVPGames pvp = ScreenWorld.WaitOpen<UI_Window_PVPGames>("UI_Window_PVPGames");
			Assert.Null(AJPWWindowManager.GetWindow("UI_Window_Games"));
			List<string> listed = pvp.gridGameList.GetComponentsInChildren<UI_PVPGameItem>().Select(i => i.name).ToList();
			List<string> chart = ListChartData.GetDefWithDefID("22007").refs.Select(id => MiniGameChartData.GetDefWithDefID(id).defName).ToList();
			Assert.Equal(chart, listed);

			// A PVP game is not launched at once: the player's avatar hosts it for another to join.
			Assert.NotNull(Avatar_Local.instance);
			pvp.gridGameList.GetComponentsInChildren<UI_PVPGameItem>()[0].BtnClicked_Game();
			Assert.Equal(chart[0], Avatar_Local.instance.avatarInfo.hostPvpDef.defName);
		}

		[Fact]
		public void AGameInTheGamesListJoinsAndLoadsItsLevel()
		{
			bool joined = false;
			CoreMessageManager.AddListener("Network.mj", m => joined = m.GetParam<bool>("success"));
			UI_HUD.instance.BtnClicked_Games();
			ScreenWorld.WaitOpen<UI_Window_Games>("UI_Window_Games");
			// The list's first tile is the chart list's first game.
			UI_Btn_MiniGame tile = null;
			Assert.True(Player.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<UI_Btn_MiniGame>().FirstOrDefault(b => b.pageSystemItem != null && b.pageSystemItem.index == 0)) != null, 300));
			string game = ListChartData.GetDefWithDefID("26346").refs[0];

			tile.BtnClicked_PlayGame();
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance != null && MiniGameBase.baseInstance.IsManagedStarted, 600));
			Assert.True(joined);
			Assert.Equal(game, MiniGameBase.baseInstance.miniGameID);
			// The level is the game's, whose scene root the start makes with the game in it.
			LevelDef level = RoomManager.instance.CurrentLevelDef;
			Assert.Equal(MiniGameChartData.GetDefWithDefID(game).levelRef, level.defID);
			Assert.Equal(GameStart.Scenes.MiniGameRoots[level.UnityLevelName].Key, MiniGameBase.baseInstance.GetType().FullName);
		}

		[Fact]
		public void TheHudsTreasureHuntButtonJoinsTodaysHuntAndLoadsItsLevel()
		{
			// Today's hunts: the schedule's everyday row (TreasureHuntScheduleChartData, CalendarChartData).
			Assert.NotEmpty(UI_HUD.instance.GetTreasureHuntsAvailableToday(false));
			bool joined = false;
			CoreMessageManager.AddListener("Network.mj", m => joined = m.GetParam<bool>("success"));
			UI_HUD.instance.BtnClicked_TreasureHunts();
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance != null && MiniGameBase.baseInstance.IsManagedStarted, 600));
			Assert.True(joined);
			Assert.IsType<global::MiniGames.TreasureHunt.TreasureHuntsGameManager>(MiniGameBase.baseInstance);
			Assert.Equal("MG_TreasureHunt", RoomManager.instance.CurrentLevelDef.UnityLevelName);
		}
	}
}
