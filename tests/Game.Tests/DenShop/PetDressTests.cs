using System;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Pets: dress a pet (ipb buy, ipu wear, ipr recycle).</summary>
    public class PetDressTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void DressAPetWithPetClothing()
        {
            AvatarAccessoryDef bow = PetAccessoryChartData.GetDefWithDefID("9301");
            Assert.True(bow.isPetAccessory);
            PetClothingBuyMessage bought = null;
            CoreMessageManager.AddListener<PetClothingBuyMessage>("Network.ipb", m => bought = m);

            StoreManager.PurchaseItem(bow, "1", 0);

            Assert.True(DenShopWorld.Wait(() => bought != null));
            Assert.True(bought.Success);
            DenShopWorld.Relogin();
            Assert.Contains(UserInfo.Me.petClothing, i => i.invId == bought.InventoryID);

            PetClothingUseMessage used = null;
            CoreMessageManager.AddListener<PetClothingUseMessage>("Network.ipu", m => used = m);
            ClothingXtHandler.RequestPetClothingUse(new System.Collections.Generic.List<int> { bought.InventoryID }, new System.Collections.Generic.List<int>());
            Assert.True(DenShopWorld.Wait(() => used != null));
            Assert.True(used.Success);

            PetClothingRecycleMessage recycled = null;
            CoreMessageManager.AddListener<PetClothingRecycleMessage>("Network.ipr", m => recycled = m);
            ClothingXtHandler.RequestPetClothingRecycle(bought.InventoryID);
            Assert.True(DenShopWorld.Wait(() => recycled != null));
            Assert.DoesNotContain(UserInfo.Me.petClothing, i => i.invId == bought.InventoryID);
        }
    }
}
