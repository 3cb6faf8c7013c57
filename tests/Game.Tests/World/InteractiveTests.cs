using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// World interactives in the hub of WorldJobTests: a lamp switched by a touch through the
    /// touch manager, a shop's trigger volume, a social zone where dancing starts an effect and
    /// rewards the dancer, and a spawner that fills its volume on a timer.
    /// </summary>
    public partial class WorldJobTests
    {
        /// <summary>
        /// A finger down and up at a screen point (the engine's touches): the touch manager reads them
        /// once the UI's fall-through press (a press that hits no widget) tells it the world is touched.
        /// </summary>
        internal static void Tap(Vector3 inScreenPos)
        {
            Input.SetTouches(new Touch(0, inScreenPos, TouchPhase.Began));
            Player.Run(1);
            Input.SetTouches(new Touch(0, inScreenPos, TouchPhase.Ended));
            Player.Run(1);
            Input.SetTouches();
            Player.Run(1);
        }

        [Fact]
        public void TouchingALampSwitchesItsLightOnAndOff()
        {
            EnterTheHub();
            Camera camera = PlayerCamera.instance.CachedCamera;
            // The test's own lamp (no level holds one), a world object that the UI camera passes by.
            GameObject lamp = new GameObject("Lamp");
            lamp.layer = GetLayer.InteractableCollision();
            lamp.transform.position = camera.transform.position + camera.transform.forward * 6f;
            lamp.AddComponent<BoxCollider>().size = Vector3.one;
            GameObject light = new GameObject("Light");
            light.transform.SetParent(lamp.transform, false);
            light.SetActive(false);
            lamp.AddComponent<InteractiveToggleLight>().lightObject = light;
            lamp.AddComponent<Touchable>().UsesTouchLayerID = "34330";
            Player.Run(2);

            Vector3 screen = camera.WorldToScreenPoint(lamp.transform.position);
            Tap(screen);
            Assert.True(light.activeSelf);
            Tap(screen);
            Assert.False(light.activeSelf);
        }

        [Fact]
        public void AShopsTriggerShowsItsButtonWhileTheAvatarIsInside()
        {
            EnterTheHub();
            GameObject button = new GameObject("EnterStore");
            button.transform.localScale = Vector3.zero;
            TweenScale show = button.AddComponent<TweenScale>();
            show.from = Vector3.zero;
            show.to = Vector3.one;
            show.duration = 0.2f;
            show.tweenGroup = 18;
            show.enabled = false;
            GameObject volume = Volume("ShopVolume", new Vector3(4f, 0f, 0f), new Vector3(4f, 2f, 4f));
            volume.AddComponent<InteractiveShop>().buttonObject = button;
            Player.Run(2);
            Transform avatar = Avatar_Local.instance.transform;

            // The avatar walks in and stops inside, then walks on out of the far side.
            Walk("Horizontal", 1f, () => avatar.position.x >= volume.transform.position.x - 1f);
            Player.RunSeconds(0.5f);
            Assert.Equal(Vector3.one, button.transform.localScale);
            Walk("Horizontal", 1f, () => avatar.position.x >= volume.transform.position.x + 4f);
            Player.RunSeconds(0.5f);
            Assert.Equal(Vector3.zero, button.transform.localScale);
        }

        [Fact]
        public void DancingInASocialZoneStartsItsEffectAndRewardsTheDancer()
        {
            EnterTheHub();
            AvatarActionChartData actions = ScriptableObject.CreateInstance<AvatarActionChartData>();
            actions.LoadCSV("DefID,Name,AnimationName,ServerName\n990101,Dance,Dance,dance\n");
            actions.SetInstance();
            RewardChartData rewards = ScriptableObject.CreateInstance<RewardChartData>();
            rewards.LoadCSV("DefID,Name,TriggerUserVarRef,TriggerType,TriggerValue\n990201,DanceParty,990301,3,4\n");
            rewards.SetInstance();

            GameObject zone = Volume("DanceFloor", new Vector3(4f, 0f, 0f), new Vector3(4f, 2f, 4f));
            GameObject fireworks = new GameObject("Fireworks");
            fireworks.SetActive(false);
            InteractiveSocialTrigger trigger = zone.AddComponent<InteractiveSocialTrigger>();
            trigger.socialActions = new[] { new InteractiveSocialTrigger.Socials { socialID = "990101" } };
            trigger.startObjects.Add(fireworks.AddComponent<InteractiveSocialObject>());
            InteractiveSocialCollider floor = zone.AddComponent<InteractiveSocialCollider>();
            floor._socialTriggers.Add(trigger);
            SocialTriggerReward reward = zone.AddComponent<SocialTriggerReward>();
            reward.socialCollider = floor;
            reward.socialTrigger = trigger;
            reward.rewardDefID = "990201";
            Player.Run(2);

            Walk("Horizontal", 1f, () => Avatar_Local.instance.transform.position.x >= zone.transform.position.x - 1f);
            Player.Run(5);
            Assert.False(fireworks.activeSelf);
            Avatar_Local.instance.Action(AvatarActionChartData.GetDefWithDefID("990101"));
            Assert.True(RunUntil(() => fireworks.activeSelf, 60));
            Assert.Equal(4, UserInfo.Me.GetUserVar("990301"));
        }

        [Fact]
        public void ASpawnerFillsItsVolumeOnItsTimerAndReplacesTheOldest()
        {
            EnterTheHub();
            Interactive ball = new GameObject("Ball").AddComponent<Interactive>();
            GameObject volume = new GameObject("BallPit");
            volume.transform.position = new Vector3(10f, 0f, 10f);
            volume.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
            InteractiveSpawner spawner = volume.AddComponent<InteractiveSpawner>();
            spawner.prefab = ball;
            spawner.maxSpawns = 4;
            spawner.spawnSize = 2;
            spawner.spawnTime = 1f;
            spawner.spawnAllOnInit = false;
            Player.Run(2);
            Transform spawned = GameObject.Find("InteractiveParent").transform;
            Assert.Equal(0, spawned.childCount);

            // Each tick removes the oldest once more than a batch is out, then adds a batch up to the most.
            Player.RunSeconds(1.25f);
            Assert.Equal(2, spawned.childCount);
            Player.RunSeconds(1f);
            Assert.Equal(4, spawned.childCount);
            Player.RunSeconds(1f);
            Assert.Equal(new[] { "Interactive 1", "Interactive 2", "Interactive 3", "Interactive 4" },
                System.Array.ConvertAll(spawned.GetComponentsInChildren<Interactive>(), i => i.name));
            Bounds box = new Bounds(volume.transform.position, new Vector3(4f, 1f, 4f));
            foreach (Transform t in spawned)
            {
                Assert.True(box.Contains(t.position), t.name + " at " + t.position);
            }
        }
    }
}
