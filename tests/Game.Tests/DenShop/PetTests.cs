using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    using Game.Tests.Screens;

    /// <summary>
    /// Pets from the start (offline): the home editor's pets tab opens the pet shop, whose steps (the
    /// pet, its look, its name) end in the adoption; the pet and its price reach the player. The
    /// customiser's pets menu opens the same shop for another pet.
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

        [Fact]
        public void AdoptASecondPetFromTheCustomisersAnimalsMenu()
        {
            DenShopWorld.AdoptAPetInTheDen().Close();
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            UI_AvatarCustomizer customizer = DenShopWorld.OpenTheCustomisersPetMode();

            // The pets menu's add-pet button opens the pet store's shop; the adopted pet gets its tile there.
            customizer.windowClothing.menuAvatarSwitch.BtnClicked_AddPet();
            DenShopWorld.AdoptInThePetShop();
            DenShopWorld.PetTile(UserInfo.Me.User.Pets[1]);
        }
    }
}
