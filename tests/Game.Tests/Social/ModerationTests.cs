using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Moderation on the server stand-in: a typed line that the local filter blocks is reported as
    /// the chat window does ("fsnw"), and a player is reported ("fr") as the report window does; the
    /// moderators' forced re-login announcement ("ua") reaches the program's handler; a discipline
    /// ("fd") and a chat warning ("fw") wait, as the router holds them, until a level is in.
    /// </summary>
    public class ModerationTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ABlockedWordAndAPlayerReportReachTheServer()
        {
            ChatTests.LoadCharts();
            List<ChatManager.ChatWordValidationResult> result = ChatManager.instance.AdjustText("hi worse", 8, true, CommunicationMethod.Chat);
            Assert.Equal(ChatAdjustResult.SuperNaughty, result[0].result);
            FacilitatorXtHandler.SaidSuperNaughtyWord("hi worse");
            Assert.True(_world.ServerGot("fsnw", r => r[2] == "hi worse"));

            FacilitatorXtHandler.ReportPlayer("Bob", ReportPlayerRule.Bully);
            Assert.True(_world.ServerGot("fr", r => r[2] == "Bob" && r[3] == ((int)ReportPlayerRule.Bully).ToString()));
        }

        [Fact]
        public void DisciplineAndWarningsWaitForALevel()
        {
            FacilitatorDisciplineMessage disciplined = null;
            FacilitatorWarningMessage warned = null;
            CoreMessageManager.AddListener<FacilitatorDisciplineMessage>("Network.fd", m => disciplined = m);
            CoreMessageManager.AddListener<FacilitatorWarningMessage>("Network.ucf", m => warned = m);
            _world.Server.Discipline("Alice", "fg", true, 600, (int)DisciplineReason.Scamming);
            _world.Server.Warn("Alice", (int)ChatSeverity.High, 5, (int)ChatTag.Bullying);
            Assert.False(_world.Wait(() => disciplined != null || warned != null, 500));
            Assert.False(UserInfo.Me.IsTradeAndGiftingSuspended);

            _world.EnterHub();
            Assert.True(_world.Wait(() => disciplined != null && warned != null));
            Assert.True(UserInfo.Me.IsTradeAndGiftingSuspended);
            Assert.Equal(ChatTag.Bullying, warned.ChatTag);

            disciplined = null;
            _world.Server.Discipline("Alice", "fg", false, 0, (int)DisciplineReason.Scamming);
            Assert.True(_world.Wait(() => disciplined != null));
            Assert.False(UserInfo.Me.IsTradeAndGiftingSuspended);
        }

        [Fact]
        public void AForcedReloginAnnouncementReachesThePlayer()
        {
            NetworkManager.DisconnectReason = DisconnectReason.Lost;
            _world.Server.Announce("__FORCE_RELOGIN__", "5");
            Assert.True(_world.Wait(() => NetworkManager.DisconnectReason == DisconnectReason.Manual));
        }
    }
}
