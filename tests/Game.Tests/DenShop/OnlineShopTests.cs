using static Game.Tests.Network.ServerStandIn;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// The den and shop answers of the server stand-in (started here on free loopback ports):
    /// a den item bought with the account's gems at the chart's price, placed, recycled, and the
    /// den's lock; a den portal to another player's den.
    /// </summary>
    public class OnlineShopTests : IDisposable
    {
        readonly GameServer _server;

        public OnlineShopTests()
        {
            _server = Network.ServerStandIn.StartClean();
            var go = new GameObject("managers");
            go.AddComponent<GlobalSettingsManager>();
            go.AddComponent<NetworkManager>();
            go.AddComponent<RealServerManager>();
            go.AddComponent<FakeServerManager>();
            go.AddComponent<AccountListManager>();
            go.AddComponent<RoomManager>();
            go.AddComponent<StoreManager>();
            Player.Run(3);
        }

        public void Dispose()
        {
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server.Dispose();
        }

        void LogIn(string inName)
        {
            bool loggedIn = false;
            CoreMessageManager.AddListener("OnLogin", m => loggedIn = m.GetParam<LoginStatus>("status") == LoginStatus.Success);
            NetworkManager.Login(inName, "secret");
            Assert.True(RunUntil(() => loggedIn));
        }

        [Fact]
        public void WalkThroughAPortalIntoAnotherPlayersDen()
        {
            _server.CreateAccount("visitor", "secret");
            Account other = _server.CreateAccount("neighbour", "secret");
            LogIn("visitor");
            UnityEngine.SceneManagement.SceneManager.SceneLoader = GameStart.Scenes.Load;
            new GameObject("den").AddComponent<DenManager>().hideoutInfo = new DenManager.HideoutInfo();
            Player.Run(3);
            // A portal den item whose target is the other player's den.
            DenItem portal = new GameObject("portal").AddComponent<DenItem>();
            portal.SetInfo(new DenAccessoryInfo { def = DenAccessoryChartData.GetDefWithDefID("9501"), invId = 1, portalDbUserId = other.DbId, portalUsername = "neighbour" });

            // What the portal's trigger does when the player walks in.
            SingletonManagerBase<DenManager>.instance.UsePortal(portal);

            Assert.True(RunUntil(() => RoomManager.instance.CurrentDenUserName == "neighbour" && !RoomManager.instance.IsLoadingLevel));
            Assert.Equal(DenChartData.GetDefWithDefID("9810").levelRef, RoomManager.instance.CurrentLevelDef.defID);
            Assert.False(RoomManager.instance.IsUsersDen);
        }

        [Fact]
        public void BuyPlaceAndRecycleADenItemAndLockTheDenOnTheServer()
        {
            Account account = _server.CreateAccount("denowner", "secret");
            Account other = _server.CreateAccount("neighbour", "secret");
            LogIn("denowner");
            DenLockGetMessage lockState = null;
            CoreMessageManager.AddListener<DenLockGetMessage>("Network.dpg", m => lockState = m);
            DenXtHandler.RequestDenLockSet(true, false);
            DenXtHandler.RequestDenLockGet("denowner");
            Assert.True(RunUntil(() => lockState != null));
            Assert.True(lockState.IsLocked);
            // The shipped chart row 9501: 20 gems, recycled for 5.
            DenAccessoryDef chair = DenAccessoryChartData.GetDefWithDefID("9501");

            DenItemBuyMessage bought = null;
            CoreMessageManager.AddListener<DenItemBuyMessage>("Network.dib", m => bought = m);
            StoreManager.PurchaseItem(chair, "1", 0);
            Assert.True(RunUntil(() => bought != null));
            Assert.True(bought.Success);
            Assert.True(RunUntil(() => UserInfo.Me.Gems == 80));
            int invId = bought.InventoryID;
            // Logged in again, the bought chair is in the player's list.
            RealServerManager.instance.Disconnect();
            Assert.True(RunUntil(() => !NetworkManager.IsConnected));
            UserInfo.Clear();
            LogIn("denowner");
            Assert.True(RunUntil(() => UserInfo.Me.GetDenAccessoryByInvId(invId) != null));

            DenStateMessage state = null;
            CoreMessageManager.AddListener<DenStateMessage>("Network.ds", m => state = m);
            DenXtHandler.RequestDenStateChanges(new System.Collections.Generic.List<DenItemState> { new DenItemState(invId, true, "9501", "-1", "-1", "-1", "-1", new Vector3(1, 0, 2), Vector3.zero, other.DbId, string.Empty) });
            Assert.True(RunUntil(() => state != null));
            Assert.Equal(invId, state.StateList[0].invID);
            Assert.True(state.StateList[0].inUse);
            // Placed as a portal: its target comes back named.
            Assert.Equal("neighbour", state.StateList[0].portalUsername);

            DenItemRecycleMessage recycled = null;
            CoreMessageManager.AddListener<DenItemRecycleMessage>("Network.dir", m => recycled = m);
            DenXtHandler.RecycleDenAccessory(invId);
            Assert.True(RunUntil(() => recycled != null));
            Assert.Equal(85, account.Gems);
            Assert.Null(UserInfo.Me.GetDenAccessoryByInvId(invId));
        }
    }
}
