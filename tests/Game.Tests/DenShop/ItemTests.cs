using System;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Items: what a buy puts in the inventory, recycling it for gems, and the inventory limit.</summary>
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
        public void AFullClothingInventoryTakesNoMore()
        {
            DenShopWorld.Chart<AvatarAccessoryDef, AvatarAccessoryChartData>(
                "DefID,Name,LocalizedName,Cost,CurrencyType,RecycleValue,BundleID\n9001,TestHat,-1,150,0,30,TestHat\n");
            AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID("9001");
            UserInfo.Me.MaxClothingItems = 1;
            Assert.True(UserInfo.Me.CanFitInInventory(hat));
            UserInfo.Me.AddItemToInventory(hat, 0, 1);
            Assert.False(UserInfo.Me.CanFitInInventory(hat));
        }
    }
}
