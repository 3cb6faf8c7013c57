using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Items: what a buy puts in the inventory, the inventory at the next login, recycling (ir, ak).</summary>
    public class ItemTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void RecycleClothingGivesItsValueBackAndEmptiesTheSlot()
        {
            // The shipped hat: recycled for 2 gems.
            AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID("24201");
            ClothingBuyMessage bought = null;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => bought = m);
            StoreManager.PurchaseItem(hat, "1", 0);
            Assert.True(DenShopWorld.Wait(() => bought != null && bought.Success));
            DenShopWorld.Relogin();
            Assert.Contains(UserInfo.Me.avatarAccessories, i => i.invId == bought.InventoryID);
            int gems = UserInfo.Me.Gems;

            ClothingRecycleMessage recycled = null;
            CoreMessageManager.AddListener<ClothingRecycleMessage>("Network.ir", m => recycled = m);
            ClothingXtHandler.RecycleItem(bought.InventoryID);

            Assert.True(DenShopWorld.Wait(() => recycled != null));
            Assert.DoesNotContain(UserInfo.Me.avatarAccessories, i => i.invId == bought.InventoryID);
            Assert.Equal(gems + 2, UserInfo.Me.Gems);
        }

        [Fact]
        public void TheInventoryComesBackAtTheNextLogin()
        {
            int hat = -1, chair = -1, song = -1;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => hat = m.InventoryID);
            CoreMessageManager.AddListener<DenItemBuyMessage>("Network.dib", m => chair = m.InventoryID);
            CoreMessageManager.AddListener<DenAudioBuyMessage>("Network.dmb", m => song = m.InventoryID);
            StoreManager.PurchaseItem(AvatarAccessoryChartData.GetDefWithDefID("24201"), "1", 0);
            StoreManager.PurchaseItem(DenAccessoryChartData.GetDefWithDefID("9501"), "1", 0);
            StoreManager.PurchaseItem(DenAudioChartData.GetDefWithDefID("9601"), "1", -1);
            Assert.True(DenShopWorld.Wait(() => hat > 0 && chair > 0 && song > 0));

            DenShopWorld.Relogin();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.denAudio.Count > 0, 300));

            Assert.Contains(UserInfo.Me.avatarAccessories, i => i.invId == hat);
            Assert.Contains(UserInfo.Me.denAccessories, i => i.invId == chair);
            Assert.Contains(UserInfo.Me.denAudio, i => i.invId == song);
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
