using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Den jobs outside customize mode: change room (dc), hotspot items (dob/dos), recycling den
    /// rooms, music and hotspot items (drr/dmr/dor), showcase dens (dh).
    /// </summary>
    public class DenRoomTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        static int Buy<T>(PurchasableDef inDef, string inCmd) where T : class, IInventoryIDMessage, ISuccessMessage
        {
            T bought = null;
            CoreMessageManager.AddListener<T>("Network." + inCmd, m => bought = m);
            StoreManager.PurchaseItem(inDef, "1", 0);
            Assert.True(DenShopWorld.Wait(() => bought != null));
            Assert.True(bought.Success);
            // The next login brings it into the inventory.
            DenShopWorld.Relogin();
            return bought.InventoryID;
        }

        [Fact]
        public void ChangeToABoughtDenRoom()
        {
            string loadedScene = null;
            SceneManager.SceneLoader = name => { loadedScene = name; GameStart.Scenes.Load(name); };
            DenDef room = DenChartData.GetDefWithDefID("9810");
            int invId = Buy<DenRoomBuyMessage>(room, "drb");
            DenSwitchMessage switched = null;
            CoreMessageManager.AddListener<DenSwitchMessage>("Network.OnDenChanged", m => switched = m);

            DenXtHandler.RequestChangeDen(invId);

            Assert.True(DenShopWorld.Wait(() => switched != null));
            Assert.Equal(invId, switched.InventoryID);
            Assert.True(DenShopWorld.Wait(() => loadedScene != null && !RoomManager.instance.IsLoadingLevel, 600));
            Assert.Equal(room.levelRef, RoomManager.instance.CurrentLevelDef.defID);
        }

        [Fact]
        public void PutABoughtHotspotItemOnASpotThenRecycleItWithTheDenThings()
        {
            int lamp = Buy<DenHotspotItemBuyMessage>(DenAccessoryChartData.GetDefWithDefID("9504"), "dob");
            Assert.Contains(UserInfo.Me.hotspotItems, i => i.invId == lamp);

            DenHotspotStateMessage state = null;
            CoreMessageManager.AddListener<DenHotspotStateMessage>("Network.dos", m => state = m);
            DenXtHandler.SetHotspotState("9901", lamp);
            Assert.True(DenShopWorld.Wait(() => state != null));
            HotspotLocationState spot = state.States.Single();
            Assert.Equal("9901", spot.hotspotLocationDefId);
            Assert.Equal(lamp, spot.invId);
            Assert.Equal("9504", spot.denItemDefId);

            int room = Buy<DenRoomBuyMessage>(DenChartData.GetDefWithDefID("9810"), "drb");
            DenAudioBuyMessage song = null;
            CoreMessageManager.AddListener<DenAudioBuyMessage>("Network.dmb", m => song = m);
            StoreManager.PurchaseItem(DenAudioChartData.GetDefWithDefID("9601"), "1", -1);
            Assert.True(DenShopWorld.Wait(() => song != null && song.Success));
            int gems = UserInfo.Me.Gems;

            int answers = 0;
            CoreMessageManager.AddListener<DenHotspotItemRecycleMessage>("Network.dor", m => answers++);
            CoreMessageManager.AddListener<DenRoomRecycleMessage>("Network.drr", m => answers++);
            CoreMessageManager.AddListener<DenAudioRecycleMessage>("Network.dmr", m => answers++);
            DenXtHandler.RecycleHotspotItem(lamp);
            DenXtHandler.RecycleDenRooms(room);
            DenXtHandler.RecycleDenAudio(song.InventoryID);

            Assert.True(DenShopWorld.Wait(() => answers == 3));
            Assert.Empty(UserInfo.Me.hotspotItems);
            Assert.DoesNotContain(UserInfo.Me.denRooms, i => i.invId == room);
            Assert.Empty(UserInfo.Me.denAudio);
            Assert.Equal(gems + 4 + 0 + 5, UserInfo.Me.Gems);
        }

        [Fact]
        public void ShowcaseDensListTheChartsOwners()
        {
            EpicDenListMessage list = null;
            CoreMessageManager.AddListener<EpicDenListMessage>("Network.dh", m => list = m);

            DenXtHandler.RequestEpicDenList();

            Assert.True(DenShopWorld.Wait(() => list != null));
            Assert.Equal(new[] { "Amber", "Birch" }, list.UserNames);
        }
    }
}
