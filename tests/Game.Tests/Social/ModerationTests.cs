using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Moderation on the server stand-in: a typed line that the local filter blocks is reported as
    /// the chat window does ("fsnw"), and a player is reported ("fr") as the report window does; the
    /// moderators' forced re-login announcement ("ua") reaches the program's handler.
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
        public void AForcedReloginAnnouncementReachesThePlayer()
        {
            NetworkManager.DisconnectReason = DisconnectReason.Lost;
            _world.Server.Announce("__FORCE_RELOGIN__", "5");
            Assert.True(_world.Wait(() => NetworkManager.DisconnectReason == DisconnectReason.Manual));
        }
    }
}
