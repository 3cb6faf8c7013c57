using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// The running program for the den/shop jobs: the managers the start makes, logged in offline
    /// to the program's fake server (a fresh local account with FakeServerManager.STARTING_GEMS
    /// gems).
    /// </summary>
    public class DenShopWorld : IDisposable
    {
        public DenShopWorld()
        {
            Player.Reset();
            CoreMessageManager.ClearListeners();
            PlayerPrefs.DeleteAll();
            UserInfo.Clear();

            var go = new GameObject("managers");
            go.AddComponent<GlobalSettingsManager>();
            go.AddComponent<NetworkManager>();
            go.AddComponent<RealServerManager>();
            go.AddComponent<FakeServerManager>();
            go.AddComponent<RoomManager>();
            go.AddComponent<AJPWWindowManager>();
            go.AddComponent<StoreManager>();
            Player.Run(3);

            bool loggedIn = false;
            CoreMessageManager.AddListener("OnLogin", m => loggedIn = m.GetParam<LoginStatus>("status") == LoginStatus.Success);
            NetworkManager.LoginToFakeServer();
            Assert.True(Player.RunUntil(() => loggedIn, 300));
        }

        public void Dispose()
        {
            NetworkManager.Disconnect(DisconnectReason.Manual);
            PlayerPrefs.DeleteAll();
        }

        /// <summary>Runs frames until the condition holds (the fake server answers on the next frame).</summary>
        /// <summary>
        /// Adopts a pet (pb) and places it in the den as the den pets window does: a den item holding
        /// the pet, put in while the den is being customised. Returns the adopted pet.
        /// </summary>
        public static PetInfo AdoptAPetAndPlaceItInTheDen()
        {
            PetBuyMessage adopted = null;
            CoreMessageManager.AddListener<PetBuyMessage>("Network.pb", m => adopted = m);
            AvatarDef bunny = PetChartData.GetDefWithDefID("9201");
            PetInfo look = PetInfo.CreateDefault(bunny);
            look.colorBody1DefID = look.colorBody2DefID = look.colorEyeDefID = look.eyeDefID = "21";
            StoreManager.PurchaseItem(bunny, "1", -1, null, StoreManager.EStoreType.PET, look, "11", "12");
            Assert.True(Wait(() => adopted != null && adopted.Success));

            DenItem petItem = new GameObject("pet").AddComponent<DenItem>();
            petItem.SetInfo(adopted.PetInfo);
            SingletonManagerBase<DenManager>.instance.CustomizeDen(true);
            SingletonManagerBase<DenItemManager>.instance.ModifyDenState(null, petItem, true, false);
            SingletonManagerBase<DenManager>.instance.CustomizeDen(false);
            return adopted.PetInfo;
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
            }
        }

        /// <summary>The hub's furniture store through its entrance button, its first item, the item popup's Buy: the chair reaches the inventory.</summary>
        public static void BuyTheChairAtTheHubsFurnitureStore()
        {
            GameObject.Find("Store_Furniture/EnterStore").GetComponentInChildren<UI_Btn_EnterStore>().BtnClicked();
            Assert.True(Wait(() => UI_Shop.instance != null && UI_Shop.instance.IsOpen && UnityEngine.Object.FindObjectOfType<UI_ShopItem>() != null, 600));
            UnityEngine.Object.FindObjectOfType<UI_ShopItem>().BtnClicked_Item();
            Assert.True(Wait(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
            UI_Popup_StoreItem.instance.BtnClicked_Buy();
            Assert.True(Wait(() => UserInfo.Me.User.denAccessories.Count == 1));
        }

        public static bool Wait(Func<bool> inCondition, int inFrames = 120)
        {
            return Player.RunUntil(inCondition, inFrames);
        }

        /// <summary>
        /// Logs out and in again: the fake server's login brings back what it holds (a buy made
        /// outside the store popup reaches the inventory so).
        /// </summary>
        public static void Relogin()
        {
            NetworkManager.Disconnect(DisconnectReason.Manual);
            Player.RunSeconds(1);
            UserInfo.Clear();
            bool loggedIn = false;
            CoreMessageManager.AddListener("OnLogin", m => loggedIn = true);
            NetworkManager.LoginToFakeServer();
            Assert.True(Wait(() => loggedIn, 300));
            Player.Run(10);
        }
    }
}
