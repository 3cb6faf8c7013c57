using System;
using System.Linq;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Pets: adopt in the pet shop, rename, switch, and recycle.</summary>
    public class PetTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void AdoptRenameSwitchAndRecycleAPet()
        {
            AvatarDef bunnyDef = PetChartData.GetDefWithDefID("9201");
            Assert.True(bunnyDef.isPet);
            int gems = UserInfo.Me.Gems;

            // Adopt: the pet shop's purchase button.
            PetBuyMessage adopted = null;
            CoreMessageManager.AddListener<PetBuyMessage>("Network.pb", m => adopted = m);
            // The look chosen in the pet shop's customize window.
            PetInfo look = PetInfo.CreateDefault(bunnyDef);
            look.colorBody1DefID = "21";
            look.colorBody2DefID = "22";
            look.colorEyeDefID = "23";
            look.eyeDefID = "24";
            StoreManager.PurchaseItem(bunnyDef, "1", -1, null, StoreManager.EStoreType.PET, look, "11", "12");
            Assert.True(DenShopWorld.Wait(() => adopted != null));
            Assert.True(adopted.Success);
            PetInfo pet = adopted.PetInfo;
            Assert.Same(pet, UserInfo.Me.User.Pets.Single());
            Assert.Equal("9201", pet.defID);
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems - bunnyDef.cost));

            // Rename with two name parts.
            PetRenameMessage renamed = null;
            CoreMessageManager.AddListener<PetRenameMessage>("Network.prn", m => renamed = m);
            PetXtHandler.RequestPetRename(pet.invId, "13", "14");
            Assert.True(DenShopWorld.Wait(() => renamed != null));
            Assert.True(renamed.Success);
            Assert.Equal(GameDataCore.PetNameUtils.GetLocalizedName("13|14"), pet.LocalizedName);

            // Switch to it.
            PetSwitchMessage switched = null;
            CoreMessageManager.AddListener<PetSwitchMessage>("Network.ps", m => switched = m);
            PetXtHandler.SwitchPet(pet.invId);
            Assert.True(DenShopWorld.Wait(() => switched != null));
            Assert.True(switched.Success);

            // Recycle it.
            PetRecycleMessage recycled = null;
            CoreMessageManager.AddListener<PetRecycleMessage>("Network.pr", m => recycled = m);
            PetXtHandler.RecyclePet(pet.invId);
            Assert.True(DenShopWorld.Wait(() => recycled != null));
            Assert.True(recycled.Success);
            Assert.Empty(UserInfo.Me.User.Pets);
            Assert.Equal(gems - bunnyDef.cost + bunnyDef.RecycleValue, recycled.CurrencyBalance);
        }
    }
}
