using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Core
{
    public class LoadScreenTests
    {
        /// <summary>
        /// As the login does: the load screen was already closed (a stray close), the caller fades
        /// to it, then the room manager loads the hub behind it; the load screen goes once the
        /// level is in, and nothing waits for ever.
        /// </summary>
        [Fact]
        public void ALevelLoadsBehindTheCallersLoadScreenAfterAStrayClose()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            Scenes.Register();
            SceneManager.LoadScene("Main");
            RoomManager rooms = null;
            Assert.True(Player.RunUntil(() => (rooms = SingletonManagerBase<RoomManager>.instance) != null && rooms.CurrentLevelDef != null
                && rooms.CurrentLevelDef.defID == "1470" && !CoreLoadingManager.IsLoading && !rooms.IsLoadingLevel, 3000));

            CoreLoadingManager.FadeOutFromLoadScreen();
            bool shown = false;
            CoreLoadingManager.FadeToLoadScreen(() =>
            {
                shown = true;
                GCR.instance.StartCoroutine(rooms.LoadLevel("1446"));
            });
            Assert.True(Player.RunUntil(() => shown, 600));
            Assert.True(CoreLoadingManager.IsLoading);

            Assert.True(Player.RunUntil(() => rooms.CurrentLevelDef.defID == "1446" && !rooms.IsLoadingLevel, 3000));
            Assert.False(CoreLoadingManager.IsLoading || CoreLoadingManager.IsFading);
        }
    }
}
