/*
 * Covers the item inventory: a clothing buy and its recycle through the avatar customizer, three
 * purchases that must come back after a relogin, and an avatar added then recycled through its
 * network requests. Each test gets its own DenShopWorld, which is disposed after it. Each test
 * listens on the network message names it needs before sending.
 */
using System;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.DenShop
{
    /// <summary>Items: what a buy puts in the inventory, the inventory at the next login, recycling (ir, ak).</summary>
    public class ItemTests : IDisposable
    {
        readonly DenShopWorld _world = new DenShopWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void RecycleClothingGivesItsValueBackAndEmptiesTheSlot()
        {
            // The hat, the hub's clothing store's first item: recycled for 2 gems.
            DenShopWorld.CloseTheLoginWindows();
            // The condition passed is what counts as the buy having landed: exactly one accessory
            // owned.
            DenShopWorld.BuyTheFirstItemAt("Store_Clothing/EnterClothingStore", () => UserInfo.Me.avatarAccessories.Count == 1);
            UI_Popup_StoreItem.instance.Close();
            UI_Shop.instance.Close();
            // Read after both windows close, so the recycle's gain is measured from this value.
            int gems = UserInfo.Me.Gems;

            // The customiser's clothing menu: the hat recycled.
            UI_HUD.instance.BtnClicked_CustomizeAvatar();
            UI_AvatarCustomizer customizer = ScreenWorld.WaitOpen<UI_AvatarCustomizer>("UI_Window_AvatarCustomize");
            // Waits for the viewer's avatar to spawn before touching the customizer's clothing
            // list.
            Assert.True(DenShopWorld.Wait(() => UI_AvatarViewer.instance.spawnedAvatar != null, 600));
            DenShopWorld.RecycleTheFirstClothingListed(customizer);

            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.avatarAccessories.Count == 0, 600));
            Assert.Equal(gems + 2, UserInfo.Me.Gems);
        }

        [Fact]
        public void TheInventoryComesBackAtTheNextLogin()
        {
            // Each ID stays -1 until its buy message arrives. The wait below needs all three to be
            // positive, so a failed or missing reply times the test out.
            int hat = -1, chair = -1, song = -1;
            CoreMessageManager.AddListener<ClothingBuyMessage>("Network.ib", m => hat = m.InventoryID);
            CoreMessageManager.AddListener<DenItemBuyMessage>("Network.dib", m => chair = m.InventoryID);
            CoreMessageManager.AddListener<DenAudioBuyMessage>("Network.dmb", m => song = m.InventoryID);
            StoreManager.PurchaseItem(AvatarAccessoryChartData.GetDefWithDefID("24201"), "1", 0);
            StoreManager.PurchaseItem(DenAccessoryChartData.GetDefWithDefID("9501"), "1", 0);
            StoreManager.PurchaseItem(DenAudioChartData.GetDefWithDefID("9601"), "1", -1);
            Assert.True(DenShopWorld.Wait(() => hat > 0 && chair > 0 && song > 0));

            DenShopWorld.Relogin();
            // Den audio arriving is taken as the sign that the inventory has loaded after login.
            // The checks then find each bought item by its inventory ID.
            Assert.True(DenShopWorld.Wait(() => UserInfo.Me.denAudio.Count > 0, 300));

            Assert.Contains(UserInfo.Me.avatarAccessories, i => i.invId == hat);
            Assert.Contains(UserInfo.Me.denAccessories, i => i.invId == chair);
            Assert.Contains(UserInfo.Me.denAudio, i => i.invId == song);
        }

        [Fact]
        public void RecycleAnAvatar()
        {
            AvatarBuyMessage bought = null;
            CoreMessageManager.AddListener<AvatarBuyMessage>("Network.aa", m => bought = m);
            AvatarXtHandler.RequestAvatarAdd("2", "-1", "-1", "-1");
            // Success is checked as well as arrival, so a refused add fails here rather than at
            // the recycle.
            Assert.True(DenShopWorld.Wait(() => bought != null && bought.Success));
            int invId = bought.AvatarInfo.invId;
            Assert.Contains(UserInfo.Me.AvatarList, a => a.invId == invId);

            AvatarKillMessage killed = null;
            CoreMessageManager.AddListener<AvatarKillMessage>("Network.ak", m => killed = m);
            AvatarXtHandler.RequestAvatarRecycle(invId);

            Assert.True(DenShopWorld.Wait(() => killed != null));
            Assert.DoesNotContain(UserInfo.Me.AvatarList, a => a.invId == invId);
            // The recycled avatar is gone but the list is not empty, so the player keeps at least
            // one avatar.
            Assert.NotEmpty(UserInfo.Me.AvatarList);
        }
    }
}
