using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>Other players in the hub, through the server stand-in (ac, au, az, ag, ar).</summary>
    public partial class WorldJobTests
    {
        [Fact]
        public void AnotherPlayerArrivesMovesAndLeaves()
        {
            EnterTheHubOnline();
            // A second player on its own socket: logs in, joins the same room, walks, leaves.
            NewAccount("friend");
            MiniGames.SecondClient friendClient = new MiniGames.SecondClient(_server, "friend", "secret");

            friendClient.Send("rj", RoomManager.instance.CurrentRoomName, "0");
            Assert.True(Network.ServerStandIn.RunUntil(() => AvatarManager.GetByUserName("friend") != null));
            ActorBase friend = AvatarManager.GetByUserName("friend");
            Assert.IsType<Avatar_Network>(friend);

            friendClient.Send("au", "1", "4", "0", "5", "0");
            Assert.True(Network.ServerStandIn.RunUntil(() => Vector3.Distance(friend.transform.position, new Vector3(4f, 0f, 5f)) < 0.5f));

            // The other player closes the customiser with a new look (az): the room sees it.
            string friendAvatar = ((AvatarInfo)friend.info).invId.ToString();
            friendClient.Send("az", friendAvatar, "0", "1", friendAvatar, "0", "0", "3002", "3003", "3001", "3004", "-1", "-1", "1", "0");
            Assert.True(Network.ServerStandIn.RunUntil(() => ((AvatarInfo)friend.info).colorBody1DefID == "3002"));
            Assert.True(((AvatarInfo)friend.info).hasEyelashes);

            // Tapping the other player asks for their profile ("ag"): online, with the avatar they wear.
            AvatarGetMessage profile = null;
            CoreMessageManager.AddListener<AvatarGetMessage>("Network.ag", m => profile = m, "friend");
            AvatarXtHandler.RequestAvatarGet("friend");
            Assert.True(Network.ServerStandIn.RunUntil(() => profile != null));
            Assert.Same(friend.info, profile.AvatarInfo);

            friendClient.Disconnect();
            Assert.True(Network.ServerStandIn.RunUntil(() => friend == null));
            Assert.Null(AvatarManager.GetByUserName("friend"));
        }

    }
}
