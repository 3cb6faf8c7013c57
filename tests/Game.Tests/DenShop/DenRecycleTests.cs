using System;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>
    /// Den from the start (offline): a chair bought at the hub's furniture store, chosen in the recycle
    /// window that the home editor opens, and recycled: its gems come back and the chair is gone.
    /// </summary>
    public class DenRecycleTests : IDisposable
    {
        public DenRecycleTests() { ScreenWorld.Boot(); }

        public void Dispose() { ScreenWorld.Leave(); }

        [Fact]
        public void RecycleABoughtChairThroughTheRecycleWindow()
        {
            DenShopWorld.BuyTheChairAtTheHubsFurnitureStore();

            UI_HUD.instance.BtnClicked_Den();
            Assert.True(DenShopWorld.Wait(() => RoomManager.instance.IsUsersDen && !CoreLoadingManager.IsLoading, 3000));
            UI_HUD.instance.BtnClicked_Mode_Customize();
            Assert.True(DenShopWorld.Wait(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.IsOpen, 600));
            int gems = UserInfo.Me.Gems;
            UI_DenCustomize.instance.BtnClicked_RecycleDenItem();
            UI_Btn_RecycleItem listed = null;
            Assert.True(DenShopWorld.Wait(() => (listed = UnityEngine.Object.FindObjectOfType<UI_Btn_RecycleItem>()) != null, 600));

            // Nothing chosen yet: the batch confirm recycles nothing.
            UI_Window_RecycleItem.instance.BtnClicked_RecycleBatch();
            UI_Window_RecycleItem.instance.BtnClicked_BatchRecycle_Confirm();
            Player.RunSeconds(1f);
            Assert.Single(UserInfo.Me.User.denAccessories);

            listed.BtnClicked_Recycle();
            UI_Window_RecycleItem.instance.BtnClicked_RecycleBatch();
            UI_Window_RecycleItem.instance.BtnClicked_BatchRecycle_Confirm();
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.User.denAccessories.Count == 0));
            Assert.Equal(gems + 5, UserInfo.Me.Gems);
        }
    }
}
