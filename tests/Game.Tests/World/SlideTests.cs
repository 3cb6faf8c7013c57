using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// A slide in the hub of WorldJobTests (the test's own: no level holds one), through the server stand-in: the avatar walks into the
    /// slide's trigger, the slide's "au" node goes out, and the avatar rides the slide's animated
    /// attach point to its end and walks on.
    /// </summary>
    public partial class WorldJobTests
    {
        [Fact]
        public void ASlidesTriggerSendsItsNodeAndTheAvatarRidesItToTheEnd()
        {
            EnterTheHubOnline();
            // The ride's prefab: an animation that carries its "attach" point from the top to the
            // bottom of the slide in one second.
            AnimationClip clip = new AnimationClip { name = "Ride" };
            clip.SetCurve("attach", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 3f, 1f, 20f));
            clip.SetCurve("attach", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 4f, 1f, 20f));
            GameObject ride = new GameObject("SlideRide");
            new GameObject("attach").transform.SetParent(ride.transform, false);
            ride.AddComponent<Animation>().clip = clip;
            GameObject slideObject = Volume("Slide_A", new Vector3(2f, 0f, 0f), Vector3.one);
            InteractiveSlide slide = slideObject.AddComponent<InteractiveSlide>();
            slide.animations.Add(new InteractiveSlideAnimation { animationObject = ride, kickOff = new InteractiveSlideEffect() });
            Player.Run(2);

            Walk("Horizontal", 1f, () => Sent("au").Exists(r => r[2] == "4"));
            Assert.Equal(new[] { "20", "0", "20", "0", "Slide_A" }, Sent("au").Find(r => r[2] == "4")[7..]);
            Assert.True(RunUntil(() => Avatar_Local.instance.Mover.State == ActorMoverState.Slide, 120));
            Assert.True(RunUntil(() => Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld, 300));
            Assert.NotEqual("attach", Avatar_Local.instance.transform.parent?.name);
            Assert.True(Vector3.Distance(Avatar_Local.instance.transform.position, new Vector3(20f, 0f, 20f)) < 3f,
                "landed at " + Avatar_Local.instance.transform.position);
            // The finished ride lets the avatar ride again.
            Avatar_Local.instance.BeginSlide("Slide_A");
            Assert.Equal(ActorMoverState.SlideTransition, Avatar_Local.instance.Mover.State);
        }
    }
}
