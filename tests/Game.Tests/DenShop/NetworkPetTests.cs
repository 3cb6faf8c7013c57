using System;
using System.Linq;
using Game.Tests.Social;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Another player's pet online (the start's program as Alice, Bob on the same server stand-in):
    /// Bob adopts a pet, takes it along and walks off in Alice's room; his pet follows him.
    /// </summary>
    public class NetworkPetTests : IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void AnotherPlayersPetFollowsItsOwner()
        {
            _world.BobLogsIn();
            _world.Bob("pb", "1", "9201", "11", "12", "21", "21", "21", "21");
            Assert.True(_world.BobGets("pb", d => d[2] == "1"));
            string pet = _world.BobGot.First(d => d[0] == "pb")[5];
            _world.Bob("ps", pet);
            Assert.True(_world.BobGets("ps"));
            _world.Bob("rj", RoomManager.instance.CurrentRoomName, "0");
            ActorBase bob = null;
            Assert.True(_world.Wait(() => (bob = AvatarManager.GetByUserName("Bob")) != null && bob.ActivePet != null));
            Actor_Pet follower = bob.ActivePet;

            _world.Bob("au", "1", "8", "0", "9", "0");
            Assert.True(_world.Wait(() => Vector3.Distance(bob.transform.position, new Vector3(8f, 0f, 9f)) < 0.5f));
            Assert.True(_world.Wait(() => Vector3.Distance(follower.transform.position, bob.transform.position) < 3f, 15000));
        }
    }
}
