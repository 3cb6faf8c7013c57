using System;
using System.Linq;
using UnityEngine;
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

namespace Game.Tests.DenShop
{
    using Game.Tests.Screens;

    /// <summary>
    /// Pets from the start (offline): the home editor's pets tab opens the pet shop, whose steps (the
    /// pet, its look, its name) end in the adoption; the pet and its price reach the player.
    /// </summary>
    public class PetShopTests : IDisposable
    {
        public PetShopTests()
        {
            ScreenWorld.Boot();
            DenShopWorld.CloseTheLoginWindows();
        }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void AdoptAPetFromTheDensPetsTab()
        {
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            int gems = UserInfo.Me.Gems;
            UI_HUD.instance.BtnClicked_Mode_Customize();
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen, 600));
            UI_DenCustomize.instance.BtnClicked_MenuDenPets();
            ScreenWorld.WaitOpen<UI_Window_DenPets>("UI_Window_DenPets").BtnClicked_BuyPet();

            UI_Window_PetShop shop = ScreenWorld.WaitOpen<UI_Window_PetShop>("UI_Window_PetShop");
            Assert.True(DenShopWorld.Wait(() => shop.spawnedPetInfo != null, 600));
            string adopted = shop.spawnedPetInfo.defID;
            shop.BtnClicked_Next();
            // The look step: the body wheel opened, a tap on its second colour colours the shop's pet.
            UI_Window_PetShop_Customize look = ScreenWorld.WaitOpen<UI_Window_PetShop_Customize>("UI_Window_PetShop_Customize");
            Transform colours = look.colorWheel_Color1.RingMenu.ItemGroup;
            Assert.True(DenShopWorld.Wait(() => colours.childCount > 1, 600));
            string before = shop.spawnedPetInfo.colorBody1DefID;
            UICamera.Click(look.colorWheel_Color1.RingMenu.OpenButton.gameObject);
            Assert.True(DenShopWorld.Wait(() => colours.gameObject.activeInHierarchy));
            UICamera.Click(colours.GetChild(1).gameObject);
            string colour = shop.spawnedPetInfo.colorBody1DefID;
            Assert.NotEqual(before, colour);
            look.BtnClicked_Next();
            ScreenWorld.WaitOpen<UI_Window_PetShop_CreateName>("UI_Window_PetShop_CreateName").BtnClicked_Purchase();

            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.Pets.Count == 1, 600));
            Assert.Equal(adopted, UserInfo.Me.User.Pets[0].defID);
            Assert.Equal(colour, UserInfo.Me.User.Pets[0].colorBody1DefID);
            Assert.Equal(gems - PetChartData.GetDefWithDefID(adopted).cost, UserInfo.Me.Gems);
        }
    }
}
