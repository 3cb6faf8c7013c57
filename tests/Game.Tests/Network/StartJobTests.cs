/*
 * End-to-end tests that drive the game's login, account, settings and help jobs through its own
 * windows and check the results both on screen and in the GameServer's records. Each test first
 * calls StartTheProgram, sometimes with a callback that edits the server's accounts before the
 * game starts, and keeps the returned server in _server. It then presses buttons and polls with
 * RunUntil, WaitOpen or WaitPopup until the game reaches the expected state. The test asserts on
 * windows, popups, levels or UserInfo, and on what the server received or stored. Dispose stops
 * the program after every test.
 */
using static Game.Tests.Network.ServerStandIn;
using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using ScreenWorld = Game.Tests.Screens.ScreenWorld;

namespace Game.Tests.Network
{
    /// <summary>
    /// The login, settings and network jobs from the start (--online: the server stand-in and the
    /// help desk), through the login menu's, settings' and popups' own buttons.
    /// </summary>
    public class StartJobTests : IDisposable
    {
        /// <summary>
        /// Set by each test from StartTheProgram and read only within that test, to look up
        /// accounts, send announcements and count received commands.
        /// </summary>
        GameServer _server;

        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so every test
        /// starts from a stopped program.
        /// </summary>
        public void Dispose()
        {
            StopTheProgram();
        }

        [Fact]
        public void ForgotPasswordSendsTheResetToTheParentsEmailOnceAnHour()
        {
            // With false the program stays at the login menu, which the next line fetches; the
            // online tests pass true and start inside the game.
            _server = StartTheProgram(false);
            UI_Window_Account_Login login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login);
            // The two arrays pair by index. At i = 0 an address the account does not have is
            // typed; at i = 1 the account's address; at i = 2 the same address again. Each press
            // must show the message whose localization id sits at the same index in said.
            string[] typed = { "someone@example.com", GameStart.Program.ONLINE_EMAIL, GameStart.Program.ONLINE_EMAIL };
            string[] said = { "28095", "21556", "21557" };
            for (int i = 0; i < typed.Length; i++)
            {
                login.BtnClicked_ForgotPassword();
                UI_Window_ForgotPassword forgot = ScreenWorld.WaitOpen<UI_Window_ForgotPassword>("UI_Window_ForgotPassword");
                forgot.UserName = GameStart.Program.ONLINE_USER;
                forgot.ParentEmail = typed[i];
                forgot.BtnClicked_Submit();
                FENSANOR.NGUI.UIPopup popup = WaitPopup("UI_Popup_OK");
                Assert.Equal(LocalizationChartData.GetString(said[i]), popup.Message);
                // The OK button must be clicked and the frames below run before the next press, or
                // WaitOpen and WaitPopup could find the previous round's windows.
                ScreenWorld.Click(popup, "btn_ok");
                Player.Run(5);
            }
        }

        [Fact]
        public void AnOnlineLoginRunsTheWholeFirstLoginFlow()
        {
            var menus = new System.Collections.Generic.List<string>();
            _server = StartTheProgram(true);
            // The listener is added after StartTheProgram returns, so the test expects all three
            // menu messages to arrive after that point and in this order.
            CoreMessageManager.AddListener("OnInventoryMenuOpened", m => menus.Add(m.GetParam<string>("message")));
            // The birthday gift's row is read on the way (not today), then the inventory menus are told.
            Assert.True(RunUntil(() => menus.Count == 3, 3000));
            Assert.Equal(new[] { "den", "denItem", "avatarAccessory" }, menus);
        }

        [Fact]
        public void SettingsResendAndChangeTheParentsEmailOfAnAccountToActivate()
        {
            // The callback runs on the server before the game starts, so the account already has
            // its ExpiryDays when the game logs in and opens settings.
            _server = StartTheProgram(true, s => s.GetAccount(GameStart.Program.ONLINE_USER).ExpiryDays = 14);
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_ParentEmail();
            UI_Window_ParentPermission parent = ScreenWorld.WaitOpen<UI_Window_ParentPermission>("UI_Window_ParentPermission");
            Assert.Equal(GameStart.Program.ONLINE_EMAIL, parent.email);

            // The input's button sends: not shown for an address the chart's pattern refuses, so nothing
            // goes; a right new address goes to the account.
            parent.BtnClicked_OpenResendPanel();
            // The send button's GameObject is kept so that its activeSelf can be checked after
            // each address change.
            GameObject send = parent.userinputEmail.button;
            // The address has no dot after the @. The three frames let the input check it against
            // the pattern and hide the button, so the click sends nothing and no loading group
            // appears.
            parent.email = "mum@example";
            Player.Run(3);
            ScreenWorld.Click(parent, "button");
            Assert.False(send.activeSelf);
            Assert.False(parent.groupLoading.activeSelf);
            parent.email = "mum@example.com";
            // A valid address shows the button again only after the input checks it, so the test
            // waits for that instead of clicking at once.
            Assert.True(RunUntil(() => send.activeSelf));
            ScreenWorld.Click(parent, "button");
            Assert.Equal(LocalizationChartData.GetString("21175"), WaitPopup("UI_Popup_OK").Message);
            // The server's record is checked as well as the popup, which proves the address
            // reached the account and not just the window.
            Assert.Equal("mum@example.com", _server.GetAccount(GameStart.Program.ONLINE_USER).Email);
        }

        [Fact]
        public void AfterLoggingOutFromSettingsTheNextLoginMonitorsPerformanceAgain()
        {
            _server = StartTheProgram(true);
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_LogOut();
            ScreenWorld.Click(WaitPopup("UI_Popup_YesNo"), "btn_yes");
            UI_Window_Account_Login login = null;
            // login is assigned inside the lambda, and && stops the test from reading IsOpen while
            // GetWindow still returns null. The level check keeps the wait going until the level
            // change that follows log out has happened.
            Assert.True(RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen && RoomManager.instance.CurrentLevelID == "1470"));

            login.BtnClicked_FirstPlay_LogIn();
            login.UserName = GameStart.Program.ONLINE_USER;
            login.Password = GameStart.Program.ONLINE_PASSWORD;
            // The name and password are set after BtnClicked_FirstPlay_LogIn and before
            // BtnClicked_LogIn, in the order a player would fill the form.
            login.BtnClicked_LogIn();
            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
            // The reset made a new performance manager; it samples by the chart's level (1: every user).
            Assert.Equal(GlobalChartData.GetIntWithDefID("33447"), (int)PerformanceManager.instance.monitoringLevel);
        }

        [Fact]
        public void HelpFromSettingsSendsATicketToTheHelpDeskTheStartBroughtUp()
        {
            _server = StartTheProgram(true);
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_Help();
            UI_Window_Help help = ScreenWorld.WaitOpen<UI_Window_Help>("UI_Window_Help");
            help.inputSearch.Text = "lost den";
            help.OnSearchChanged();
            help.BtnCLicked_Search();
            // No article answers it, so the contact form comes; it first asks whether the web API answers.
            UI_Window_ZendeskHelp_Contact contact = null;
            // The contact window is looked up by name on every poll, because it opens some time
            // after the search. The wait holds until it exists and is open.
            Assert.True(RunUntil(() => (contact = AJPWWindowManager.GetWindow<UI_Window_ZendeskHelp_Contact>("UI_Window_ZendeskHelp_Contact")) != null && contact.IsOpen));
            contact.inputMessage.Text = "I cannot find my den.";
            contact.BtnClicked_Send();
            Assert.Equal(LocalizationChartData.GetString("18978"), WaitPopup("UI_Popup_OK").Message);
            // The thanks popup alone does not prove a ticket was sent. This waits for a help desk
            // post to a requests path whose body holds the typed text.
            Assert.True(RunUntil(() => GameStart.Program.HelpDesk.Posts.Exists(p => p.Path.Contains("requests") && p.Body.Contains("find my den"))));
        }

        /// <summary>Settings, log out, Yes: back at the login menu, its saved accounts kept.</summary>
        static UI_Window_Account_Login LogOut()
        {
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_LogOut();
            ScreenWorld.Click(WaitPopup("UI_Popup_YesNo"), "btn_yes");
            UI_Window_Account_Login login = null;
            // Returns the window found by the wait, so callers use the login menu that is open
            // after this log out and not an older reference.
            Assert.True(RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen && RoomManager.instance.CurrentLevelID == "1470"));
            return login;
        }

        static void InTheHubAs(string inName)
        {
            // The name check tells which account got in, not just that some login finished. The
            // tests below switch between two accounts.
            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && UserInfo.Me.UserName == inName));
        }

        [Fact]
        public void TheLoginMenuPlaysASavedAccountByItsTokenAndItsListPicksAnother()
        {
            _server = StartTheProgram(true, s =>
            {
                // The second account gets one avatar of its own before the game starts.
                Account friend = s.CreateAccount("friend", "secret");
                friend.Avatars.Add(new GameServerStandIn.Avatar { InvId = friend.NextInvId++, DefId = "1", Name = "Wolf" });
            });
            // A second account joins the saved list from the list's add button.
            UI_Window_Account_Login login = LogOut();
            // BtnClicked_NotMe opens the saved-account list, and its add button goes back to the
            // name-and-password login for a new account.
            login.BtnClicked_NotMe();
            Assert.True(RunUntil(() => login.windowAccountList.IsOpen));
            login.windowAccountList.BtnClicked_AddAccount();
            login.BtnClicked_FirstPlay_LogIn();
            login.UserName = "friend";
            login.Password = "secret";
            login.BtnClicked_LogIn();
            InTheHubAs("friend");

            // Play logs the last account in with its saved token, no password asked.
            login = LogOut();
            // After log out the selected account is the one last logged in, so BtnClicked_PlayNow
            // uses its saved token.
            Assert.Equal("friend", login.SelectedAccount.Username);
            login.BtnClicked_PlayNow();
            InTheHubAs("friend");

            // The list's other account asks for its password, then logs in.
            login = LogOut();
            login.BtnClicked_NotMe();
            UI_Btn_AccountSelect player = null;
            // The b.account != null check skips list buttons without an account. The wait holds
            // until the button for the first account has been built.
            Assert.True(RunUntil(() => (player = login.windowAccountList.GetComponentsInChildren<UI_Btn_AccountSelect>().FirstOrDefault(b => b.account != null && b.account.Username == GameStart.Program.ONLINE_USER)) != null));
            player.BtnClicked_AccountButton();
            login.BtnClicked_PlayNow();
            login.Password = GameStart.Program.ONLINE_PASSWORD;
            // Two frames run after the password is set and before BtnClicked_LogIn.
            Player.Run(2);
            login.BtnClicked_LogIn();
            InTheHubAs(GameStart.Program.ONLINE_USER);

            // A forced relogin's Yes goes back to the login menu, whose Play logs in again.
            _server.Announce("__FORCE_RELOGIN__", "2");
            FENSANOR.NGUI.UIPopup relog = WaitPopup("UI_Popup_YesNo");
            ScreenWorld.Click(relog, "btn_yes");
            Assert.True(RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen && RoomManager.instance.CurrentLevelID == "1470"));
            login.BtnClicked_PlayNow();
            InTheHubAs(GameStart.Program.ONLINE_USER);
        }

        [Fact]
        public void ANewPlayerMakesAGuestWithAStartingAvatarThenRegistersItFromSettings()
        {
            _server = StartTheProgram(false);
            // StartNew returns the starting avatar the player picked, and the server's guest
            // account must hold an avatar with that def id.
            string picked = StartNew();
            Assert.True(RunUntil(() => RoomManager.instance.CurrentLevelID == "18713" && !CoreLoadingManager.IsLoading, 15000));
            Assert.True(UserInfo.Me.IsGuest);
            Account guest = _server.GetAccount(UserInfo.Me.UserName);
            Assert.Equal(picked, guest.Avatars[0].DefId);
            Assert.DoesNotContain("-1", guest.Avatars[0].Name);

            // Settings, create account: birthday, a taken name (suggestions), a free one, the
            // password, a parent e-mail without @ (refused), then a right one.
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_CreateAccount();
            UI_Window_CreateUsername user = ScreenWorld.WaitOpen<UI_Window_CreateUsername>("UI_Window_CreateUsername");
            // The first Next passes the birthday step with its default value.
            user.BtnClicked_Next();
            user.UserName = GameStart.Program.ONLINE_USER;
            // OnUserNameChanged is called by hand after each name change. The input's state then
            // becomes NO for a taken name and YES for a free one, and the first suggestion is the
            // taken name with "1" added.
            user.OnUserNameChanged();
            Assert.True(RunUntil(() => user.userinputUsername.CurrentState == UI_UserInput.STATE.NO));
            Assert.Equal(GameStart.Program.ONLINE_USER + "1", user.suggestionButtons[0].label.text);
            user.UserName = "wolfrider";
            user.OnUserNameChanged();
            Assert.True(RunUntil(() => user.userinputUsername.CurrentState == UI_UserInput.STATE.YES));
            user.BtnClicked_Next();
            user.Password = user.PasswordConfirm = "moon1234";
            user.BtnClicked_Next();
            UI_Window_ParentEmail parent = ScreenWorld.WaitOpen<UI_Window_ParentEmail>("UI_Window_ParentEmail");
            parent.ParentEmail = parent.ParentEmailConfirm = "mum";
            parent.BtnClicked_CreateAccount();
            FENSANOR.NGUI.UIPopup refused = WaitPopup("UI_Popup_OK");
            Assert.Equal(LocalizationChartData.GetString("3577"), refused.Message);
            ScreenWorld.Click(refused, "btn_ok");
            // After OK the parent e-mail window is looked up again and the variable is replaced,
            // so the second try uses the window that is open now.
            parent = ScreenWorld.WaitOpen<UI_Window_ParentEmail>("UI_Window_ParentEmail");
            parent.ParentEmail = parent.ParentEmailConfirm = "mum@example.com";
            parent.BtnClicked_CreateAccount();

            // Registered, the game resets and logs the account in by its new token.
            Assert.True(RunUntil(() => RoomManager.instance != null && RoomManager.instance.CurrentLevelID == "18713" && UserInfo.Me.UserName == "wolfrider" && !CoreLoadingManager.IsLoading, 20000));
            Assert.False(UserInfo.Me.IsGuest);
            Account registered = _server.GetAccount("wolfrider");
            // Assert.Same shows that the registration changed the guest's own account record and
            // did not create a new one.
            Assert.Same(guest, registered);
            Assert.Equal("moon1234", registered.Password);
            Assert.Equal("mum@example.com", registered.Email);
            // Nothing threw: the gift popup the sign-up window opens as the reset destroys it ends with the reset.
            Assert.Null(Player.LastException);
        }

        [Fact]
        public void AServerMoveAnnouncedHopsToTheNamedNodeAndRejoinsTheHub()
        {
            _server = StartTheProgram(true);
            // Each received record keeps its command at index 1. The count of "rj" commands before
            // the move is the baseline for the rejoin check.
            int sessions = _server.Received.Count(r => r[1] == "rj");
            _server.Announce("21049", "5");
            // The popup comes after a random wait of up to 45 s.
            FENSANOR.NGUI.UIPopup popup = null;
            Assert.True(Player.RunUntil(() => (popup = AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo")) != null && popup.IsOpen, 60 * 50));
            Assert.Equal(LocalizationChartData.Format("21049", "5"), popup.Message);
            ScreenWorld.Click(popup, "btn_yes");

            // A rejoin counts only once there are more "rj" commands than before and all loading
            // has ended. An "nd" command must also have been received, and afterwards the server
            // must hold a single session.
            Assert.True(RunUntil(() => _server.Received.Count(r => r[1] == "rj") > sessions && !CoreLoadingManager.IsLoading && !RoomManager.instance.IsLoadingLevel));
            Assert.Contains(_server.Received, r => r[1] == "nd");
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            Assert.True(NetworkManager.IsLoggedIn);
            Assert.Equal(1, _server.SessionCount);
        }

        [Fact]
        public void AfterTheDeepLinkedRoomIsJoinedALaterFailedJoinLeavesThePlayerThere()
        {
            _server = StartTheProgram(true);
            // The HUD's language button starts the game again, which logs in by the saved token and joins the hub by its name.
            UI_HUD.instance.BtnClicked_BackToOriginLanguage();
            // The test first waits for the HUD to close, so the next wait cannot pass on the
            // game's state from before the restart.
            Assert.True(RunUntil(() => UI_HUD.instance == null || !UI_HUD.instance.IsOpen));
            Assert.True(RunUntil(() => RoomManager.instance != null && RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && UserInfo.Me.UserName == GameStart.Program.ONLINE_USER, 20000));
            // Once the hub is joined the saved room name has been cleared, so it cannot affect the
            // join attempted below.
            Assert.Null(NetworkManager.AutoLoginRoomName);

            // A den that cannot be joined: the player stays in the hub.
            bool refused = false;
            CoreMessageManager.AddListener<RoomJoinFailedMessage>("Network.rj.fail", m => refused = true);
            // The den name belongs to no account the test created. The fail message is recorded by
            // the listener added above.
            RoomManager.instance.LoadDenLevel("nobody");
            Assert.True(RunUntil(() => refused));
            // 120 extra frames give any move that might follow the failed join time to happen
            // before the level is checked.
            Player.Run(120);
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
        }

        [Fact]
        public void ANewParentsEmailTheServerRefusesIsSentAsAnUpdateAgainOnTheNextPress()
        {
            _server = StartTheProgram(true, s => s.GetAccount(GameStart.Program.ONLINE_USER).ExpiryDays = 14);
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_ParentEmail();
            UI_Window_ParentPermission parent = ScreenWorld.WaitOpen<UI_Window_ParentPermission>("UI_Window_ParentPermission");
            parent.BtnClicked_OpenResendPanel();
            GameObject send = parent.userinputEmail.button;
            // The pattern takes the slash; the server's address path does not, so it refuses the update.
            parent.email = "mum/dad@example.com";
            for (int i = 0; i < 2; i++)
            {
                Assert.True(RunUntil(() => send.activeSelf));
                ScreenWorld.Click(parent, "button");
                FENSANOR.NGUI.UIPopup popup = WaitPopup("UI_Popup_OK");
                Assert.Equal(LocalizationChartData.GetString("21551"), popup.Message);
                ScreenWorld.Click(popup, "btn_ok");
                // Each round waits for the popup to close, so the next round's WaitPopup finds the
                // new refusal and not this one.
                Assert.True(RunUntil(() => !popup.IsOpen));
            }
            // After two refusals the account still has its original address.
            Assert.Equal(GameStart.Program.ONLINE_EMAIL, _server.GetAccount(GameStart.Program.ONLINE_USER).Email);
        }
    }
}
