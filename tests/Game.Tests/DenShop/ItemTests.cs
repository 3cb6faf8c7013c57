using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Items: what a buy puts in the inventory, the inventory at the next login, recycling (ir, ak), the inventory size and the membership gate.</summary>
    public class ItemTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void RecycleClothingGivesItsValueBackAndEmptiesTheSlot()
        {
            DenShopWorld.Chart<AvatarAccessoryDef, AvatarAccessoryChartData>(
                "DefID,Name,LocalizedName,Cost,CurrencyType,RecycleValue,BundleID\n9001,TestHat,-1,150,0,30,TestHat\n");
            AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID("9001");
            ClothingBuyMessage bought = null;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => bought = m);
            StoreManager.PurchaseItem(hat, "1", 0);
            Assert.True(DenShopWorld.Wait(() => bought != null && bought.Success));
            // What the store item popup does with a successful buy.
            UserInfo.Me.AddItemToInventory(hat, 0, bought.InventoryID);
            Assert.Contains(UserInfo.Me.avatarAccessories, i => i.invId == bought.InventoryID);
            int gems = UserInfo.Me.Gems;

            ClothingRecycleMessage recycled = null;
            CoreMessageManager.AddListener<ClothingRecycleMessage>("Network.ir", m => recycled = m);
            ClothingXtHandler.RecycleItem(bought.InventoryID);

            Assert.True(DenShopWorld.Wait(() => recycled != null));
            Assert.DoesNotContain(UserInfo.Me.avatarAccessories, i => i.invId == bought.InventoryID);
            Assert.Equal(gems + 30, UserInfo.Me.Gems);
        }

        [Fact]
        public void TheInventoryComesBackAtTheNextLogin()
        {
            DenShopWorld.Chart<AvatarAccessoryDef, AvatarAccessoryChartData>(
                "DefID,Name,LocalizedName,Cost,CurrencyType,RecycleValue,BundleID\n9001,TestHat,-1,150,0,30,TestHat\n");
            DenShopWorld.Chart<DenAudioDef, DenAudioChartData>(
                "DefID,Name,LocalizedName,Cost,CurrencyType,RecycleValue,BundleID\n9601,TestSong,-1,30,0,5,TestSong\n");
            int hat = -1, chair = -1, song = -1;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => hat = m.InventoryID);
            CoreMessageManager.AddListener<DenItemBuyMessage>("Network.dib", m => chair = m.InventoryID);
            CoreMessageManager.AddListener<DenAudioBuyMessage>("Network.dmb", m => song = m.InventoryID);
            StoreManager.PurchaseItem(AvatarAccessoryChartData.GetDefWithDefID("9001"), "1", 0);
            StoreManager.PurchaseItem(DenAccessoryChartData.GetDefWithDefID("9501"), "1", 0);
            StoreManager.PurchaseItem(DenAudioChartData.GetDefWithDefID("9601"), "1", -1);
            Assert.True(DenShopWorld.Wait(() => hat > 0 && chair > 0 && song > 0));

            NetworkManager.Disconnect(DisconnectReason.Manual);
            Player.RunSeconds(1);
            UserInfo.Clear();
            bool loggedIn = false;
            CoreMessageManager.AddListener("OnLogin", m => loggedIn = true);
            NetworkManager.LoginToFakeServer();
            Assert.True(DenShopWorld.Wait(() => loggedIn && UserInfo.Me.denAudio.Count > 0, 300));

            Assert.Contains(UserInfo.Me.avatarAccessories, i => i.invId == hat);
            Assert.Contains(UserInfo.Me.denAccessories, i => i.invId == chair);
            Assert.Contains(UserInfo.Me.denAudio, i => i.invId == song);
        }

        [Fact]
        public void TheServersInventorySizeBoundsWhatFitsAndMembersOnlyItemsStayLocked()
        {
            DenShopWorld.Chart<AvatarAccessoryDef, AvatarAccessoryChartData>(
                "DefID,Name,LocalizedName,Cost,CurrencyType,RecycleValue,BundleID,MembersOnly\n9001,TestHat,-1,150,0,30,TestHat,0\n9003,MemberHat,-1,10,0,1,MemberHat,1\n");
            AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID("9001");
            new GameObject("shop").AddComponent<ShopManager>();
            Player.Run(3);
            // The server's new size for the clothing inventory ($is), as XtRouter hands it on.
            CoreMessageManager.SendMessage<InventorySizeMessage>("Network.$is", new InventorySizeMessage(new[] { "$is", "-1", ((int)InventoryType.AvatarAccessory).ToString(), "1" }));
            Assert.Equal(1, UserInfo.Me.MaxClothingItems);
            Assert.True(UserInfo.Me.CanPurchase(hat));
            UserInfo.Me.AddItemToInventory(hat, 0, 1);
            Assert.False(UserInfo.Me.CanFitInInventory(hat));
            Assert.False(UserInfo.Me.CanPurchase(hat));

            UserInfo.Me.MaxClothingItems = 100;
            Assert.False(UserInfo.Me.User.isMember);
            Assert.False(UserInfo.Me.CanPurchase(AvatarAccessoryChartData.GetDefWithDefID("9003")));
        }

        [Fact]
        public void RecycleAnAvatar()
        {
            AvatarBuyMessage bought = null;
            CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", m => bought = m);
            AvatarXtHandler.RequestAvatarAdd("2", "-1", "-1", "-1");
            Assert.True(DenShopWorld.Wait(() => bought != null && bought.Success));
            int invId = bought.AvatarInfo.invId;
            Assert.Contains(UserInfo.Me.AvatarList, a => a.invId == invId);

            AvatarKillMessage killed = null;
            CoreMessageManager.AddListener<AvatarKillMessage>("Network.ak", m => killed = m);
            AvatarXtHandler.RequestAvatarRecycle(invId);

            Assert.True(DenShopWorld.Wait(() => killed != null));
            Assert.DoesNotContain(UserInfo.Me.AvatarList, a => a.invId == invId);
            Assert.NotEmpty(UserInfo.Me.AvatarList);
        }
    }
}
