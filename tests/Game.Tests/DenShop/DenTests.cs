using System;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Den lock from the settings (offline): the lock window's Lock; the server then says the den is locked.</summary>
    public class DenTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void LockTheDenFromTheSettingsThenAskWhetherItIsLocked()
        {
            DenShopWorld.CloseTheLoginWindows();
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_ToggleDenLockOn();
            ScreenWorld.WaitOpen<UI_Window_LockDen>("UI_Window_LockDen").BtnClickedLockDen();
            Assert.True(UserInfo.Me.IsMyDenPrivate);

            // What a buddy card asks.
            DenLockGetMessage lockState = null;
            CoreMessageManager.AddListener<DenLockGetMessage>("Network.dpg", m => lockState = m);
            DenXtHandler.RequestDenLockGet(UserInfo.Me.UserName);
            Assert.True(DenShopWorld.Wait(() => lockState != null));
            Assert.True(lockState.IsLocked);
            Assert.Equal(UserInfo.Me.UserName, lockState.UserName);
        }
    }

    /// <summary>
    /// Den from the start (offline): a chair bought at the hub's furniture store, placed from the home
    /// editor's furniture list, dragged with the finger and turned with its button; the server keeps it
    /// (ds) and it stands there again on the next visit. A word typed into the editor's search while its
    /// list loads filters the list once it is built.
    /// </summary>
    public class DenPlacingTests : IDisposable
    {
        public DenPlacingTests() { ScreenWorld.Boot(); }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void BuyAChairPlaceDragAndTurnItAndItIsThereOnTheNextVisit()
        {
            DenShopWorld.BuyTheChairAtTheHubsFurnitureStore();

            DenItem chair = DenShopWorld.ChooseTheChairInTheHomeEditor();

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

            // Left (logged out and in again) and back in the den.
            DenShopWorld.Relogin();
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && (chair = UnityEngine.Object.FindObjectOfType<DenItem>()) != null, 3000));
            Assert.Equal(placed.x, chair.transform.position.x, 1);
            Assert.Equal(placed.z, chair.transform.position.z, 1);
            Assert.Equal((turn + 45f) % 360f, chair.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void AWordTypedInTheHomeEditorsSearchWhileItsListLoadsFiltersTheList()
        {
            DenShopWorld.BuyTheChairAtTheHubsFurnitureStore();
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();

            // The editor is open, its furniture list not built yet: "lamp" is typed into its search.
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen, 600));
            Assert.False(UI_DenCustomize.instance.pageSystemInfo.initialized);
            UI_Btn_InventorySearch search = UI_DenCustomize.instance.pageSystemInfo.uiBtnInventorySearch;
            search.GetComponent<UIInput>().value = "lamp";
            search.OnSearchChanged();

            // Built, the list does not show the chair.
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance.pageSystemInfo.initialized, 600));
            Player.Run(60);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UI_DenItem>());
        }
    }


}
