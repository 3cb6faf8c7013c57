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
