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
	/// The web content with the start's own stand-ins (--online: the web API and the help desk, the
	/// settings pointed at both): help articles and tickets, the feedback form, the news journal's
	/// pages; and what a new player is offered once the tutorial is over.
	/// </summary>
	public class HelpDeskTests : IDisposable
	{
		public void Dispose()
		{
			StopTheProgram();
		}

		static HelpDesk LoggedIn()
		{
			StartTheProgram(true);
			return GameStart.Program.HelpDesk;
		}

		[Fact]
		public void HelpSearchFindsArticlesAndTheContactFormSendsATicket()
		{
			HelpDesk helpDesk = LoggedIn();
			helpDesk.AddArticle("Forgot password", "Ask a parent to reset it from the parent site.");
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
			Func<bool> sent = () => helpDesk.Posts.Exists(p => p.Path.Contains("requests") && p.Body.Contains("I cannot log in"));
			if (!RunUntil(sent, 1500))
			{
				contact.BtnClicked_Send();
			}
			Assert.True(RunUntil(sent));
		}

		[Fact]
		public void FeedbackFormPostsTheMessage()
		{
			HelpDesk helpDesk = LoggedIn();
			UI_Window_Feedback.Open(UI_Window_Feedback.FeedbackType.MessageBoard);
			UI_Window_Feedback feedback = ScreenWorld.WaitOpen<UI_Window_Feedback>("UI_Window_Feedback");
			feedback.Message = "The new map is great";
			feedback.BtnClicked_Send();
			Assert.True(RunUntil(() => helpDesk.Posts.Exists(p => p.Path == "/feedback" && p.Body.Contains("map"))));
		}

		[Fact]
		public void TheNewsJournalAtTheFirstLoginLoadsItsPagesFromTheHelpDeskATabAPage()
		{
			HelpDesk helpDesk = LoggedIn();
			UI_Window_JamaaJournal journal = null;
			Assert.True(RunUntil(() => (journal = AJPWWindowManager.GetWindow<UI_Window_JamaaJournal>("UI_Window_JamaaJournal")) != null && journal.IsOpen));
			UI_Btn_JamaaJournalTab[] tabs = journal.gridTabs.GetComponentsInChildren<UI_Btn_JamaaJournalTab>();
			Assert.Equal(JamaaJournalChartData.instance.defList[0].pageList.Count, tabs.Length);
			Assert.True(RunUntil(() => journal.textureNewspaper.mainTexture != null && !journal.isLoading));
			Assert.StartsWith(helpDesk.Url + "journal/", journal.selectedTab.pageURL);

			UI_Btn_JamaaJournalTab second = tabs.Single(t => t != journal.selectedTab);
			second.BtnClicked();
			Assert.True(RunUntil(() => journal.selectedTab == second && journal.textureNewspaper.mainTexture != null && !journal.isLoading));
			Assert.EndsWith("pg_2.jpg", second.pageURL);
		}

		/// <summary>
		/// A new player (start new: a starting avatar, its name) lands in the tutorial and skips it with
		/// its skip button; in the hub the what-next popup offers its options, and the games option opens
		/// the games window.
		/// </summary>
		[Fact]
		public void AfterTheTutorialWhatNextIsOfferedAndItsGamesOptionOpensTheGamesWindow()
		{
			StartTheProgram(false);
			StartNew();
			UIButton skip = null;
			Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "18713" && TutorialManager.instance != null && Avatar_Local.instance != null
				&& !CoreLoadingManager.IsLoading && (skip = TutorialManager.instance.uiManager.skipBtn).gameObject.activeInHierarchy, 20000));
			Player.Run(2);
			UICamera.Click(skip.gameObject);
			ScreenWorld.Click(WaitPopup("UI_Popup_YesNo"), "btn_yes");

			UI_Popup_WhatNext whatNext = null;
			Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && (whatNext = AJPWWindowManager.GetWindow<UI_Popup_WhatNext>("UI_Popup_WhatNext")) != null && whatNext.IsOpen, 20000));
			UI_Btn_WhatNext[] buttons = whatNext.grid.GetComponentsInChildren<UI_Btn_WhatNext>();
			Assert.Equal(whatNext.options.Length, buttons.Length);
			UI_Btn_WhatNext games = buttons.First(b => b.label.text == LocalizationChartData.GetString("27874"));
			UICamera.Click(games.gameObject);
			Assert.True(RunUntil(() => AJPWWindowManager.GetWindow<UI_Window_Games>("UI_Window_Games") != null && AJPWWindowManager.GetWindow<UI_Window_Games>("UI_Window_Games").IsOpen));
			Assert.False(whatNext.IsOpen);
		}

		[Fact]
		public void WithoutAParentsEmailTheContactFormThanksOnlyOnceItSendsTheTicket()
		{
			StartTheProgram(true, s => s.GetAccount(GameStart.Program.ONLINE_USER).Email = string.Empty);
			HelpDesk helpDesk = GameStart.Program.HelpDesk;
			UI_Window_Help help = ScreenWorld.Open<UI_Window_Help>("UI_Window_Help");
			help.inputSearch.Text = "password";
			help.OnSearchChanged();
			help.BtnCLicked_Search();
			// No article: the contact form opens; the first send asks for an e-mail and sends nothing.
			UI_Window_ZendeskHelp_Contact contact = ScreenWorld.WaitOpen<UI_Window_ZendeskHelp_Contact>("UI_Window_ZendeskHelp_Contact");
			contact.inputMessage.Text = "I cannot log in any more.";
			contact.BtnClicked_Send();
			Assert.True(RunUntil(() => contact.panelEmailRequired.gameObject.activeSelf));
			// Past the form's one-second guard against a second tap.
			Player.Run(90);
			FENSANOR.NGUI.UIPopup thanks = AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_OK");
			Assert.False(thanks != null && thanks.IsOpen);
			Assert.DoesNotContain(helpDesk.Posts, p => p.Path.Contains("requests"));

			contact.inputEmail.Text = "mum@example.com";
			contact.BtnClicked_Send();
			Assert.Equal(LocalizationChartData.GetString("18978"), WaitPopup("UI_Popup_OK").Message);
			Assert.True(RunUntil(() => helpDesk.Posts.Exists(p => p.Path.Contains("requests") && p.Body.Contains("mum@example.com"))));
		}
	}

	/// <summary>
	/// The game lists launching a minigame, and the contact form offline (no help desk or web API
	/// runs then), through the program's own windows.
	/// </summary>
	public class HelpAndGamesTests : IDisposable
	{
		public HelpAndGamesTests()
		{
			ScreenWorld.Boot();
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
		}

		[Fact]
		public void OfflineTheContactFormSaysItCannotReachTheServer()
		{
			UI_Window_ZendeskHelp_Contact.Open("tester", "Forgot password", true);
			UI_Window_ZendeskHelp_Contact contact = ScreenWorld.WaitOpen<UI_Window_ZendeskHelp_Contact>("UI_Window_ZendeskHelp_Contact");
			contact.inputMessage.Text = "I cannot log in any more.";
			contact.BtnClicked_Send();
			FENSANOR.NGUI.UIPopup sorry = WaitPopup("UI_Popup_OK");
			Assert.Equal(LocalizationChartData.GetString("18154"), sorry.Message);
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
