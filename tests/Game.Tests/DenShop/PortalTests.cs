using System;
using Game.Tests.Social;
using Game.Tests.World;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// The den portal from the start, online (SocialWorld: Alice, and Bob on a client of his own): Bob
    /// becomes a buddy, the portal is bought at the hub's furniture store and placed from the home
    /// editor; its button points it at Bob's den, and walking into it joins that den.
    /// </summary>
    public class PortalTests : IDisposable
    {
        readonly SocialWorld _world = new SocialWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void APortalPointedAtABuddysDenTakesThePlayerThereAndNotBefore()
        {
            _world.BobLogsIn();
            _world.Bob("ba", "Alice");
            UI_ConfirmBuddy confirm = null;
            Assert.True(_world.Wait(() => (confirm = AJPWWindowManager.GetWindow<UI_ConfirmBuddy>("UI_Popup_ConfirmBuddy")) != null && confirm.IsOpen));
            UICamera.Click(Array.Find(confirm.GetComponentsInChildren<Transform>(true), t => t.name == "btn_accept").gameObject);
            Assert.True(_world.Wait(() => _world.Buddies.IsBuddy("Bob")));

            GameObject.Find("Store_Furniture/EnterStore").GetComponentInChildren<UI_Btn_EnterStore>().BtnClicked();
            UI_ShopItem item = null;
            Assert.True(_world.Wait(() => (item = Array.Find(UnityEngine.Object.FindObjectsOfType<UI_ShopItem>(), i => i.purchasableDef.defID == "9505")) != null));
            item.BtnClicked_Item();
            Assert.True(_world.Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();
            Assert.True(_world.Wait(() => UserInfo.Me.User.denAccessories.Count == 1));

            UI_HUD.instance.BtnClicked_Den();
            Assert.True(_world.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld, 15000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            UI_DenItem listed = null;
            Assert.True(_world.Wait(() => (listed = UnityEngine.Object.FindObjectOfType<UI_DenItem>()) != null));
            listed.BtnClicked_Select();
            DenItem portal = null;
            Assert.True(_world.Wait(() => (portal = DenItemManager.denItem) != null && portal.portal != null));
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            UI_Touch button = null;
            Assert.True(_world.Wait(() => (button = portal.GetComponentInChildren<UI_Touch>()) != null));
            // The camera goes back behind the player.
            Player.RunSeconds(2f);

            // Walked into while it points nowhere: the player stays in his den, then steps back out.
            InteractiveTests.TapAt(portal.transform.position);
            Assert.True(_world.Wait(() => Vector3.Distance(Avatar_Local.instance.transform.position, portal.transform.position) < 1f));
            InteractiveTests.Tap(new Vector3(Screen.width / 2f, Screen.height / 2f));
            Assert.True(_world.Wait(() => Avatar_Local.instance.transform.position.z > portal.transform.position.z + 3f));
            Assert.True(RoomManager.instance.IsUsersDen);
            Assert.DoesNotContain(_world.Server.Received, r => r[0] == "Alice" && r[1] == "dj" && r[2] != "denAlice");

            // Its button, tapped where it shows, opens the portal window, which lists Bob; his row points the portal at his den.
            InteractiveTests.TapAt(button.transform.position);
            UI_Window_Portal window = null;
            Assert.True(_world.Wait(() => (window = AJPWWindowManager.GetWindow<UI_Window_Portal>("UI_Window_Portal")) != null && window.IsOpen));
            UI_Btn_PortalItem row = window.GetComponentInChildren<UI_Btn_PortalItem>();
            Assert.Equal("Bob", row.buddyInfo.UserName);
            row.OnClick();
            Assert.True(_world.Wait(() => portal.denAccessoryInfo.portalUsername == "Bob"));

            InteractiveTests.TapAt(portal.transform.position);
            Assert.True(_world.Wait(() => RoomManager.instance.CurrentRoomName == "denBob" && !RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 15000));
        }
    }

    /// <summary>
    /// Den hotspots from the start (offline): in my den, the hotspot button, the zone, the lamp's spot;
    /// the spot's store sells the lamp, which then stands on the spot; its tile takes it off and puts
    /// it back, and it stands there on the next visit.
    /// </summary>
    public class HotspotTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ALampBoughtForASpotStandsOnItComesOffWithItsTileAndIsThereOnTheNextVisit()
        {
            DenShopWorld.CloseTheLoginWindows();
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && HotSpotManager.instance != null && HotSpotManager.instance.isSetup, 3000));
            UI_HUD.instance.BtnClicked_HotSpotButton();
            UI_HotSpotZone zone = null;
            Assert.True(DenShopWorld.Wait(() => UI_Window_HotspotMode.instance != null && (zone = UnityEngine.Object.FindObjectOfType<UI_HotSpotZone>()) != null));
            zone.BtnClicked();
            UI_HotSpotLocation spotButton = null;
            Assert.True(DenShopWorld.Wait(() => (spotButton = UnityEngine.Object.FindObjectOfType<UI_HotSpotLocation>()) != null));
            spotButton.BtnClicked();
            HotSpotLocation spot = HotSpotManager.instance.currentHotSpotLocation;
            Assert.True(DenShopWorld.Wait(() => UI_Window_HotspotMode.instance != null && HotSpotManager.instance.currentHotSpotState == HotSpotManager.EHotSpotState.HOTSPOT_LOCATION));
            // While a spot is being dressed the avatar stays out of walking.
            Assert.Equal(ActorMoverState.HotSpot, Avatar_Local.instance.Mover.State);

            UI_Window_HotspotMode.instance.BtnClicked_Store();
            UI_ShopItem lamp = null;
            Assert.True(DenShopWorld.Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && (lamp = UnityEngine.Object.FindObjectOfType<UI_ShopItem>()) != null, 600));
            lamp.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();
            Assert.True(DenShopWorld.Wait(() => HotSpotManager.instance.hotSpotItems.Count == 1 && spot.spawnLocation.childCount == 1, 600));
            UI_Popup_StoreItem.instance.Close();
            UI_Shop.instance.Close();

            UI_HotSpotItem tile = null;
            Assert.True(DenShopWorld.Wait(() => (tile = UnityEngine.Object.FindObjectOfType<UI_HotSpotItem>()) != null && !tile.InvItem.loading));
            tile.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => HotSpotManager.instance.hotSpotItems.Count == 0 && spot.currentHotspotItemInfo == null));
            tile.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => HotSpotManager.instance.hotSpotItems.Count == 1 && spot.currentHotspotItemInfo != null));

            DenShopWorld.Relogin();
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && HotSpotManager.instance != null && HotSpotManager.instance.hotSpotItems.Count == 1, 3000));
            Assert.Equal("9504", HotSpotManager.instance.hotSpotItems[0].hotSpotItemInfo.def.defID);
        }
    }
}
