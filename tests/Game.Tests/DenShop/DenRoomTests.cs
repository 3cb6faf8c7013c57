using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Den jobs outside customize mode: change room (dc), hotspot items (dob/dos), recycling den
    /// rooms, music and hotspot items (drr/dmr/dor), a showcase den visited from the map (dh/dhj).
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
        public void VisitAShowcaseDenFromTheMap()
        {
            DenShopWorld.CloseTheLoginWindows();
            DenShopWorld.VisitAShowcaseDen("Amber");
        }
    }
}

namespace Game.Tests.DenShop
{
    using Game.Tests.Screens;

    /// <summary>
    /// The home editor's tabs from the start (offline), with a chair bought at the hub's furniture store
    /// (its tile in the furniture list): a den room bought in the switch tab's den store and chosen from
    /// its list, then the first den room chosen again; a song bought in the music tab's store and played through the den's scene music, then
    /// stopped by the default tune, and chosen again: it plays again when the den is left and entered again.
    /// </summary>
    public class DenTabsTests : IDisposable
    {
        public DenTabsTests()
        {
            ScreenWorld.Boot();
            DenShopWorld.CloseTheLoginWindows();
            DenShopWorld.BuyTheChairAtTheHubsFurnitureStore();
            UI_Popup_StoreItem.instance.Close();
            UI_Shop.instance.Close();
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            // Open, with its furniture list built.
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen && UI_DenCustomize.instance.pageSystemInfo.initialized, 600));
        }

        public void Dispose() { ScreenWorld.Leave(); }

        /// <summary>Buys the store's first item with its popup's buy button, then closes the store.</summary>
        static void BuyTheFirstItem(Func<bool> inBought)
        {
            UI_ShopItem item = null;
            Assert.True(DenShopWorld.Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && (item = UnityEngine.Object.FindObjectOfType<UI_ShopItem>()) != null, 600));
            item.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();
            Assert.True(DenShopWorld.Wait(inBought));
            UI_Shop.instance.Close();
        }

        [Fact]
        public void BuyADenRoomInTheSwitchTabAndMoveIntoIt()
        {
            UI_DenCustomize.instance.BtnClicked_MenuSwitchDen();
            UI_Window_DenSelection rooms = ScreenWorld.WaitOpen<UI_Window_DenSelection>("UI_Window_DenSelection");
            Assert.True(DenShopWorld.Wait(() => rooms.pageSystemInfo.initialized, 600));
            // The account holds the first den room (9810, level 9800) it started in; the store sells Cozy Den (9811, level 9801).
            Assert.Equal("9810", Assert.Single(UserInfo.Me.User.denRooms).def.defID);
            rooms.BtnClicked_VisitDenStore();
            BuyTheFirstItem(() => UserInfo.Me.User.denRooms.Count == 2);

            ChooseFromTheSwitchList("9811", "9801");
            // The chair's tile waited, hidden, while no den stood between the two rooms.
            Assert.DoesNotContain(ScreenWorld.Logs, l => l.Contains("Exception"));
            Assert.True(UnityEngine.Object.FindObjectOfType<UI_DenItem>().gameObject.activeInHierarchy);

            // Back to the first room from the switch tab's list.
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen, 600));
            UI_DenCustomize.instance.BtnClicked_MenuSwitchDen();
            ChooseFromTheSwitchList("9810", "9800");
        }

        /// <summary>The den room's tile in the open switch list: its level loads.</summary>
        static void ChooseFromTheSwitchList(string inRoom, string inLevel)
        {
            UI_Btn_DenSelectItem room = null;
            Assert.True(DenShopWorld.Wait(() => (room = UnityEngine.Object.FindObjectsOfType<UI_Btn_DenSelectItem>().FirstOrDefault(b => b.GetComponentInChildren<UI_InventoryItem>() is UI_InventoryItem i && i.def.defID == inRoom)) != null, 600));
            room.BtnClicked_DenSelectedItem();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.CurrentLevelID == inLevel && !CoreLoadingManager.IsLoading, 3000));
        }

        [Fact]
        public void BuyASongInTheMusicTabAndPlayIt()
        {
            UI_DenCustomize.instance.BtnClicked_MenuDenMusic();
            UI_Window_DenMusic music = ScreenWorld.WaitOpen<UI_Window_DenMusic>("UI_Window_DenMusic");
            Assert.True(DenShopWorld.Wait(() => music.pageSystemInfo.initialized, 600));
            music.BtnClicked_BuyMusic();
            BuyTheFirstItem(() => UserInfo.Me.User.denAudio.Count == 1);

            UI_DenMusicItem song = null;
            Assert.True(DenShopWorld.Wait(() => (song = UnityEngine.Object.FindObjectsOfType<UI_DenMusicItem>().FirstOrDefault(i => i.denAudioInfo != null)) != null, 600));
            DenAudioSwitchMessage switched = null;
            CoreMessageManager.AddListener<DenAudioSwitchMessage>("Network.dms", m => switched = m);
            song.OnMusicClicked();

            Assert.True(DenShopWorld.Wait(() => switched != null));
            Assert.Equal(song.denAudioDef.defID, switched.AudioDefID);
            Assert.Equal(song.denAudioDef, SingletonManagerBase<DenItemManager>.instance.denAudio);
            // The den's scene music plays the song's clip in place of the den's own tune.
            Assert.True(DenShopWorld.Wait(() => PlayingClips().SequenceEqual(new[] { "Song" }), 600));

            // The default den tune (always listed) stops the song: the server answers "0", no music.
            switched = null;
            UnityEngine.Object.FindObjectsOfType<UI_DenMusicItem>().Single(i => i.denAudioDef.defID == "30209").OnMusicClicked();
            Assert.True(DenShopWorld.Wait(() => switched != null));
            Assert.Equal("0", switched.AudioDefID);
            Assert.True(DenShopWorld.Wait(() => PlayingClips().SequenceEqual(new[] { "DenMusicDefault" }), 600));

            // Chosen again, the song is the den's: it plays again when the den is left and entered again.
            UnityEngine.Object.FindObjectsOfType<UI_DenMusicItem>().Single(i => i.denAudioDef.defID != "30209").OnMusicClicked();
            Assert.True(DenShopWorld.Wait(() => PlayingClips().SequenceEqual(new[] { "Song" }), 600));
            music.Close();
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            Game.Tests.World.WorldMapTests.TravelByMap("1446");
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            Assert.True(DenShopWorld.Wait(() => UnityEngine.Object.FindObjectOfType<CoreSceneMusic>() != null && PlayingClips().SequenceEqual(new[] { "Song" }), 600));
        }

        /// <summary>The clips the den's scene music is playing.</summary>
        static string[] PlayingClips()
        {
            return UnityEngine.Object.FindObjectOfType<CoreSceneMusic>().GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
        }
    }
}
