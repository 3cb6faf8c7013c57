using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameStart;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Core
{
    public class ManagerStartOrderTests
    {
        static readonly List<string> _starts = new List<string>();

        /// <summary>Core's managers, in the order of its fields.</summary>
        static List<ManagerBase> Managers()
        {
            global::Core core = CoreBase<global::Core>.instance;
            return typeof(global::Core).GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Where(f => typeof(ManagerBase).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(System.NonSerializedAttribute), false))
                .OrderBy(f => f.MetadataToken).Select(f => (ManagerBase)f.GetValue(core)).ToList();
        }

        /// <summary>
        /// Where Core's start-up stands when what waits for a manager starts: the first manager not
        /// initialised yet, and whether every manager before the one waited for has started.
        /// </summary>
        static string Progress(string inWaitedFor)
        {
            List<ManagerBase> managers = Managers();
            int ready = managers.FindIndex(m => !m.IsInitialized);
            int waited = managers.FindIndex(m => m.GetType().Name == inWaitedFor);
            return inWaitedFor + ": next " + (ready < 0 ? "none" : managers[ready].GetType().Name) + ", earlier started " + managers.Take(waited).All(m => m.IsManagedStarted);
        }

        [ManagedBehaviourManager("BundleManager")]
        public class WaitsForBundles : ManagedBehaviour
        {
            public override void MStart() { _starts.Add(Progress("BundleManager")); }
        }

        [ManagedBehaviourManager("NetworkManager")]
        public class WaitsForNetwork : ManagedBehaviour
        {
            public override void MStart() { _starts.Add(Progress("NetworkManager")); }
        }

        /// <summary>
        /// The Main scene as the start loads it: Core's managers come up one after another in the
        /// order of its fields (Init, its coroutines, then MStart and what waits for it, before
        /// the next one begins), then Core is loaded.
        /// </summary>
        [Fact]
        public void MainManagersStartOneAfterAnotherInFieldOrder()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            _starts.Clear();
            Scenes.Register();
            new GameObject("waiting").AddComponent<WaitsForNetwork>().gameObject.AddComponent<WaitsForBundles>();
            bool loadedSent = false;
            CoreMessageManager.AddListener("CoreLoaded", m => loadedSent = CoreBase<global::Core>.loaded);
            SceneManager.LoadScene("Main", LoadSceneMode.Additive);

            Assert.True(Player.RunUntil(() => loadedSent, 2000));
            Assert.Equal(new[] { "BundleManager: next ObjectCacheManager, earlier started True", "NetworkManager: next RealServerManager, earlier started True" }, _starts);
            Assert.All(Managers(), m => Assert.True(m.IsInitialized && m.IsManagedStarted, m.GetType().Name));
        }
    }
}
