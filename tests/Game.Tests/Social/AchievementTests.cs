using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Social
{
    /// <summary>
    /// Achievements: progress ("qpr") and collecting ("qc") through AchievementXtHandler, answered
    /// by the server stand-in from the Achievements chart; AchievementManager announces the
    /// completed one and counts the rewards waiting.
    /// </summary>
    public class AchievementTests : System.IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ProgressCompletesAnAchievementWhoseRewardIsThenCollected()
        {
            var completed = new List<Achievement>();
            CoreMessageManager.AddListener("OnAchievementCompleted", m => completed.Add(m.GetParam<Achievement>("achievement")));

            AchievementXtHandler.RequestAchievementProgress(new[] { "45493" });
            Assert.True(_world.Wait(() => UserInfo.Me.achievements.ContainsKey("46001")));
            Assert.Equal(1, UserInfo.Me.achievements["46001"].progress);
            Assert.Empty(completed);
            // Another tag, or the right tag for another def, moves nothing.
            AchievementXtHandler.RequestAchievementProgress(new[] { "99999" });
            AchievementXtHandler.RequestAchievementProgress(new[] { "45493" }, "12345");
            AchievementXtHandler.RequestAchievementProgress(new[] { "45493" });
            Assert.True(_world.Wait(() => completed.Count == 1));
            Assert.Equal(2, UserInfo.Me.achievements["46001"].progress);
            Assert.Equal(1, AchievementManager.instance.UncollectedMiniGameRewards);

            AchievementXtHandler.RequestCollectAchievement("46001");
            Assert.True(_world.Wait(() => UserInfo.Me.achievements["46001"].status == Achievement.EStatus.COLLECTED));
            Assert.Equal(0, AchievementManager.instance.UncollectedMiniGameRewards);
            // A second collect is refused by the server.
            AchievementCollectMessage again = null;
            CoreMessageManager.AddListener<AchievementCollectMessage>("Network.qc", m => again = m);
            AchievementXtHandler.RequestCollectAchievement("46001");
            Assert.True(_world.Wait(() => again != null));
            Assert.False(again.Success);
        }
    }
}
