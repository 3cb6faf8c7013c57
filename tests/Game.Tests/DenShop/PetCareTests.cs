using System;
using System.Linq;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// A pet after its adoption, from the start (offline): put in the den from the pets tab, chosen in
    /// the customiser's pet mode (it follows the avatar), renamed from its name there (the same name is
    /// refused), and recycled from the pets tab's recycle window.
    /// </summary>
    public class PetCareTests : IDisposable
    {
        public PetCareTests()
        {
            ScreenWorld.Boot();
            DenShopWorld.CloseTheLoginWindows();
        }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void PutInTheDenSwitchRenameAndRecycleAnAdoptedPet()
        {
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen && UI_DenCustomize.instance.pageSystemInfo.initialized, 600));
            UI_DenCustomize.instance.BtnClicked_MenuDenPets();
            UI_Window_DenPets pets = ScreenWorld.WaitOpen<UI_Window_DenPets>("UI_Window_DenPets");
            pets.BtnClicked_BuyPet();
            UI_Window_PetShop shop = ScreenWorld.WaitOpen<UI_Window_PetShop>("UI_Window_PetShop");
            Assert.True(DenShopWorld.Wait(() => shop.spawnedPetInfo != null, 600));
            shop.BtnClicked_Next();
            ScreenWorld.WaitOpen<UI_Window_PetShop_Customize>("UI_Window_PetShop_Customize").BtnClicked_Next();
            UI_Window_PetShop_CreateName naming = ScreenWorld.WaitOpen<UI_Window_PetShop_CreateName>("UI_Window_PetShop_CreateName");
            Assert.True(DenShopWorld.Wait(() => naming.nameGenerator.nameSelector02.localizedID != "-1", 600));
            naming.BtnClicked_Purchase();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.Pets.Count == 1, 600));
            PetInfo pet = UserInfo.Me.User.Pets[0];
            int gems = UserInfo.Me.Gems;

            // In the den: the pet's tile in the pets tab, then leaving the home editor (dda).
            UI_DenPet tile = null;
            ScreenWorld.WaitOpen<UI_Window_DenPets>("UI_Window_DenPets");
            Assert.True(DenShopWorld.Wait(() => (tile = UnityEngine.Object.FindObjectOfType<UI_DenPet>()) != null, 600));
            tile.BtnClicked_Pet();
            Player.Run(30);
            pets.Close();
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            Assert.True(DenShopWorld.Wait(() => SingletonManagerBase<DenItemManager>.instance.AssignedPetInvIds.Contains(pet.invId), 600));

            // Switch: the customiser's pet mode, the pet's tile, close (az): the pet follows the avatar.
            UI_HUD.instance.BtnClicked_SwitchAvatar();
            UI_AvatarCustomizer customizer = ScreenWorld.WaitOpen<UI_AvatarCustomizer>("UI_Window_AvatarCustomize");
            // The animals menu is up with the avatars' tiles.
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedAvatar != null && customizer.windowClothing.menuAvatarSwitch.IsOpen
                && UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().Any(b => b.actorInfo is AvatarInfo), 600));
            customizer.BtnClicked_Mode_Pet();
            Assert.Equal(UI_AvatarCustomizer.Mode.Pet, customizer.CurrentMode);
            UI_Btn_AvatarSelect petTile = null;
            Assert.True(DenShopWorld.Wait(() => (petTile = UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().FirstOrDefault(b => b.actorInfo is PetInfo)) != null, 600));
            petTile.BtnClicked_AvatarButton();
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
    }
}
