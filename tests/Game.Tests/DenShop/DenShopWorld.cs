using System;
using System.Linq;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// The running program for the den/shop jobs: booted as the start boots it (ScreenWorld.Boot),
    /// logged in offline through the login menu to the program's fake server and in the hub.
    /// </summary>
    public class DenShopWorld : IDisposable
    {
        public DenShopWorld() { ScreenWorld.Boot(); }

        public void Dispose() { ScreenWorld.Leave(); }

        /// <summary>Adopts a pet from the den's pets tab through the pet shop's steps; the pets tab stays open.</summary>
        public static UI_Window_DenPets AdoptAPetInTheDen()
        {
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            Assert.True(Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen && UI_DenCustomize.instance.pageSystemInfo.initialized, 600));
            UI_DenCustomize.instance.BtnClicked_MenuDenPets();
            UI_Window_DenPets pets = ScreenWorld.WaitOpen<UI_Window_DenPets>("UI_Window_DenPets");
            pets.BtnClicked_BuyPet();
            AdoptInThePetShop();
            return pets;
        }

        /// <summary>
        /// The opened pet shop's steps: the pet, its look, its name (the name barrels' random pick, or the
        /// first pick whose name inName accepts), adopted.
        /// </summary>
        public static void AdoptInThePetShop(Func<string, bool> inName = null)
        {
            int had = UserInfo.Me.User.Pets.Count;
            UI_Window_PetShop shop = ScreenWorld.WaitOpen<UI_Window_PetShop>("UI_Window_PetShop");
            Assert.True(Wait(() => shop.spawnedPetInfo != null, 600));
            shop.BtnClicked_Next();
            ScreenWorld.WaitOpen<UI_Window_PetShop_Customize>("UI_Window_PetShop_Customize").BtnClicked_Next();
            UI_Window_PetShop_CreateName naming = ScreenWorld.WaitOpen<UI_Window_PetShop_CreateName>("UI_Window_PetShop_CreateName");
            Assert.True(Wait(() => naming.nameGenerator.nameSelector02.localizedID != "-1", 600));
            if (inName != null) PickAName(naming, inName);
            naming.BtnClicked_Purchase();
            Assert.True(Wait(() => UserInfo.Me.User.Pets.Count == had + 1, 600));
        }

        /// <summary>Selects in the name window's two barrels the first two labels whose joined name inName accepts.</summary>
        public static void PickAName(UI_Window_PetShop_CreateName inNames, Func<string, bool> inName)
        {
            UI_SelectNameLabel[] firsts = inNames.nameGenerator.nameSelector01.grid.GetComponentsInChildren<UI_SelectNameLabel>();
            UI_SelectNameLabel[] seconds = inNames.nameGenerator.nameSelector02.grid.GetComponentsInChildren<UI_SelectNameLabel>();
            foreach (UI_SelectNameLabel first in firsts)
            {
                foreach (UI_SelectNameLabel second in seconds)
                {
                    if (!inName(first.name + second.name)) continue;
                    first.Select();
                    second.Select();
                    Assert.Equal(first.name + second.name, inNames.generatedName);
                    return;
                }
            }
            Assert.Fail("no such name in the barrels");
        }

        /// <summary>The HUD's switch button, the customiser's pet mode (the player has a pet).</summary>
        public static UI_AvatarCustomizer OpenTheCustomisersPetMode()
        {
            UI_HUD.instance.BtnClicked_SwitchAvatar();
            UI_AvatarCustomizer customizer = ScreenWorld.WaitOpen<UI_AvatarCustomizer>("UI_Window_AvatarCustomize");
            Assert.True(Wait(() => UI_AvatarViewer.instance.spawnedAvatar != null && customizer.windowClothing.menuAvatarSwitch.IsOpen
                && UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().Any(b => b.actorInfo is AvatarInfo), 600));
            customizer.BtnClicked_Mode_Pet();
            Assert.Equal(UI_AvatarCustomizer.Mode.Pet, customizer.CurrentMode);
            return customizer;
        }

        /// <summary>The pet's tile in the customiser's animals menu, once listed.</summary>
        public static UI_Btn_AvatarSelect PetTile(PetInfo inPet)
        {
            UI_Btn_AvatarSelect tile = null;
            Assert.True(Wait(() => (tile = UnityEngine.Object.FindObjectsOfType<UI_Btn_AvatarSelect>().FirstOrDefault(b => b.actorInfo is PetInfo && ((PetInfo)b.actorInfo).invId == inPet.invId)) != null, 600));
            return tile;
        }

        /// <summary>
        /// Adopts a pet in my den (the pets tab, the pet shop) and puts it in the den from its tile in the
        /// pets tab, then leaves the home editor (dda). Returns the adopted pet.
        /// </summary>
        public static PetInfo AdoptAPetAndPlaceItInTheDen()
        {
            UI_Window_DenPets pets = AdoptAPetInTheDen();
            PetInfo pet = UserInfo.Me.User.Pets[0];
            UI_DenPet tile = null;
            ScreenWorld.WaitOpen<UI_Window_DenPets>("UI_Window_DenPets");
            Assert.True(Wait(() => (tile = UnityEngine.Object.FindObjectOfType<UI_DenPet>()) != null, 600));
            tile.BtnClicked_Pet();
            Player.Run(30);
            pets.Close();
            UI_DenCustomize.instance.BtnClicked_Mode_CustomizeClose();
            Assert.True(Wait(() => SingletonManagerBase<DenItemManager>.instance.AssignedPetInvIds.Contains(pet.invId), 600));
            return pet;
        }

        /// <summary>
        /// Closes, as the player does, the windows the login queues in the hub (the journal, the daily
        /// spin and gifts), each of which closes the windows open before it: until none has come for two seconds.
        /// </summary>
        public static void CloseTheLoginWindows()
        {
            string[] ids = { "UI_Window_JamaaJournal", "UI_Window_DailySpin", "UI_Window_DailyGifts" };
            int quiet = 0;
            for (int frame = 0; frame < 1800 && quiet < 120; frame++)
            {
                FENSANOR.NGUI.AJPWWindow open = null;
                foreach (string id in ids)
                {
                    FENSANOR.NGUI.AJPWWindow window = AJPWWindowManager.GetWindow(id);
                    if (window != null && window.IsOpen) open = window;
                }
                quiet = open == null ? quiet + 1 : 0;
                if (open != null) open.Close();
                Player.Step();
                // Online the server's pushes come in real time.
                if (!NetworkManager.IsFakeServerMode) System.Threading.Thread.Sleep(3);
            }
        }

        /// <summary>The hub's furniture store through its entrance button, its first item, the item popup's Buy: the chair reaches the inventory.</summary>
        public static void BuyTheChairAtTheHubsFurnitureStore()
        {
            BuyTheFirstItemAt("Store_Furniture/EnterStore", () => UserInfo.Me.User.denAccessories.Count == 1);
        }

        /// <summary>A hub store through its entrance (the object's path), its first item (or inItem's tile), the item popup's Buy, until bought.</summary>
        public static void BuyTheFirstItemAt(string inEntrance, Func<bool> inBought, PurchasableDef inItem = null)
        {
            GameObject.Find(inEntrance).GetComponentInChildren<UI_Btn_EnterStore>().BtnClicked();
            UI_ShopItem tile = null;
            Assert.True(Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen
                && (tile = Array.Find(UnityEngine.Object.FindObjectsOfType<UI_ShopItem>(), i => inItem == null || i.purchasableDef == inItem)) != null, 600));
            tile.BtnClicked_Item();
            Assert.True(Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();
            Assert.True(Wait(inBought));
        }

        /// <summary>My den (the HUD's button), the home editor, the bought chair from its furniture list: the chair being placed.</summary>
        /// <summary>The customiser's clothing menu (of the mode it shows), its recycle button (a batch), the first item listed, recycle, confirm.</summary>
        public static void RecycleTheFirstClothingListed(UI_AvatarCustomizer inCustomizer)
        {
            inCustomizer.windowClothing.BtnCLicked_Clothing();
            inCustomizer.windowClothing.SetMenu();
            inCustomizer.windowClothing.BtnClicked_RecycleItem();
            UI_Btn_RecycleItem listed = null;
            Assert.True(Wait(() => UI_Window_RecycleItem.instance != null && (listed = UnityEngine.Object.FindObjectOfType<UI_Btn_RecycleItem>()) != null, 600));
            listed.BtnClicked_Recycle();
            UI_Window_RecycleItem.instance.BtnClicked_RecycleBatch();
            UI_Window_RecycleItem.instance.BtnClicked_BatchRecycle_Confirm();
        }

        public static DenItem ChooseTheChairInTheHomeEditor()
        {
            UI_HUD.instance.BtnClicked_Den();
            Assert.True(Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            UI_DenItem listed = null;
            Assert.True(Wait(() => (listed = UnityEngine.Object.FindObjectOfType<UI_DenItem>()) != null, 600));
            listed.BtnClicked_Select();
            DenItem chair = null;
            Assert.True(Wait(() => (chair = DenItemManager.denItem) != null && chair.touchable != null, 600));
            return chair;
        }

        /// <summary>
        /// The map's showcase dens button: the popup lists the chart's owners (friend, Amber, Birch); the
        /// owner's row takes the player into that den, where a showcase's three chairs stand.
        /// </summary>
        public static void VisitAShowcaseDen(string inOwner)
        {
            UI_HUD.instance.BtnClicked_OpenMap();
            ScreenWorld.WaitOpen<UI_Window_Map3D>("UI_Window_Map3D").BtnClicked_EpicDen();
            UI_Popup_EpicDens showcases = ScreenWorld.WaitOpen<UI_Popup_EpicDens>("UI_Popup_EpicDens");
            UI_Btn_EpicDenSelection[] rows = null;
            Assert.True(Wait(() => (rows = showcases.grid.GetComponentsInChildren<UI_Btn_EpicDenSelection>()).Length == 3, 600));
            Assert.Equal(new[] { "friend", "Amber", "Birch" }, rows.Select(r => r.uiLabel.text));
            rows.Single(r => r.uiLabel.text == inOwner).BtnClicked();
            Assert.True(Wait(() => RoomManager.instance.CurrentDenUserName == inOwner && RoomManager.instance.CurrentLevelID == "9800" && !CoreLoadingManager.IsLoading, 3000));
            Assert.False(RoomManager.instance.IsUsersDen);
            // The HUD names the den after its owner, whose profile the server finds.
            Assert.True(Wait(() => UI_HUD.instance.labelCurrentLevel.text == inOwner + "'s Den"));
            Assert.True(Wait(() => UnityEngine.Object.FindObjectsOfType<DenItem>().Length == 3, 600));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<DenItem>(), i => i.transform.position == new Vector3(0f, 0f, 10f) && i.denAccessoryInfo.def.defID == "9501");
        }

        /// <summary>Runs frames until the condition holds: offline the fake server answers on the next frame, online (the server stand-in) in real time.</summary>
        public static bool Wait(Func<bool> inCondition, int inFrames = 120)
        {
            return NetworkManager.IsFakeServerMode ? Player.RunUntil(inCondition, inFrames) : Network.ServerStandIn.RunUntil(inCondition, Math.Max(8000, inFrames * 20));
        }

        /// <summary>
        /// Logs out from the settings (Yes) and in again with the login menu's Skip (offline; online its
        /// Play, the saved account's token): the server's login brings back what it holds.
        /// </summary>
        public static void Relogin()
        {
            bool offline = NetworkManager.IsFakeServerMode;
            UI_HUD.instance.BtnClicked_Settings();
            ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_LogOut();
            ScreenWorld.Click(ScreenWorld.WaitOpen<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo"), "btn_yes");
            UI_Window_Account_Login login = null;
            Assert.True(Wait(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen && RoomManager.instance.CurrentLevelID == "1470", 3000));
            if (offline) login.BtnClicked_Skip(); else login.BtnClicked_PlayNow();
            Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && UI_HUD.instance != null, 3000));
        }
    }
}
