using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Den: a bought den item placed through customize mode (DenManager.CustomizeDen ->
    /// DenItemManager -> ds) comes back from the server as den state and stands in the den; a pet
    /// placed the same way (dda); lock and music.
    /// </summary>
    public class DenTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public DenTests()
        {
            var go = new GameObject("den");
            go.AddComponent<DenEventManager>();
            go.AddComponent<TouchManager>();
            go.AddComponent<DenManager>().hideoutInfo = new DenManager.HideoutInfo();
            DenItemManager items = go.AddComponent<DenItemManager>();
            items.defaultFlooring = "9502";
            items.defaultWallpaper = "9503";
            Player.Run(3);
        }

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void PlaceABoughtItemAndItStandsInTheDen()
        {
            DenAccessoryDef chairDef = DenAccessoryChartData.GetDefWithDefID("9501");
            DenItemBuyMessage bought = null;
            CoreMessageManager.AddListener<DenItemBuyMessage>("Network.dib", m => bought = m);
            StoreManager.PurchaseItem(chairDef, "1", 0);
            Assert.True(DenShopWorld.Wait(() => bought != null));
            Assert.True(bought.Success);
            var chair = (DenAccessoryInfo)UserInfo.Me.AddItemToInventory(chairDef, 0, bought.InventoryID);

            DenStateMessage state = null;
            CoreMessageManager.AddListener<DenStateMessage>("Network.ds", m => state = m);
            SingletonManagerBase<DenManager>.instance.CustomizeDen(true);
            SingletonManagerBase<DenItemManager>.instance.ModifyDenState(chair, null, true, false);
            SingletonManagerBase<DenManager>.instance.CustomizeDen(false);

            Assert.True(DenShopWorld.Wait(() => state != null));
            DenItemState placed = state.StateList.Single(s => s.invID == chair.invId);
            Assert.True(placed.inUse);
            Assert.Equal("9501", placed.defID);
            Assert.True(DenShopWorld.Wait(() => UnityEngine.Object.FindObjectsOfType<DenItem>().Any(d => d.denAccessoryInfo != null && d.denAccessoryInfo.invId == chair.invId)));
        }

        [Fact]
        public void PutAPetInTheDen()
        {
            PetInfo pet = DenShopWorld.AdoptAPetAndPlaceItInTheDen();

            Assert.True(DenShopWorld.Wait(() => SingletonManagerBase<DenItemManager>.instance.AssignedPetInvIds.Contains(pet.invId)));
        }

        [Fact]
        public void LockTheDenThenAskWhetherItIsLocked()
        {
            DenLockGetMessage lockState = null;
            CoreMessageManager.AddListener<DenLockGetMessage>("Network.dpg", m => lockState = m);

            DenXtHandler.RequestDenLockSet(true, false);
            DenXtHandler.RequestDenLockGet(UserInfo.Me.UserName);

            Assert.True(DenShopWorld.Wait(() => lockState != null));
            Assert.True(lockState.IsLocked);
            Assert.Equal(UserInfo.Me.UserName, lockState.UserName);
        }

        [Fact]
        public void BuyMusicAndPlayItInTheDen()
        {
            DenAudioBuyMessage bought = null;
            CoreMessageManager.AddListener<DenAudioBuyMessage>("Network.dmb", m => bought = m);
            StoreManager.PurchaseItem(DenAudioChartData.GetDefWithDefID("9601"), "1", -1);
            Assert.True(DenShopWorld.Wait(() => bought != null));
            Assert.True(bought.Success);
            Assert.Contains(UserInfo.Me.denAudio, i => i.invId == bought.InventoryID);

            DenAudioSwitchMessage switched = null;
            CoreMessageManager.AddListener<DenAudioSwitchMessage>("Network.dms", m => switched = m);
            DenXtHandler.SetDenAudio(bought.InventoryID);
            Assert.True(DenShopWorld.Wait(() => switched != null));
            Assert.Equal("9601", switched.AudioDefID);
        }
    }

    /// <summary>Den: going to my den from the world (dj, then the room join reply loads the den level with its den objects).</summary>
    public class DenJoinTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void GoToMyDen()
        {
            string loadedScene = null;
            SceneManager.SceneLoader = name => { loadedScene = name; GameStart.Scenes.Load(name); };

            RoomManager.instance.LoadDenLevel(UserInfo.Me.UserName);

            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !RoomManager.instance.IsLoadingLevel, 600));
            Assert.Equal(ChartDataObject<DenDef, DenChartData>.instance.defList[0].levelRef, RoomManager.instance.CurrentLevelDef.defID);
            Assert.Equal(RoomManager.instance.CurrentLevelDef.UnityLevelName, loadedScene);
            Assert.True(DenManager.MyDen);
            // The den level's own objects, as the start makes them.
            Assert.NotNull(SingletonManagerBase<DenItemManager>.instance);
            Assert.Equal("9502", SingletonManagerBase<DenItemManager>.instance.defaultFlooring);
            Assert.NotNull(SingletonManagerBase<HotSpotManager>.instance);
        }
    }
}
