using System;
using System.Linq;
using Game.Tests.Screens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Den: a pet placed through customize mode (dda); lock and music.</summary>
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

    /// <summary>
    /// Den from the start (offline): a chair bought at the hub's furniture store, placed from the home
    /// editor's furniture list, dragged with the finger and turned with its button; the server keeps it
    /// (ds) and it stands there again on the next visit.
    /// </summary>
    public class DenPlacingTests : IDisposable
    {
        public DenPlacingTests() { ScreenWorld.Boot(); }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void BuyAChairPlaceDragAndTurnItAndItIsThereOnTheNextVisit()
        {
            DenShopWorld.BuyTheChairAtTheHubsFurnitureStore();

            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            UI_DenItem listed = null;
            Assert.True(DenShopWorld.Wait(() => (listed = UnityEngine.Object.FindObjectOfType<UI_DenItem>()) != null, 600));
            listed.BtnClicked_Select();
            DenItem chair = null;
            Assert.True(DenShopWorld.Wait(() => (chair = DenItemManager.denItem) != null && chair.touchable != null, 600));

            // Held a moment, then moved: the chair follows the finger over the floor.
            Camera camera = PlayerCamera.instance.CachedCamera;
            Vector3 at = camera.WorldToScreenPoint(chair.transform.position), from = chair.transform.position;
            at.z = 0f;
            Input.SetMouse(at, 0, true);
            Player.RunSeconds(1f);
            for (int i = 1; i <= 5; i++)
            {
                Input.SetMouse(at + new Vector3(40f * i, 0f, 0f));
                Player.Run(2);
            }
            Input.SetMouse(at + new Vector3(200f, 0f, 0f), 0, false);
            Player.Run(5);
            Assert.True(Vector3.Distance(chair.transform.position, from) > 0.5f);
            float turn = chair.transform.eulerAngles.y;
            UI_DenCustomize.instance.BtnClicked_RotateItemR();
            Assert.Equal((turn + 45f) % 360f, chair.transform.eulerAngles.y, 1);
            Vector3 placed = chair.transform.position;
            DenStateMessage kept = null;
            CoreMessageManager.AddListener<DenStateMessage>("Network.ds", m => kept = m);
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            Assert.True(DenShopWorld.Wait(() => kept != null));

            GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading, 3000));
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && (chair = UnityEngine.Object.FindObjectOfType<DenItem>()) != null, 3000));
            Assert.Equal(placed.x, chair.transform.position.x, 1);
            Assert.Equal(placed.z, chair.transform.position.z, 1);
            Assert.Equal((turn + 45f) % 360f, chair.transform.eulerAngles.y, 1);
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
