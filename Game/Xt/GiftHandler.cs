/*
 * Applies gift messages from the server to the local user's gift list and inventory, then forwards
 * them on the message buses. A list replaces the gift list, a push adds to it, and a redemption
 * removes one entry. Any gift that already has an item inventory id is turned into an inventory
 * item by ActuallyRedeem. If the user object does not exist yet, that step waits in a coroutine
 * that checks every frame until it does.
 */
using System.Collections;
using UnityEngine;
using Xt;

namespace Xt
{
    internal static class GiftHandler
    {
        /// <summary>
        /// Daily spin reply "gs": success, prize chest def id, chest type, then gift ids (after a
        /// count) for accessory chests or the gem amount; sent on the old bus as the spin window
        /// listens there.
        /// </summary>
        public static void HandleDailySpin(string[] inData)
        {
            // Fields start at index 2. Example: success "1", chest def "55", an accessory chest
            // type, count "2", then "10" and "11" give giftIds [10, 11].
            bool success = (inData[2] == "1");
            // Stays null when the spin failed, and the message is still sent with the null value.
            SpinResult spinResult = null;
            if (success)
            {
                spinResult = new SpinResult();
                spinResult.prizeChestDefId = inData[3];
                spinResult.chestType = (EChestType)int.Parse(inData[4]);
                if (spinResult.chestType == EChestType.AVATAR_ACCESSORY || spinResult.chestType == EChestType.DEN_ACCESSORY)
                {
                    // inData must hold giftCount ids after the count, or int.Parse or the array
                    // index throws.
                    int giftCount = int.Parse(inData[5]);
                    spinResult.giftIds = new int[giftCount];
                    for (int i = 0; i < giftCount; ++i)
                    {
                        spinResult.giftIds[i] = int.Parse(inData[6 + i]);
                    }
                }
                else
                {
                    // Other chest types carry a gem amount at index 5 instead of ids.
                    spinResult.gems = int.Parse(inData[5]);
                }
            }
            MessageDispatcher.SendDictionaryMessage("Network.gs", "success", success, "spinResult", spinResult);
        }

        public static void HandleList(GiftListMessage inMsg)
        {
            // The list replaces all known gifts instead of merging with them.
            UserInfo.Me.gifts.Clear();
            foreach (GiftInfo giftInfo in inMsg.Gifts)
            {
                UserInfo.Me.gifts.Add(giftInfo.id, giftInfo);
                // A negative itemInvId marks a gift that has no item yet. Such gifts stay in the
                // list until HandleRedeem supplies an id.
                if (giftInfo.itemInvId >= 0)
                {
                    Redeem(giftInfo, false);
                }
            }
            // Listeners must subscribe to this exact key.
            CoreMessageManager.SendMessage("Nework.gl", inMsg);
        }

        public static void HandlePush(GiftListMessage inMsg)
        {
            foreach (GiftInfo giftInfo in inMsg.Gifts)
            {
                // Adds to the existing entries without clearing them first.
                UserInfo.Me.gifts.Add(giftInfo.id, giftInfo);
                if (giftInfo.itemInvId >= 0)
                {
                    Redeem(giftInfo, false);
                }
            }
            // The push is forwarded only when a level is loaded and that level is not the main
            // menu. The gifts are stored either way.
            if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null && SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType != ELevelType.MAIN_MENU)
            {
                CoreMessageManager.SendMessage("Nework.gp", inMsg);
            }
        }

        public static void HandleRedeem(GiftRedeemMessage inMsg)
        {
            GiftInfo giftInfo;
            // Unknown gift ids are ignored. A known gift takes the new item id, becomes an
            // inventory item and then leaves the gift list.
            if (UserInfo.Me.gifts.TryGetValue(inMsg.GiftInvId, out giftInfo))
            {
                giftInfo.itemInvId = inMsg.NewItemInvId;
                Redeem(giftInfo, false);
                UserInfo.Me.gifts.Remove(inMsg.GiftInvId);
            }
        }

        private static void Redeem(GiftInfo inGift, bool inIsPush)
        {
            // With no user object there is no inventory to add to, so the work is put off.
            if (UserInfo.Me.User == null)
            {
                GCR.instance.StartCoroutine(RedeemRoutine(inGift, inIsPush));
            }
            else
            {
                ActuallyRedeem(inGift, inIsPush);
            }
        }

        private static IEnumerator RedeemRoutine(GiftInfo inGift, bool inIsPush)
        {
            // Checks once per frame. If the user is never set, the routine never finishes.
            while (UserInfo.Me.User == null)
            {
                yield return null;
            }
            ActuallyRedeem(inGift, inIsPush);
            yield break;
        }

        private static void ActuallyRedeem(GiftInfo inGift, bool inIsPush)
        {
            // Stays null when the gift type has no case below or the item already exists, and then
            // the final step is skipped.
            InventoryItemInfo inventoryItemInfo = null;
            switch (inGift.itemInvType)
            {
                case InventoryType.AvatarAccessory:
                    // Each case first looks for an item with the same inventory id, so redeeming
                    // the same gift again does not add a second copy.
                    if (UserInfo.Me.User.GetAvatarAccessoryByInvId(inGift.itemInvId) == null)
                    {
                        // The gift's four color def ids are copied onto a new zero-cost item of
                        // the matching kind.
                        ClothingGiftInfo clothingGiftInfo = inGift as ClothingGiftInfo;
                        inventoryItemInfo = (new ClothingInfo
                        {
                            cost = 0,
                            color1DefID = clothingGiftInfo.color1DefId,
                            color2DefID = clothingGiftInfo.color2DefId,
                            color3DefID = clothingGiftInfo.color3DefId,
                            color4DefID = clothingGiftInfo.color4DefId
                        });
                        UserInfo.Me.User.avatarAccessories.Add((ClothingInfo)inventoryItemInfo);
                        // Listeners learn which inventory category changed from the "message"
                        // value.
                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", new object[] { "message", "avatarAccessory" });
                    }
                    break;
                case InventoryType.DenAccessory:
                    if (UserInfo.Me.User.GetDenAccessoryByInvId(inGift.itemInvId) == null)
                    {
                        DenItemGiftInfo denItemGiftInfo = inGift as DenItemGiftInfo;
                        inventoryItemInfo = (new DenAccessoryInfo
                        {
                            cost = 0,
                            color1DefID = denItemGiftInfo.color1DefId,
                            color2DefID = denItemGiftInfo.color2DefId,
                            color3DefID = denItemGiftInfo.color3DefId,
                            color4DefID = denItemGiftInfo.color4DefId
                        });
                        UserInfo.Me.User.denAccessories.Add((DenAccessoryInfo)inventoryItemInfo);
                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", new object[] { "message", "denItem" });
                    }
                    break;
                case InventoryType.Hotspot:
                    if (UserInfo.Me.User.GetHotspotItemByInvId(inGift.itemInvId) == null)
                    {
                        HotspotGiftInfo hotspotGiftInfo = inGift as HotspotGiftInfo;
                        inventoryItemInfo = (new HotspotItemInfo
                        {
                            cost = 0,
                            color1DefID = hotspotGiftInfo.color1DefId,
                            color2DefID = hotspotGiftInfo.color2DefId,
                            color3DefID = hotspotGiftInfo.color3DefId,
                            color4DefID = hotspotGiftInfo.color4DefId
                        });
                        UserInfo.Me.User.hotspotItems.Add((HotspotItemInfo)inventoryItemInfo);
                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", new object[] { "message", "hotspotItem" });
                    }
                    break;
                case InventoryType.DenRoom:
                    // Den rooms and den audio have no lookup helper, so the list is searched by
                    // invId. The new item gets no colors.
                    if (UserInfo.Me.User.denRooms.Find((DenRoomItemInfo dr) => dr.invId == inGift.itemInvId) == null)
                    {
                        inventoryItemInfo = new DenRoomItemInfo();
                        UserInfo.Me.User.denRooms.Add((DenRoomItemInfo)inventoryItemInfo);
                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", new object[] { "message", "den" });
                    }
                    break;
                case InventoryType.Avatar:
                    if (UserInfo.Me.User.GetAvatarByInvId(inGift.itemInvId) == null)
                    {
                        AvatarDef avatarDef = inGift.itemDef as AvatarDef;
                        // The avatar is created for the user with the gift's inventory id and
                        // given the default look of its def. Its LocalizedName is set from the
                        // def's redemptionNameDefId.
                        AvatarInfo avatarInfo = AvatarInfo.CreateAvatar(UserInfo.Me.User, inGift.itemInvId);
                        avatarInfo.DefaultLook(avatarDef);
                        avatarInfo.LocalizedName = avatarDef.redemptionNameDefId;
                        inventoryItemInfo = avatarInfo;
                    }
                    break;
                case InventoryType.DenAudio:
                    if (UserInfo.Me.User.denAudio.Find((DenAudioItemInfo x) => x.invId == inGift.itemInvId) == null)
                    {
                        inventoryItemInfo = new DenAudioItemInfo();
                        UserInfo.Me.User.denAudio.Add((DenAudioItemInfo)inventoryItemInfo);
                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", new object[] { "message", "denAudio" });
                    }
                    break;
                case InventoryType.Pet:
                    if (UserInfo.Me.User.Pets.Find((PetInfo x) => x.invId == inGift.itemInvId) == null)
                    {
                        AvatarDef avatarDef2 = inGift.itemDef as AvatarDef;
                        PetGiftInfo petGiftInfo = (PetGiftInfo)inGift;
                        // Built from the gift's item def id, with traits and favorites copied from
                        // the gift, then passed to AddPet.
                        PetInfo petInfo = PetInfo.CreateDefault(inGift.itemDefId);
                        petInfo.trait1DefID = petGiftInfo.trait1DefId;
                        petInfo.trait2DefID = petGiftInfo.trait2DefId;
                        petInfo.trait3DefID = petGiftInfo.trait3DefId;
                        petInfo.favoriteToyDefID = petGiftInfo.favoriteToyDefId;
                        petInfo.favoriteFoodDefID = petGiftInfo.favoriteFoodDefId;
                        petInfo.LocalizedName = avatarDef2.redemptionNameDefId;
                        inventoryItemInfo = petInfo;
                        UserInfo.Me.User.AddPet(petInfo);
                    }
                    break;
            }
            if (inventoryItemInfo != null)
            {
                // invId and def are set last, on the object a case built, for every case that
                // built one.
                inventoryItemInfo.invId = inGift.itemInvId;
                inventoryItemInfo.def = inGift.itemDef;
            }
        }

        public static void HandleCodeRedemption(GiftCodeRedemptionMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.gc", inMsg);
        }

        public static void HandleDailyGift(DailyGiftMessage inMsg)
        {
            CoreMessageManager.SendMessage("Network.gd", inMsg);
        }
    }
}
