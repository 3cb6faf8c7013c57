/*
 * Parses server trade messages into TradeItem objects and hands them on. Each message is a string
 * array read from index 2 with a running cursor. HandleList stores another user's tradable items
 * on that user's UserInfo, and HandleTradeRequest builds the incoming offer and passes it to
 * TradeManager. Accept and failure replies go straight to TradeManager. HandleTradeComplete
 * updates the local user's inventory, removing the items given away and adding the ones received,
 * then reports the received items. Field order must match the cursor reads exactly: a missing or
 * misplaced entry shifts every later read, or throws from int.Parse or from an out-of-range index.
 */
using System.Collections.Generic;
using Xt;

// Handles network traffic for Trading
namespace Xt
{
    static class TradeHandler
    {
        /// <summary>
        /// Reads a user name and four counts (avatar, pet, den item, den audio), then the items
        /// grouped in that order. Each accessory takes six entries and each den audio item takes
        /// two. For counts 1, 0, 0, 2 the array needs 2 + 1 + 4 + 6 + 2×2 = 17 entries.
        /// </summary>
        public static void HandleList( string[] inData )
        {
            // Entries 0 and 1 are never read by these parsers, so the payload starts at 2.
            int index = 2;

            string userName = inData[index++];

            List<TradeItem> tradeItems = new List<TradeItem>();
            // A zero count makes its loop run no times, so that group stays empty.
            int avatarCount = int.Parse( inData[index++] );
            int petCount = int.Parse( inData[index++] );
            int denItemCount = int.Parse( inData[index++] );
            int denAudioCount = int.Parse( inData[index++] );

            // avatar accessories
            for ( int i = 0; i < avatarCount; ++i )
            {
                // C# evaluates arguments left to right, so the six index++ reads take the entries
                // in array order. This is the same order HandleTradeRequest reads field by field:
                // def id, inventory id, then four colour ids.
                tradeItems.Add( new TradeItem(TradeItemType.AvatarAccessory, inData[index++], int.Parse( inData[index++] ), inData[index++], inData[index++], inData[index++], inData[index++]) );
            }

            // pet accessories
            for ( int i = 0; i < petCount; ++i )
            {
                tradeItems.Add( new TradeItem( TradeItemType.PetAccessory, inData[index++], int.Parse( inData[index++] ), inData[index++], inData[index++], inData[index++], inData[index++] ) );
            }

            // den accessories
            for ( int i = 0; i < denItemCount; ++i )
            {
                tradeItems.Add( new TradeItem( TradeItemType.DenAccessory, inData[index++], int.Parse( inData[index++] ), inData[index++], inData[index++], inData[index++], inData[index++] ) );
            }

            // den audio
            for ( int i = 0; i < denAudioCount; ++i )
            {
                // Den audio entries carry only a def id and an inventory id, so the four colour
                // arguments are passed as null.
                tradeItems.Add( new TradeItem( TradeItemType.DenAudio, inData[index++], int.Parse( inData[index++] ), null, null, null, null ) );
            }

            // If no user has this name, the parsed list is dropped and no message is sent.
            // Otherwise the list replaces the user's tradeItems before the Network.tl
            // notification.
            UserInfo userInfo = UserInfo.GetByUserName( userName );
            if ( userInfo != null )
            {
                userInfo.tradeItems = tradeItems;
                CoreMessageManager.SendMessageOld("Network.tl", "userInfo", userInfo);
            }
        }

        /// <summary>
        /// Reads the initiator's name, a status code and one offered item given as type and
        /// inventory id. It then reads a trade list in the same grouped layout as HandleList and
        /// passes everything to TradeManager.OnTradeRequest.
        /// </summary>
        public static void HandleTradeRequest( string[] inData )
        {
            int index = 2;

            string initiatorUserName = inData[index++];

            // The status and the item type are cast from integers with no range check, so an
            // unknown number gives an enum value with no named member.
            UserNameStatus initiatorStatus = (UserNameStatus)int.Parse(inData[index++]);

            TradeItemType initiatorOfferedItem = (TradeItemType)int.Parse(inData[index++]);
            int initiatorOfferedInvId = int.Parse(inData[index++]);
            TradeItem initiatorTradeItem = new TradeItem();
            initiatorTradeItem.type = initiatorOfferedItem;
            initiatorTradeItem.invId = initiatorOfferedInvId;

            // The message does not carry the offered item's def and colour ids; they are filled
            // from the local user's own inventory by inventory id. If the lookup returns null, or
            // the type matches no case, only type and invId are set and the other fields keep
            // TradeItem's defaults.
            switch (initiatorOfferedItem)
            {
                case TradeItemType.AvatarAccessory:
                {
                    ClothingInfo info = UserInfo.Me.User.GetAvatarAccessoryByInvId(initiatorTradeItem.invId);
                    if (info != null)
                    {
                        initiatorTradeItem.defId = info.def.defID;
                        initiatorTradeItem.color1DefID = info.color1DefID;
                        initiatorTradeItem.color2DefID = info.color2DefID;
                        initiatorTradeItem.color3DefID = info.color3DefID;
                        initiatorTradeItem.color4DefID = info.color4DefID;
                    }
                    break;
                }

                case TradeItemType.PetAccessory:
                {
                    ClothingInfo info = UserInfo.Me.User.GetPetClothingByInvId(initiatorTradeItem.invId);
                    if (info != null)
                    {
                        initiatorTradeItem.defId = info.def.defID;
                        initiatorTradeItem.color1DefID = info.color1DefID;
                        initiatorTradeItem.color2DefID = info.color2DefID;
                        initiatorTradeItem.color3DefID = info.color3DefID;
                        initiatorTradeItem.color4DefID = info.color4DefID;
                    }
                    break;
                }

                case TradeItemType.DenAccessory:
                {
                    DenAccessoryInfo info = UserInfo.Me.User.GetDenAccessoryByInvId(initiatorTradeItem.invId);
                    if (info != null)
                    {
                        initiatorTradeItem.defId = info.def.defID;
                        initiatorTradeItem.color1DefID = info.color1DefID;
                        initiatorTradeItem.color2DefID = info.color2DefID;
                        initiatorTradeItem.color3DefID = info.color3DefID;
                        initiatorTradeItem.color4DefID = info.color4DefID;
                    }
                    break;
                }

                // Den audio has no colour fields, so only the def id is copied.
                case TradeItemType.DenAudio:
                {
                    DenAudioItemInfo info = UserInfo.Me.User.GetDenAudioByInvId(initiatorTradeItem.invId);
                    if (info != null)
                    {
                        initiatorTradeItem.defId = info.def.defID;
                    }
                    break;
                }

                default:
                {
                    break;
                }
            }

            // From here the layout matches HandleList: four counts, then six entries per accessory
            // and two per den audio item. The items are built with field assignments rather than
            // the constructor.
            List<TradeItem> tradeItems = new List<TradeItem>();
            int avatarCount = int.Parse( inData[index++] );
            int petCount = int.Parse( inData[index++] );
            int denItemCount = int.Parse( inData[index++] );
            int denAudioCount = int.Parse( inData[index++] );

            // avatar accessories
            for ( int i = 0; i < avatarCount; ++i )
            {
                TradeItem tradeItem = new TradeItem();
                tradeItem.type = TradeItemType.AvatarAccessory;
                tradeItem.defId = inData[index++];
                tradeItem.invId = int.Parse(inData[index++]);
                tradeItem.color1DefID = inData[index++];
                tradeItem.color2DefID = inData[index++];
                tradeItem.color3DefID = inData[index++];
                tradeItem.color4DefID = inData[index++];

                tradeItems.Add(tradeItem);
            }

            // pet accessories
            for ( int i = 0; i < petCount; ++i )
            {
                TradeItem tradeItem = new TradeItem();
                tradeItem.type = TradeItemType.PetAccessory;
                tradeItem.defId = inData[index++];
                tradeItem.invId = int.Parse(inData[index++]);
                tradeItem.color1DefID = inData[index++];
                tradeItem.color2DefID = inData[index++];
                tradeItem.color3DefID = inData[index++];
                tradeItem.color4DefID = inData[index++];

                tradeItems.Add(tradeItem);
            }

            // den accessories
            for ( int i = 0; i < denItemCount; ++i )
            {
                TradeItem tradeItem = new TradeItem();
                tradeItem.type = TradeItemType.DenAccessory;
                tradeItem.defId = inData[index++];
                tradeItem.invId = int.Parse(inData[index++]);
                tradeItem.color1DefID = inData[index++];
                tradeItem.color2DefID = inData[index++];
                tradeItem.color3DefID = inData[index++];
                tradeItem.color4DefID = inData[index++];

                tradeItems.Add(tradeItem);
            }

            // den audio
            for ( int i = 0; i < denAudioCount; ++i )
            {
                TradeItem tradeItem = new TradeItem();
                tradeItem.type = TradeItemType.DenAudio;
                tradeItem.defId = inData[index++];
                tradeItem.invId = int.Parse(inData[index++]);

                tradeItems.Add(tradeItem);
            }

            // The cursor is never compared with the array length, so any extra trailing entries
            // are ignored.
            TradeManager.OnTradeRequest(initiatorUserName, initiatorStatus, initiatorTradeItem, tradeItems);
        }

        /// <summary>
        /// The payload is not read; the reply only signals TradeManager.
        /// </summary>
        public static void HandleTrandeRequestAccept(string[] inData)
        {
            TradeManager.OnTradeAccepted();
        }

        public static void HandleTradeRequestFail(string[] inData)
        {
            // The failure code is the single payload entry at index 2, cast to TradeFailureType
            // without a range check.
            TradeFailureType failureType = (TradeFailureType) int.Parse(inData[2]);
            TradeManager.OnTradeFailed(failureType);
        }

        /// <summary>
        /// Reads two sections. The first is a count followed by (type, inventory id) pairs for
        /// items leaving the local inventory. The second is a count followed by received items,
        /// each with type, def id and inventory id, plus four colour ids for the three accessory
        /// types. Example: one outgoing den accessory and one received den audio item need 2 + 1 +
        /// 2 + 1 + 3 = 9 entries.
        /// </summary>
        public static void HandleTradeComplete(string[] inData)
        {
            int index = 2;

            // remove the items we traded away from our inventory
            int myAcquiredItemCount = int.Parse(inData[index++]);
            for (int i = 0; i < myAcquiredItemCount; ++i)
            {
                TradeItemType itemType = (TradeItemType)int.Parse(inData[index++]);
                int invId = int.Parse(inData[index++]);

                // Each outgoing item is first removed from its type's inventory list through
                // UserInfo.Me, then from the trade list. An unknown type skips the inventory step
                // but still reaches RemoveTradeItem.
                switch (itemType)
                {
                    case TradeItemType.AvatarAccessory:
                    {
                        UserInfo.Me.RemoveAvatarAccessoryFromInventory(invId);
                        break;
                    }

                    case TradeItemType.PetAccessory:
                    {
                        UserInfo.Me.RemovePetAccessoryFromInventory(invId);
                        break;
                    }

                    case TradeItemType.DenAccessory:
                    {
                        UserInfo.Me.RemoveDenAccessoryFromInventory(invId);
                        break;
                    }

                    case TradeItemType.DenAudio:
                    {
                        UserInfo.Me.RemoveDenAudioFromInventory(invId);
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                // remove item from user's trade items
                UserInfo.Me.User.RemoveTradeItem(invId, itemType);
            }

            List<TradeItem> eventResultList = new List<TradeItem>();

            // The received-item count is read only after the whole first section, so its position
            // depends on myAcquiredItemCount matching the pairs that follow.
            int otherItemCount = int.Parse(inData[index++]);
            for (int i = 0; i < otherItemCount; ++i)
            {
                TradeItem tradeItem = new TradeItem();
                tradeItem.type = (TradeItemType)int.Parse(inData[index++]);
                tradeItem.defId = inData[index++];
                tradeItem.invId = int.Parse(inData[index++]);

                // The switch both finishes parsing and updates the inventory. The accessory cases
                // consume four more colour entries, while den audio and unknown types consume
                // none.
                switch (tradeItem.type)
                {
                    case TradeItemType.AvatarAccessory:
                    {
                        tradeItem.color1DefID = inData[index++];
                        tradeItem.color2DefID = inData[index++];
                        tradeItem.color3DefID = inData[index++];
                        tradeItem.color4DefID = inData[index++];

                        // add this item to avatar accessories inventory
                        ClothingInfo clothingInfo = new ClothingInfo();
                        // The def is looked up in the avatar accessory chart by def id. The new
                        // record copies the trade item's inventory and colour ids and is appended
                        // to avatarAccessories.
                        clothingInfo.def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(tradeItem.defId, true);
                        clothingInfo.invId = tradeItem.invId;
                        clothingInfo.color1DefID = tradeItem.color1DefID;
                        clothingInfo.color2DefID = tradeItem.color2DefID;
                        clothingInfo.color3DefID = tradeItem.color3DefID;
                        clothingInfo.color4DefID = tradeItem.color4DefID;

                        UserInfo.Me.User.avatarAccessories.Add(clothingInfo);

                        // One OnInventoryUpdate message goes out per received item, tagged with
                        // its category, so receiving three items sends three messages.
                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", "message", "avatarAccessory");
                        break;
                    }

                    case TradeItemType.PetAccessory:
                    {
                        tradeItem.color1DefID = inData[index++];
                        tradeItem.color2DefID = inData[index++];
                        tradeItem.color3DefID = inData[index++];
                        tradeItem.color4DefID = inData[index++];

                        // add this item to pet accessories inventory
                        ClothingInfo clothingInfo = new ClothingInfo();
                        // Pet accessories use the AvatarAccessoryDef type but are looked up in
                        // PetAccessoryChartData and stored in petClothing.
                        clothingInfo.def = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(tradeItem.defId, true);
                        clothingInfo.invId = tradeItem.invId;
                        clothingInfo.color1DefID = tradeItem.color1DefID;
                        clothingInfo.color2DefID = tradeItem.color2DefID;
                        clothingInfo.color3DefID = tradeItem.color3DefID;
                        clothingInfo.color4DefID = tradeItem.color4DefID;

                        UserInfo.Me.User.petClothing.Add(clothingInfo);

                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", "message", "petAccessory");
                        break;
                    }

                    case TradeItemType.DenAccessory:
                    {
                        tradeItem.color1DefID = inData[index++];
                        tradeItem.color2DefID = inData[index++];
                        tradeItem.color3DefID = inData[index++];
                        tradeItem.color4DefID = inData[index++];

                        // add this item to den item inventory
                        DenAccessoryInfo denAccessoryInfo = new DenAccessoryInfo();
                        denAccessoryInfo.def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(tradeItem.defId, true);
                        denAccessoryInfo.invId = tradeItem.invId;
                        denAccessoryInfo.color1DefID = tradeItem.color1DefID;
                        denAccessoryInfo.color2DefID = tradeItem.color2DefID;
                        denAccessoryInfo.color3DefID = tradeItem.color3DefID;
                        denAccessoryInfo.color4DefID = tradeItem.color4DefID;

                        UserInfo.Me.User.denAccessories.Add(denAccessoryInfo);

                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", "message", "denItem");
                        break;
                    }

                    case TradeItemType.DenAudio:
                    {
                        DenAudioItemInfo denAudioItemInfo = new DenAudioItemInfo();
                        // Den audio records carry only a def id and an inventory id.
                        denAudioItemInfo.def = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(tradeItem.defId, true);
                        denAudioItemInfo.invId = tradeItem.invId;

                        UserInfo.Me.User.denAudio.Add(denAudioItemInfo);

                        CoreMessageManager.SendMessageOld("OnInventoryUpdate", "message", "denAudio");
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                // Every received item is added to the list passed to OnTradeCompleted, including
                // one of an unknown type. By the time that call runs, the inventory lists have
                // already been updated.
                eventResultList.Add(tradeItem);
            }
            TradeManager.OnTradeCompleted(eventResultList);
        }
    }
}
