using System;
using System.Linq;
using Game.Tests.Screens;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// The den jobs online, from the start (ScreenWorld.BootOnline: the server stand-in, logged in
    /// through the login menu): a chair bought at the hub's furniture store with the account's gems at
    /// the chart's price, placed in my den, there again after logging out and in (the stand-in's
    /// ds after the den join), then recycled from the recycle window for its value; a pet that follows
    /// again after a new login renamed to another pet's name; a showcase den whose owner has no account visited.
    /// </summary>
    public class OnlineShopTests : IDisposable
    {
        readonly GameServer _server = ScreenWorld.BootOnline("denowner");

        public void Dispose()
        {
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server.Dispose();
            ScreenWorld.Leave();
        }

        [Fact]
        public void BuyPlaceKeepAndRecycleADenItemOnTheServer()
        {
            Account account = _server.GetAccount("denowner");
            DenShopWorld.CloseTheLoginWindows();
            // The shipped chair 9501: 20 gems, recycled for 5.
            DenShopWorld.BuyTheChairAtTheHubsFurnitureStore();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == 80 && account.Gems == 80));

            DenItem chair = DenShopWorld.ChooseTheChairInTheHomeEditor();
            Vector3 placed = chair.transform.position;
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            Assert.True(DenShopWorld.Wait(() => _server.Received.Exists(r => r[0] == "denowner" && r[1] == "ds")));

            DenShopWorld.Relogin();
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && (chair = UnityEngine.Object.FindObjectOfType<DenItem>()) != null, 3000));
            Assert.Equal(placed.x, chair.transform.position.x, 1);
            Assert.Equal(placed.z, chair.transform.position.z, 1);

            UI_HUD.instance.BtnClicked_Mode_Customize();
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen, 600));
            UI_DenCustomize.instance.BtnClicked_RecycleDenItem();
            UI_Btn_RecycleItem listed = null;
            Assert.True(DenShopWorld.Wait(() => (listed = UnityEngine.Object.FindObjectOfType<UI_Btn_RecycleItem>()) != null, 600));
            listed.BtnClicked_Recycle();
            UI_Window_RecycleItem.instance.BtnClicked_RecycleBatch();
            UI_Window_RecycleItem.instance.BtnClicked_BatchRecycle_Confirm();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.denAccessories.Count == 0));
            Assert.True(DenShopWorld.Wait(() => account.Gems == 85));
        }

        [Fact]
        public void VisitAShowcaseDenWhoseOwnerHasNoAccount()
        {
            DenShopWorld.CloseTheLoginWindows();
            DenShopWorld.VisitAShowcaseDen("Birch");
        }

        [Fact]
        public void RenameAPetAfterALoginToAnotherPetsName()
        {
            DenShopWorld.CloseTheLoginWindows();
            // Two pets: one adopted in the den, another from the customiser's pets menu, named otherwise.
            DenShopWorld.AdoptAPetInTheDen().Close();
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            string first = UserInfo.Me.User.Pets[0].LocalizedName;
            UI_AvatarCustomizer customizer = DenShopWorld.OpenTheCustomisersPetMode();
            customizer.windowClothing.menuAvatarSwitch.BtnClicked_AddPet();
            DenShopWorld.AdoptInThePetShop(n => n != first);
            customizer.BtnClicked_Close();
            Assert.True(DenShopWorld.Wait(() => AJPWWindowManager.GetWindow("UI_Window_AvatarCustomize") == null, 600));

            // After a new login (another user id on the server) the second pet, chosen as the customiser closed,
            // follows; in the customiser's pet mode, its name button, the first pet's name.
            DenShopWorld.Relogin();
            PetInfo second = UserInfo.Me.User.Pets.Single(p => p.LocalizedName != first);
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.CurrentPetInfo == second && Avatar_Local.instance != null && Avatar_Local.instance.ActivePet != null, 600));
            customizer = DenShopWorld.OpenTheCustomisersPetMode();
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedPetAvatar != null && UI_AvatarViewer.instance.spawnedPetAvatar.petInfo.invId == second.invId, 600));
            customizer.GetComponentsInChildren<UI_AvatarName>().Single(n => n.type == UI_AvatarName.Type.PET).BtnClicked_ChangeAvatarName();
            UI_Window_PetShop_CreateName names = ScreenWorld.WaitOpen<UI_Window_PetShop_CreateName>("UI_Window_PetShop_CreateName");
            Assert.True(DenShopWorld.Wait(() => names.generatedName == second.LocalizedName, 600));
            DenShopWorld.PickAName(names, n => n == first);
            names.BtnClicked_Purchase();
            Assert.True(DenShopWorld.Wait(() => second.LocalizedName == first, 600));

            customizer.BtnClicked_Close();
            Assert.True(DenShopWorld.Wait(() => AJPWWindowManager.GetWindow("UI_Window_AvatarCustomize") == null, 600));
            DenShopWorld.Relogin();
            Assert.All(UserInfo.Me.User.Pets, p => Assert.Equal(first, p.LocalizedName));
        }
    }
}
