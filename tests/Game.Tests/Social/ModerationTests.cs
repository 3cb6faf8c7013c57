using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Moderation on the server stand-in: a typed line that the local filter blocks is reported as
    /// the chat window does ("fsnw"), and a player is reported ("fr") as the report window does; the
    /// moderators' forced re-login announcement ("ua") reaches the program's handler; a discipline
    /// ("fd") and a chat warning ("fw") wait, as the router holds them, while a level loads.
    /// </summary>
    public class ModerationTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ABlockedWordAndAPlayerReportReachTheServer()
        {
            List<ChatManager.ChatWordValidationResult> result = ChatManager.instance.AdjustText("hi worseword", 12, true, CommunicationMethod.Chat);
            Assert.Equal(ChatAdjustResult.SuperNaughty, result[0].result);
            FacilitatorXtHandler.SaidSuperNaughtyWord("hi worseword");
            Assert.True(_world.ServerGot("fsnw", r => r[2] == "hi worseword"));

            FacilitatorXtHandler.ReportPlayer("Bob", ReportPlayerRule.Bully);
            Assert.True(_world.ServerGot("fr", r => r[2] == "Bob" && r[3] == ((int)ReportPlayerRule.Bully).ToString()));
        }

        [Fact]
        public void DisciplineAndWarningsWaitWhileALevelLoads()
        {
            FacilitatorDisciplineMessage disciplined = null;
            FacilitatorWarningMessage warned = null;
            bool heardWhileLoading = false;
            CoreMessageManager.AddListener<FacilitatorDisciplineMessage>("Network.fd", m => { disciplined = m; heardWhileLoading |= CoreLoadingManager.QueueMessages; });
            CoreMessageManager.AddListener<FacilitatorWarningMessage>("Network.ucf", m => { warned = m; heardWhileLoading |= CoreLoadingManager.QueueMessages; });
            // Alice goes to a party; while its level loads, the moderators act.
            RoomManager.instance.LoadPartyLevel("71401", true);
            Assert.True(_world.Wait(() => CoreLoadingManager.QueueMessages));
            _world.Server.Discipline("Alice", "fg", true, 600, (int)DisciplineReason.Scamming);
            _world.Server.Warn("Alice", (int)ChatSeverity.High, 5, (int)ChatTag.Bullying);
            Assert.True(CoreLoadingManager.QueueMessages);
            Assert.False(UserInfo.Me.IsTradeAndGiftingSuspended);

            Assert.True(_world.Wait(() => disciplined != null && warned != null));
            Assert.False(heardWhileLoading);
            Assert.Equal("71501", RoomManager.instance.CurrentLevelID);
            Assert.True(UserInfo.Me.IsTradeAndGiftingSuspended);
            Assert.Equal(ChatTag.Bullying, warned.ChatTag);

            disciplined = null;
            _world.Server.Discipline("Alice", "fg", false, 0, (int)DisciplineReason.Scamming);
            Assert.True(_world.Wait(() => disciplined != null));
            Assert.False(UserInfo.Me.IsTradeAndGiftingSuspended);
        }

        /// <summary>With trading suspended, the HUD's trade button says so and shows no loading once the popup is up.</summary>
        [Fact]
        public void ASuspendedPlayersTradeButtonSaysSoAndLeavesNoLoadingShown()
        {
            _world.Server.Discipline("Alice", "fg", true, 600, (int)DisciplineReason.Scamming);
            Assert.True(_world.Wait(() => UserInfo.Me.IsTradeAndGiftingSuspended));
            // The discipline's own notice first, then the trade button.
            Screens.ScreenWorld.Click(Network.ServerStandIn.WaitPopup("UI_Popup_OK"), "btn_ok");
            Assert.True(_world.Wait(() => !AJPWWindowManager.GetWindow<FENSANOR.NGUI.UIPopup>("UI_Popup_OK").IsOpen));
            UI_HUD.instance.BtnClicked_OpenTradeWindow();
            FENSANOR.NGUI.UIPopup refused = Network.ServerStandIn.WaitPopup("UI_Popup_OK");
            Assert.Equal(LocalizationChartData.GetString("20349"), refused.Message);
            Assert.False(UI_HUD.instance.groupLoading.activeSelf);
            Assert.Null(AJPWWindowManager.GetWindow<UI_Window_Trade>(UIWindowId.Trade));
        }

        [Fact]
        public void AForcedReloginAnnouncementReachesThePlayer()
        {
            // The program's connection counts a drop as lost until something says otherwise.
            Assert.Equal(DisconnectReason.Lost, NetworkManager.DisconnectReason);
            _world.Server.Announce("__FORCE_RELOGIN__", "5");
            Assert.True(_world.Wait(() => NetworkManager.DisconnectReason == DisconnectReason.Manual));
            // The server's drop while its popup is up counts as the manual one.
            _world.Server.Kick("Alice");
            Assert.True(_world.Wait(() => !NetworkManager.IsConnected));
            Assert.Equal(DisconnectReason.Manual, NetworkManager.DisconnectReason);
        }
    }
}
