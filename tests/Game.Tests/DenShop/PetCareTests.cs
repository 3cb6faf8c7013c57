using System;
using System.Linq;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// A pet after its adoption, from the start (offline): put in the den from the pets tab, chosen in
    /// the customiser's pet mode (it follows the avatar, also after a new login), renamed from its name there (the same name is
    /// refused), and recycled from the pets tab's recycle window; dressed from the pet clothing store and
    /// the clothing recycled from the pet clothing menu.
    /// </summary>
    public class PetCareTests : IDisposable
    {
        public PetCareTests()
        {
            ScreenWorld.Boot();
            DenShopWorld.CloseTheLoginWindows();
        }

        public void Dispose() { ScreenWorld.Leave(); }

        /// <summary>The HUD's switch button: the animals menu up with the avatars' tiles, the customiser's pet mode, the pet's tile.</summary>
        static UI_AvatarCustomizer SwitchToThePet()
        {
            UI_AvatarCustomizer customizer = DenShopWorld.OpenTheCustomisersPetMode();
            DenShopWorld.PetTile(UserInfo.Me.User.Pets[0]).BtnClicked_AvatarButton();
            return customizer;
        }

        [Fact]
        public void PutInTheDenSwitchRenameAndRecycleAnAdoptedPet()
        {
            // In the den: the pet's tile in the pets tab, then leaving the home editor (dda).
            PetInfo pet = DenShopWorld.AdoptAPetAndPlaceItInTheDen();
            int gems = UserInfo.Me.Gems;

            // Switch: the customiser's pet mode, the pet's tile, close (az): the pet follows the avatar.
            UI_AvatarCustomizer customizer = SwitchToThePet();
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedPetAvatar != null, 600));

            // Rename from the pet's name: the same name is refused, another one is kept.
            UI_AvatarName petName = customizer.GetComponentsInChildren<UI_AvatarName>().Single(n => n.type == UI_AvatarName.Type.PET);
            petName.BtnClicked_ChangeAvatarName();
            UI_Window_PetShop_CreateName names = ScreenWorld.WaitOpen<UI_Window_PetShop_CreateName>("UI_Window_PetShop_CreateName");
            Assert.Equal(UI_Window_CreateAName.Mode.EDIT, names.mode);
            Assert.True(DenShopWorld.Wait(() => names.generatedName == pet.LocalizedName, 600));
            bool renamed = false;
            CoreMessageManager.AddListener<PetRenameMessage>("Network.prn", m => renamed = true);
            names.BtnClicked_Purchase();
            Player.Run(30);
            Assert.False(renamed);
            FENSANOR.NGUI.AJPWWindow sameName = ScreenWorld.WaitOpen<FENSANOR.NGUI.AJPWWindow>("UI_Popup_OK");
            Assert.Contains(sameName.GetComponentsInChildren<UILabel>(true), l => l.text == LocalizationChartData.GetString("36707"));
            sameName.Close();
            UI_SelectNameLabel other = names.nameGenerator.nameSelector02.grid.GetComponentsInChildren<UI_SelectNameLabel>().First(l => l.name != names.nameGenerator.nameSelector02.selectedName);
            other.Select();
            string newName = names.generatedName;
            names.BtnClicked_Purchase();
            Assert.True(DenShopWorld.Wait(() => pet.LocalizedName == newName, 600));

            customizer.BtnClicked_Close();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.CurrentPetInfo == pet && Avatar_Local.instance.ActivePet != null, 600));
            Actor_Pet follower = Avatar_Local.instance.ActivePet;
            Vector3 start = Avatar_Local.instance.transform.position;
            Input.SetMouse(new Vector3(200f, 150f, 0f), 0, true);
            Player.Run(2);
            Input.SetMouse(new Vector3(200f, 150f, 0f), 0, false);
            Assert.True(DenShopWorld.Wait(() => Vector3.Distance(Avatar_Local.instance.transform.position, start) > 3f, 600));
            Assert.True(DenShopWorld.Wait(() => Vector3.Distance(follower.transform.position, Avatar_Local.instance.transform.position) < 2.5f, 600));

            // After logging out and in from the settings, the chosen pet follows again.
            DenShopWorld.Relogin();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.CurrentPetInfo?.invId == pet.invId && Avatar_Local.instance != null && Avatar_Local.instance.ActivePet != null, 600));
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));

            // Recycle from the pets tab: No keeps the pet, Yes recycles it for its value.
            UI_HUD.instance.BtnClicked_Mode_Customize();
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen && UI_DenCustomize.instance.pageSystemInfo.initialized, 600));
            UI_DenCustomize.instance.BtnClicked_MenuDenPets();
            ScreenWorld.WaitOpen<UI_Window_DenPets>("UI_Window_DenPets").BtnClicked_RecyclePet();
            UI_Btn_RecycleItem listed = null;
            Assert.True(DenShopWorld.Wait(() => UI_Window_RecycleItem.instance != null && (listed = UnityEngine.Object.FindObjectOfType<UI_Btn_RecycleItem>()) != null, 600));
            listed.BtnClicked_Recycle();
            Player.Run(30);
            UI_Window_RecycleItem.instance.BtnClicked_Confirm_No();
            Player.Run(30);
            Assert.Single(UserInfo.Me.User.Pets);
            listed.BtnClicked_Recycle();
            Player.Run(30);
            UI_Window_RecycleItem.instance.BtnClicked_Confirm_Yes();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.Pets.Count == 0, 600));
            Assert.Equal(gems + PetChartData.GetDefWithDefID(pet.defID).RecycleValue, UserInfo.Me.Gems);
            Assert.Null(UserInfo.Me.User.CurrentPetInfo);
        }

        [Fact]
        public void DressThePetInTheCustomisersPetClothingStore()
        {
            DenShopWorld.AdoptAPetInTheDen().Close();
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            PetInfo pet = UserInfo.Me.User.Pets[0];
            AvatarAccessoryDef bow = PetAccessoryChartData.GetDefWithDefID("9301");
            int gems = UserInfo.Me.Gems;

            // The customiser's pet mode, the pet's tile, its clothing menu's shopping button: the pet clothing store.
            UI_AvatarCustomizer customizer = SwitchToThePet();
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedPetMesh != null, 600));
            customizer.windowClothing.BtnCLicked_Clothing();
            customizer.windowClothing.SetMenu();
            customizer.windowClothing.BtnClicked_GoShopping();
            UI_ShopItem item = null;
            Assert.True(DenShopWorld.Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && (item = UnityEngine.Object.FindObjectOfType<UI_ShopItem>()) != null, 600));
            item.BtnClicked_Item();
            Assert.True(DenShopWorld.Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();

            // Bought and put on the pet; once the customiser closes (az) the pet that follows wears it.
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.petClothing.Count == 1, 600));
            Assert.Equal(gems - bow.GetCost(), UserInfo.Me.Gems);
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.EquippedAccessories.Any(c => c.def == bow), 600));
            UI_Popup_StoreItem.instance.Close();
            UI_Shop.instance.Close();
            customizer.BtnClicked_Close();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.CurrentPetInfo == pet && Avatar_Local.instance.ActivePet != null, 600));
            Assert.Contains(pet.EquippedAccessories, c => c.def == bow);
            Assert.Contains(Avatar_Local.instance.ActivePet.info.EquippedAccessories, c => c.def == bow);

            // Recycled from the pet clothing menu's recycle button (a batch): the bow's gems come back.
            gems = UserInfo.Me.Gems;
            UI_HUD.instance.BtnClicked_SwitchAvatar();
            customizer = ScreenWorld.WaitOpen<UI_AvatarCustomizer>("UI_Window_AvatarCustomize");
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedAvatar != null && customizer.windowClothing.menuAvatarSwitch.IsOpen, 600));
            customizer.BtnClicked_Mode_Pet();
            DenShopWorld.RecycleTheFirstClothingListed(customizer);
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.petClothing.Count == 0, 600));
            Assert.Equal(gems + bow.RecycleValue, UserInfo.Me.Gems);
        }
    }
}
