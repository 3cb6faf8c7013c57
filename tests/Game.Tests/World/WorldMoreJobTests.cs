using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// More world jobs in the hub of WorldJobTests: the interactives the avatar walks onto.
    /// </summary>
    public partial class WorldJobTests
    {
        [Fact]
        public void ATrampolineUnderTheAvatarBouncesIt()
        {
            EnterTheHub();
            // A trampoline under the avatar: its ground collision is named "collision_trampoline".
            GameObject pad = new GameObject("collision_trampoline");
            pad.layer = GetLayer.TouchCollision();
            pad.transform.position = Avatar_Local.instance.transform.position + new Vector3(0f, -0.05f, 0f);
            pad.AddComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 4f);
            InteractiveTrampoline trampoline = pad.AddComponent<InteractiveTrampoline>();
            trampoline.Bounce = new TrampolineBounce { bounceAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 2f), new Keyframe(1f, 0f)) };
            trampoline.SuperBounce = trampoline.Bounce;
            ActorMesh mesh = Avatar_Local.instance.Mesh;
            Assert.True(RunUntil(() => mesh.baseTransform != null && mesh.baseTransform.localPosition.y > 1f, 300));
        }
    }
}
