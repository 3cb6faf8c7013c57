using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Network;
using GameServerStandIn;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
    /// <summary>
    /// Clothing worn and outfits saved (the shipped hat 24201 and scarf 24202), from the start's hub
    /// through the program's own calls to the offline server: bought at the hub's clothing store,
    /// which wears what it sold (iu), what the outfits window's add and delete buttons send
    /// (ioa, ior), and both coming back at the next login.
    /// </summary>
    public class OutfitTests : IDisposable
    {
        internal const string Hat = "24201", Scarf = "24202";

        public OutfitTests() { ScreenWorld.Boot(); }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void WornClothingAndASavedOutfitComeBackAtTheNextLogin()
        {
            Assert.True(Player.RunUntil(() => UserInfo.Me.AvatarList.Count > 0, 120));
            // Both bought at the hub's clothing store and worn (the store's request after a buy), then the hat off again.
            AvatarInfo avatar = UserInfo.Me.AvatarList[0];
            int hat = BuyAndWearAtTheClothingStore(Hat), scarf = BuyAndWearAtTheClothingStore(Scarf);
            Assert.True(Player.RunUntil(() => avatar.IsEquipped(hat) && avatar.IsEquipped(scarf), 120));
            // The outfits window's add button saves what the avatar wears; a second outfit is deleted.
            UserInfo.Me.AddOutfit(new[] { hat, scarf }, true);
            UserInfo.Me.AddOutfit(new[] { scarf }, true);
            UserInfo.Me.RemoveOutfit(1, true);
            ClothingXtHandler.RequestUseItems(new List<int>(), new List<int> { hat });
            Assert.True(Player.RunUntil(() => !avatar.IsEquipped(hat), 120));

            NetworkManager.Disconnect(DisconnectReason.Manual);
            Player.RunSeconds(1);
            UserInfo.Clear();
            NetworkManager.LoginToFakeServer();
            Assert.True(Player.RunUntil(() => UserInfo.Me.OutfitCount > 0 && UserInfo.Me.AvatarList.Count > 0 && UserInfo.Me.AvatarList[0].IsEquipped(scarf), 300));
            Assert.False(UserInfo.Me.AvatarList[0].IsEquipped(hat));
            Assert.Equal(1, UserInfo.Me.OutfitCount);
            Assert.Equal(new[] { hat, scarf }, UserInfo.Me.GetOutfit(0));
        }

        /// <summary>The hub's clothing store, the item's tile and its popup's Buy: bought and, as the store does after a buy, worn; the store closed. Its inventory id.</summary>
        internal static int BuyAndWearAtTheClothingStore(string inItem)
        {
            AvatarAccessoryDef def = AvatarAccessoryChartData.GetDefWithDefID(inItem);
            ClothingInfo bought = null;
            DenShop.DenShopWorld.BuyTheFirstItemAt("Store_Clothing/EnterClothingStore",
                () => (bought = UserInfo.Me.avatarAccessories.Find(i => i.def == def)) != null && UserInfo.Me.CurrentAvInfo.IsEquipped(bought.invId), def);
            // The item popup and the store closed (their close buttons).
            UI_Popup_StoreItem.instance.Close();
            UI_Shop.instance.Close();
            Assert.True(DenShop.DenShopWorld.Wait(() => UI_Shop.instance == null || !UI_Shop.instance.IsOpenOrOpening, 600));
            return bought.invId;
        }
    }

    /// <summary>
    /// The same through the server stand-in: a hat bought at the hub's clothing store (ib), worn (iu), saved in an
    /// outfit (ioa), and both sent back after the avatar data of the next login (ii, iol).
    /// </summary>
    public class OnlineOutfitTests : IDisposable
    {
        readonly GameServer _server = ScreenWorld.BootOnline("dresser");

        public void Dispose()
        {
            AssetBundle.assetResolver = null;
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server.Dispose();
        }

        void LogIn()
        {
            bool loggedIn = false;
            CoreMessageManager.AddListener("OnLogin", m => loggedIn = m.GetParam<LoginStatus>("status") == LoginStatus.Success);
            NetworkManager.Login("dresser", "secret");
            Assert.True(ServerStandIn.RunUntil(() => loggedIn && UserInfo.Me.AvatarList.Count > 0));
        }

        [Fact]
        public void ClothingBoughtWornAndSavedInAnOutfitComesBackAtTheNextLogin()
        {
            int hat = OutfitTests.BuyAndWearAtTheClothingStore(OutfitTests.Hat);
            Assert.True(ServerStandIn.RunUntil(() => _server.Received.Exists(r => r[1] == "ib") && _server.Received.Exists(r => r[1] == "iu")));
            UserInfo.Me.AddOutfit(new[] { hat }, true);
            Assert.True(ServerStandIn.RunUntil(() => _server.Received.Exists(r => r[1] == "ioa")));

            RealServerManager.instance.Disconnect();
            Assert.True(ServerStandIn.RunUntil(() => !NetworkManager.IsConnected));
            UserInfo.Clear();
            LogIn();
            Assert.True(ServerStandIn.RunUntil(() => UserInfo.Me.OutfitCount > 0 && UserInfo.Me.AvatarList[0].IsEquipped(hat)));
            Assert.Equal(new[] { hat }, UserInfo.Me.GetOutfit(0));
        }
    }

    /// <summary>
    /// The clothes windows of the started program in the hub: the avatar customiser from the HUD's
    /// button with its outfits menu, its animals menu from the switch button, and the fitting room
    /// from a shop slot's item popup.
    /// </summary>
    public class ClothesWindowTests : IDisposable
    {
        public ClothesWindowTests() { ScreenWorld.Boot(); }

        public void Dispose()
        {
            ScreenWorld.Leave();
        }

        [Fact]
        public void TheHudButtonOpensTheCustomiserAndClosingItSavesTheNewLook()
        {
            AvatarInfo mine = UserInfo.Me.CurrentAvInfo;
            UI_HUD.instance.BtnClicked_CustomizeAvatar();
            Assert.True(Player.RunUntil(() => UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.IsOpen
                && UI_AvatarViewer.instance.finishedSpawning, 600));
            // The viewer shows a copy: edits stay off the avatar until the window closes.
            Assert.Equal(mine.invId, UI_AvatarCustomizer.instance.avatarInfo.invId);
            Assert.NotSame(mine, UI_AvatarCustomizer.instance.avatarInfo);
            UI_AvatarCustomizer.instance.SetBodyColor1(ColorChartData.GetDefWithDefID("3004"));
            Assert.NotEqual("3004", mine.colorBody1DefID);

            UI_AvatarCustomizer.instance.BtnClicked_Close();
            Assert.True(Player.RunUntil(() => PlayerPrefs.GetString(FakeServerManager.SAVE_KEY, "").Contains("\"c1\":\"3004\""), 300));
        }

        [Fact]
        public void TheHudsSwitchButtonListsTheAvatarsWithTheCurrentOneMarked()
        {
            int mine = UserInfo.Me.CurrentAvInfo.invId;
            UI_HUD.instance.BtnClicked_SwitchAvatar();
            UI_Btn_AvatarSelect tile = null;
            Assert.True(Player.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().FirstOrDefault(b => b.actorInfo is AvatarInfo a && a.invId == mine)) != null, 600));
            Assert.True(tile.groupIsCurrent.activeSelf);
        }

        [Fact]
        public void TheOutfitsMenuSavesWhatTheAvatarWears()
        {
            int bought = OutfitTests.BuyAndWearAtTheClothingStore(OutfitTests.Hat);

            UI_HUD.instance.BtnClicked_CustomizeAvatar();
            Assert.True(Player.RunUntil(() => UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.IsOpen
                && UI_AvatarViewer.instance.finishedSpawning, 600));
            UI_Window_AvatarClothing clothing = UI_AvatarCustomizer.instance.windowClothing;
            // The wardrobe's cell for the hat shows its kind's icon.
            UI_AvatarAccessoryItem hatCell = null;
            Assert.True(Player.RunUntil(() => (hatCell = clothing.GetComponentsInChildren<UI_AvatarAccessoryItem>().FirstOrDefault(c => c.AccessoryInfo.invId == bought)) != null && hatCell.icon.mainTexture != null, 120));
            clothing.BtnClicked_Outfits();
            Assert.True(Player.RunUntil(() => clothing.menuAvatarOutfits.IsOpen, 60));
            UI_Btn_Outfit add = clothing.menuAvatarOutfits.table.GetComponentsInChildren<UI_Btn_Outfit>(true)[0];
            Assert.Equal(UI_Btn_Outfit.MODE.add, add.mode);
            add.BtnClicked_Outfit();

            Assert.Equal(new[] { bought }, UserInfo.Me.GetOutfit(0));
            Assert.True(Player.RunUntil(() => PlayerPrefs.GetString(FakeServerManager.SAVE_KEY, "").Contains("\"outfits\":[\"" + bought + "\"]"), 60));
        }

        [Fact]
        public void TryingAShopItemOnShowsItOnACopyOfTheAvatarOnly()
        {
            AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID(OutfitTests.Hat);
            // The hub's clothing store: its entrance, then its hat's tile.
            GameObject.Find("Store_Clothing/EnterClothingStore").GetComponentInChildren<UI_Btn_EnterStore>().BtnClicked();
            UI_ShopItem tile = null;
            Assert.True(Player.RunUntil(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen
                && (tile = UnityEngine.Object.FindObjectsOfType<UI_ShopItem>().FirstOrDefault(i => i.purchasableDef == hat)) != null, 600));
            tile.BtnClicked_Item();
            Assert.True(Player.RunUntil(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));

            UI_Popup_StoreItem.instance.BtnClicked_TryOn();
            Assert.True(Player.RunUntil(() => UI_Window_FittingRoom.instance != null && UI_Window_FittingRoom.instance.IsOpen
                && UI_Window_FittingRoom.instance.spawnedMesh.GetAttachedAccessoryOnAttachPoint(hat.attachPoint) != null, 600));
            UI_Window_FittingRoom room = UI_Window_FittingRoom.instance;
            Assert.NotSame(Avatar_Local.instance, room.spawnedAvatar);
            Assert.NotSame(Avatar_Local.instance.info, room.spawnedAvatar.info);
            Assert.Equal(Avatar_Local.instance.info.Def, room.spawnedAvatar.info.Def);
            Assert.Null(Avatar_Local.instance.Mesh.GetAttachedAccessoryOnAttachPoint(hat.attachPoint));
            Assert.Empty(UserInfo.Me.User.avatarAccessories);
        }

        [Fact]
        public void TheSwitchMenuInAvatarModeCountsTheAvatars()
        {
            UI_HUD.instance.BtnClicked_SwitchAvatar();
            UI_Window_AnimalSwitch menu = null;
            Assert.True(Player.RunUntil(() => (menu = UI_Window_AnimalSwitch.instance) != null && menu.IsOpen, 600));
            // The avatars' count, not the pets'.
            Assert.Equal(UserInfo.Me.User.AvatarList.Count + "/" + UserInfo.Me.User.MaxAvatars, menu.labelInventoryCount.text);
        }
    }
}
