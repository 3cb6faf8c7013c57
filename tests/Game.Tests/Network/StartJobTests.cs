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
        GameServer _server;

        public void Dispose()
        {
            StopTheProgram();
        }

        [Fact]
        public void ForgotPasswordSendsTheResetToTheParentsEmailOnceAnHour()
        {
            _server = StartTheProgram(false);
            UI_Window_Account_Login login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login);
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
                ScreenWorld.Click(popup, "btn_ok");
                Player.Run(5);
            }
        }

        [Fact]
        public void AnOnlineLoginRunsTheWholeFirstLoginFlow()
        {
            var menus = new System.Collections.Generic.List<string>();
            _server = StartTheProgram(true);
            CoreMessageManager.AddListener("OnInventoryMenuOpened", m => menus.Add(m.GetParam<string>("message")));
            // The birthday gift's row is read on the way (not today), then the inventory menus are told.
            Assert.True(RunUntil(() => menus.Count == 3, 3000));
            Assert.Equal(new[] { "den", "denItem", "avatarAccessory" }, menus);
        }

        [Fact]
        public void SettingsResendAndChangeTheParentsEmailOfAnAccountToActivate()
        {
            _server = StartTheProgram(true, s => s.GetAccount(GameStart.Program.ONLINE_USER).ExpiryDays = 14);
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_ParentEmail();
            UI_Window_ParentPermission parent = ScreenWorld.WaitOpen<UI_Window_ParentPermission>("UI_Window_ParentPermission");
            Assert.Equal(GameStart.Program.ONLINE_EMAIL, parent.email);

            // A new address goes to the account.
            parent.email = "mum@example.com";
            parent.BtnClicked_ResendEmail();
            Assert.Equal(LocalizationChartData.GetString("21175"), WaitPopup("UI_Popup_OK").Message);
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
            Assert.True(RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen && RoomManager.instance.CurrentLevelID == "1470"));

            login.BtnClicked_FirstPlay_LogIn();
            login.UserName = GameStart.Program.ONLINE_USER;
            login.Password = GameStart.Program.ONLINE_PASSWORD;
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
            Assert.True(RunUntil(() => (contact = AJPWWindowManager.GetWindow<UI_Window_ZendeskHelp_Contact>("UI_Window_ZendeskHelp_Contact")) != null && contact.IsOpen));
            contact.inputMessage.Text = "I cannot find my den.";
            contact.BtnClicked_Send();
            Assert.Equal(LocalizationChartData.GetString("18978"), WaitPopup("UI_Popup_OK").Message);
            Assert.True(RunUntil(() => GameStart.Program.HelpDesk.Posts.Exists(p => p.Path.Contains("requests") && p.Body.Contains("find my den"))));
        }

        [Fact]
        public void AServerMoveAnnouncedHopsToTheNamedNodeAndRejoinsTheHub()
        {
            _server = StartTheProgram(true);
            int sessions = _server.Received.Count(r => r[1] == "rj");
            _server.Announce("21049", "5");
            // The popup comes after a random wait of up to 45 s.
            FENSANOR.NGUI.UIPopup popup = null;
            Assert.True(Player.RunUntil(() => (popup = AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo")) != null && popup.IsOpen, 60 * 50));
            Assert.Equal(LocalizationChartData.Format("21049", "5"), popup.Message);
            ScreenWorld.Click(popup, "btn_yes");

            Assert.True(RunUntil(() => _server.Received.Count(r => r[1] == "rj") > sessions && !CoreLoadingManager.IsLoading && !RoomManager.instance.IsLoadingLevel));
            Assert.Contains(_server.Received, r => r[1] == "nd");
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            Assert.True(NetworkManager.IsLoggedIn);
            Assert.Equal(1, _server.SessionCount);
        }
    }
}
