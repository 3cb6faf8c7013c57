/*
 * Plays the program from the start and checks that shipped chart texts and settings reach the
 * screens and rules that players see. Each test boots in one of two ways. Offline tests use
 * ScreenWorld.Boot. Online tests use StartTheProgram and first set _online, so Dispose knows to
 * stop the program. Text fails a test at the lookup itself when a row falls back to the
 * UNLOCALIZED marker. Choice works out the parent gate's product so a test can press a right or a
 * wrong tile. Online waits use RunUntil and WaitPopup; offline waits use ScreenWorld and
 * DenShopWorld.
 */
using System;
using System.Linq;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;
using static Game.Tests.Network.ServerStandIn;

namespace Game.Tests.Screens
{
	/// <summary>
	/// The shipped texts and settings rows, played from the start: popups read their message (not
	/// "UNLOCALIZED: id"), the parent e-mail pattern, the rate link, the pack member limit and the
	/// login's minimum password length.
	/// </summary>
	public class TextsAndSettingsTests : IDisposable
	{
		/// <summary>
		/// True only for a test that starts the program online. Dispose then calls StopTheProgram
		/// before leaving the screens.
		/// </summary>
		bool _online;
		/// <summary>What the program logged (online, where ScreenWorld does not listen).</summary>
		readonly System.Collections.Generic.List<string> _logs = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Keeps only the message text; the stack and type are dropped. Only the rating theory
		/// subscribes this handler, and it later searches the list for an OpenURL line.
		/// </summary>
		void OnLog(string inText, string inStack, LogType inType) { _logs.Add(inText); }

		public void Dispose()
		{
			// Removing a handler that was never added does nothing in C#, so every test can run
			// this line.
			Application.logMessageReceived -= OnLog;
			if (_online)
			{
				StopTheProgram();
			}
			// Runs after every test, online or offline, and after the program has been stopped.
			ScreenWorld.Leave();
		}

		/// <summary>The row's text, which must be there.</summary>
		static string Text(string inDefID)
		{
			// The row id is the chart's definition id, passed as a string.
			string text = LocalizationChartData.GetString(inDefID);
			Assert.DoesNotContain("UNLOCALIZED", text);
			return text;
		}

		/// <summary>The gate's right (or a wrong) choice.</summary>
		static UI_ParentChallengeItem Choice(UI_Window_ParentChallenge inGate, bool inRight)
		{
			// Worked example: labels 6 and 7 give "42". With inRight false, First returns the
			// first tile whose text is not "42". GetComponentsInChildren(true) also searches
			// inactive tiles, and First throws if no tile matches.
			string answer = (int.Parse(inGate.labelNum1.text) * int.Parse(inGate.labelNum2.text)).ToString();
			return inGate.gridChoices.GetComponentsInChildren<UI_ParentChallengeItem>(true).First(c => (c.label.text == answer) == inRight);
		}

		[Fact]
		public void TheParentGateSaysWhatToDoAndAWrongAnswerSaysSo()
		{
			ScreenWorld.Boot();
			// The offline hub's name on the HUD (a level with no localized name) reads no id.
			Assert.DoesNotContain("UNLOCALIZED", UI_HUD.instance.labelCurrentLevel.text);
			// In the settings window, the privacy policy button leads to the parent gate. The
			// gate's reason must be row 34875, and that text must mention multiplying.
			ScreenWorld.Open<UI_Settings>("UI_Window_Settings").BtnClicked_PrivacyPolicy();
			UI_Window_ParentChallenge gate = ScreenWorld.WaitOpen<UI_Window_ParentChallenge>("UI_Window_ParentChallenge");
			Assert.Equal(Text("34875"), gate.labelChallengeReason.text);
			Assert.Contains("multiply", gate.labelChallengeReason.text);

			// A wrong product opens an OK popup whose message and title both come from chart rows.
			Choice(gate, false).BtnClicked();
			UIPopup wrong = ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK");
			Assert.Equal(Text("20931"), wrong.Message);
			Assert.Equal(Text("20930"), wrong.Title);
		}

		/// <summary>Offline the fake server counts the logins, online the server stand-in: the chart's login asks.</summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TheThirdLoginAsksForARatingWhoseLinkOpensTheStoreAddress(bool inOnline)
		{
			Application.logMessageReceived += OnLog;
			// The assignment inside the condition sets _online before the program starts. Dispose
			// therefore still stops the program if StartTheProgram throws.
			if (_online = inOnline) StartTheProgram(true); else ScreenWorld.Boot();
			DenShop.DenShopWorld.CloseTheLoginWindows();
			// The boot counts as the first login, so two more passes make the third login that the
			// rating prompt waits for.
			for (int login = 2; login <= 3; login++)
			{
				DenShop.DenShopWorld.Relogin();
				DenShop.DenShopWorld.CloseTheLoginWindows();
			}

			UI_Popup_RatePlayWild rate = null;
			// The lambda stores the window in rate, so rate is not null once the wait succeeds.
			// The wait allows up to 600.
			Assert.True(DenShop.DenShopWorld.Wait(() => (rate = AJPWWindowManager.GetWindow<UI_Popup_RatePlayWild>("UI_Popup_RatePlayWild")) != null && rate.IsOpen, 600));
			rate.BtnCicked_Main_Yes();
			// Going on to the store passes through the parent gate, here with reason row 28271,
			// and only the right product lets the link open.
			rate.BtnClicked_Rate_GotoAppStore();
			UI_Window_ParentChallenge gate = ScreenWorld.WaitOpen<UI_Window_ParentChallenge>("UI_Window_ParentChallenge");
			Assert.Equal(Text("28271"), gate.labelChallengeReason.text);
			Choice(gate, true).BtnClicked();
			Player.Run(5);

			// The store address follows the help desk's setting, as the other web rows do.
			string url = URLChartData.GetUrlForCurrTierWithDefID("28262");
			Assert.StartsWith(ServerSettings.helpDeskURL, url);
			// The log line has to match the chart's address exactly, prefix included. OnLog is
			// where the line is captured.
			Assert.Contains("OpenURL: " + url, _logs);
		}

		[Fact]
		public void TheParentsEmailIsCheckedByTheChartsPattern()
		{
			ScreenWorld.Boot();
			ScreenWorld.Open<UI_Settings>("UI_Window_Settings").BtnClicked_ParentEmail();
			UI_Window_ParentPermission parent = ScreenWorld.WaitOpen<UI_Window_ParentPermission>("UI_Window_ParentPermission");
			parent.BtnClicked_OpenResendPanel();
			// An address with no dot after the at sign must put the input in the NO state. Running
			// the player a few frames lets the field check the address again.
			parent.email = "mum@example";
			Player.Run(3);
			Assert.Equal(UI_UserInput.STATE.NO, parent.userinputEmail.CurrentState);
			// Adding a top-level part makes the same field turn to YES.
			parent.email = "mum@example.com";
			Player.Run(3);
			Assert.Equal(UI_UserInput.STATE.YES, parent.userinputEmail.CurrentState);
		}

		[Fact]
		public void APlayerSearchSaysWhenNoPlayerHasTheNameOrItIsTheSearchersOwn()
		{
			_online = true;
			StartTheProgram(true);
			UI_HUD.instance.BtnClicked_OpenBuddyList();
			ScreenWorld.WaitOpen<UI_BuddyList>("UI_Window_BuddyList").BtnClicked_OpenSearchWindow();
			UI_Window_Search_User search = ScreenWorld.WaitOpen<UI_Window_Search_User>("UI_Window_Search_User");
			// The second search is the player's own name in upper case, and it must still be
			// answered with the own-name row.
			string[] typed = { "nobodyhere", GameStart.Program.ONLINE_USER.ToUpperInvariant() };
			// said[i] is the message row expected for typed[i].
			string[] said = { "2578", "2579" };
			for (int i = 0; i < typed.Length; i++)
			{
				search.SearchString = typed[i];
				search.BtnClicked_SearchForUser();
				UIPopup popup = WaitPopup("UI_Popup_OK");
				Assert.Equal(Text(said[i]), popup.Message);
				// The popup is dismissed and the player runs before the next search, so the next
				// WaitPopup finds a fresh popup.
				ScreenWorld.Click(popup, "btn_ok");
				Player.Run(5);
			}
		}

		[Fact]
		public void AGuestWhoSkipsTheTutorialIsAskedInWordsToMakeAnAccount()
		{
			_online = true;
			StartTheProgram(false);
			AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login).BtnClicked_FirstPlay_StartNew();
			UI_Window_AvatarCreate create = null;
			// The test waits for more than one avatar button because it clicks the one at index 1.
			Assert.True(RunUntil(() => (create = AJPWWindowManager.GetWindow<UI_Window_AvatarCreate>(UIWindowId.AvatarCreate)) != null && create.IsOpen && UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().Length > 1));
			Player.Run(60);
			UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>()[1].BtnClicked_AvatarButton();
			Player.Run(30);
			create.BtnClicked_CreateAccount_Next();
			UI_Window_CreateAName name = ScreenWorld.WaitOpen<UI_Window_CreateAName>(UIWindowId.CreateName);
			// A localized id of "-1" means the third name selector is still empty. Pressing OK
			// before it fills would send no generated name.
			Assert.True(RunUntil(() => name.nameGenerator.nameSelector03.localizedID != "-1"));
			name.BtnClicked_OK();
			// Level 18713 with a TutorialManager and no loading in progress marks the tutorial
			// start. The timeout here is 20000.
			Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "18713" && TutorialManager.instance != null && !CoreLoadingManager.IsLoading, 20000));

			// Skipping asks for confirmation with row 36107. Answering yes leads to level 1446.
			TutorialManager.instance.SkipTutorial();
			UIPopup skip = WaitPopup("UI_Popup_YesNo");
			Assert.Equal(Text("36107"), skip.Message);
			ScreenWorld.Click(skip, "btn_yes");
			Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 20000));
			AJPWWindow next = null;
			Assert.True(RunUntil(() => (next = AJPWWindowManager.GetWindow("UI_Popup_WhatNext")) != null && next.IsOpen));
			// The what-next popup is closed first, and only then does the test wait for the upsell
			// window.
			next.Close();

			UI_Window_Upsell upsell = null;
			Assert.True(RunUntil(() => (upsell = AJPWWindowManager.GetWindow<UI_Window_Upsell>("UI_Window_Upsell")) != null && upsell.IsOpen));
			Assert.Equal(Text("20645"), upsell.labelTitle.text);
			// The order counts: row 21039 must be on focus label 1 and row 21037 on focus label 2.
			Assert.Equal(new[] { Text("21039"), Text("21037") }, new[] { upsell.labelFocus1.text, upsell.labelFocus2.text });
		}

		[Fact]
		public void ThreeLettersKeepLogInOffAndTheRightPasswordReachesTheHub()
		{
			_online = true;
			StartTheProgram(false);
			UI_Window_Account_Login login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login);
			login.BtnClicked_FirstPlay_LogIn();
			login.UserName = GameStart.Program.ONLINE_USER;
			// A three-letter password must keep the log-in button disabled. The two frames let the
			// button state update.
			login.Password = "sec";
			Player.Run(2);
			Assert.False(login.buttonLogin.isEnabled);

			// With the real password the button turns on, and logging in must reach hub level 1446
			// with the HUD present.
			login.Password = GameStart.Program.ONLINE_PASSWORD;
			Player.Run(2);
			Assert.True(login.buttonLogin.isEnabled);
			login.BtnClicked_LogIn();
			Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && UI_HUD.instance != null));
		}

		[Fact]
		public void APacksInfoOffersToJoinWhileItHasRoom()
		{
			using (Social.SocialWorld world = new Social.SocialWorld())
			{
				world.BobLogsIn();
				// Bob sends a "#pc" command with the name Bobcats and further fields. His reply
				// with field 2 equal to "1" is awaited, and field 11 of that reply is taken as the
				// pack id.
				world.Bob("#pc", "1", "Bobcats", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
				Assert.True(world.BobGets("#pc", d => d[2] == "1"));
				int packId = int.Parse(world.BobGot.Find(d => d[0] == "#pc")[11]);

				// The pack's crest, as a pack button shows it, opens its info.
				PackUtils.OpenPackInfoWindow(packId);
				UI_Window_PackInfo info = null;
				Assert.True(world.Wait(() => (info = AJPWWindowManager.GetWindow<UI_Window_PackInfo>("UI_Window_PackInfo")) != null && info.IsOpen));
				// A pack with Bob alone still has room, so the join group is shown and the full
				// group is hidden.
				Assert.True(info.groupJoin.activeSelf);
				Assert.False(info.groupFull.activeSelf);
			}
		}
	}
}
