/*
 * Checks that a ManagedBehaviour whose attribute names a manager class gets none of its lifecycle
 * calls until an instance of that manager exists. Once the manager exists, the behaviour runs
 * after the manager's Init, in Awake, OnEnable, Start, Update order. TestGateManager and
 * GatedBehaviour both record into the shared static Calls list, so the test clears it first.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A manager found by its class name, as the program's managers are.
/// </summary>
public class TestGateManager : SingletonManagerBase<TestGateManager>
{
    public override void Init() { Game.Tests.Core.ManagedBehaviourTests.Calls.Add("Init"); }
}

namespace Game.Tests.Core
{
    public class ManagedBehaviourTests
    {
        /// <summary>
        /// Static so that TestGateManager, outside this namespace, can append to it. Entries
        /// survive between tests, so every test that reads it must clear it first.
        /// </summary>
        public static List<string> Calls = new List<string>();

        [ManagedBehaviourManager("TestGateManager")]
        public class GatedBehaviour : ManagedBehaviour
        {
            public override void MAwake() { Calls.Add("MAwake"); }
            public override void MOnEnable() { Calls.Add("MOnEnable"); }
            public override void MStart() { Calls.Add("MStart"); }
            public override void MUpdate() { Calls.Add("MUpdate"); }
        }

        [Fact]
        public void BehaviourWaitsForItsManagerThenRunsInTheEnginesOrder()
        {
            Player.Reset();
            Calls.Clear();
            new GameObject("gated").AddComponent<GatedBehaviour>();
            Player.Run(3);
            // Three frames pass with no TestGateManager in the scene, and the gated behaviour must
            // stay silent through all of them.
            Assert.Empty(Calls);

            new GameObject("manager").AddComponent<TestGateManager>();
            Player.Run(3);
            Assert.Equal(new[] { "Init", "MAwake", "MOnEnable", "MStart", "MUpdate" }, Calls.GetRange(0, 5));
            // Update keeps running every frame, so over three frames at least one more MUpdate
            // follows the one inside the first five entries.
            Assert.True(Calls.FindAll(c => c == "MUpdate").Count >= 2);
        }
    }
}
