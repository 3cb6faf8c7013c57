/*
 * Handles den replies from the server. List replies for den items, rooms and hotspot items are
 * stored straight onto UserInfo.Me.User with no broadcast. Most other replies are rebroadcast on a
 * "Network." channel through CoreMessageManager, and buy and recycle results also send a
 * "Network.cu" currency update. Recycle handlers remove the items from local inventory before
 * broadcasting, so listeners see the updated inventory. Den switches update the active room and
 * load its level, and room-count messages maintain the HUD's visitor set. GetDenItemStatesFromData
 * parses a flat string array into DenItemState entries.
 */
using System;
using System.Collections.Generic;

namespace Xt
{
  internal static class DenHandler
  {
    public static void HandleDenItemList(DenItemListMessage inMsg)
    {
      // The message's list replaces the user's den accessory list outright.
      UserInfo.Me.User.denAccessories = inMsg.DenAccessories;
    }

    public static void HandleDenItemBuy(DenItemBuyMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenItemBuyMessage>("Network.dib", inMsg, null);
      if (!inMsg.Success)
        return;
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleDenItemRecycle(DenItemRecycleMessage inMsg)
    {
      foreach (int invId in inMsg.RecycledItemInvIds)
      {
        // When no DenItemManager instance exists, only the inventory is updated.
        if (SingletonManagerBase<DenItemManager>.instance != null)
          SingletonManagerBase<DenItemManager>.instance.RecycleDenAccessory(invId);
        UserInfo.Me.RemoveDenAccessoryFromInventory(invId);
      }
      CoreMessageManager.SendMessage<DenItemRecycleMessage>("Network.dir", inMsg, null);
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleDenItemRecycleAll(DenItemRecycleAllMessage inMsg)
    {
      // A failed recycle-all sends nothing; a successful one sends only the currency update.
      if (!inMsg.Success)
        return;
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleDenState(DenStateMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenStateMessage>("Network.ds", inMsg, null);
    }

    public static void HandleDenStateError(DenStateErrorMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenStateErrorMessage>("Network.dsERR", inMsg, null);
    }

    public static void HandleDenRoomList(DenRoomListMessage inMsg)
    {
      UserInfo.Me.User.denRooms = inMsg.DenRooms;
    }

    public static void HandleDenRoomBuy(DenRoomBuyMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenRoomBuyMessage>("Network.drb", inMsg, null);
      if (!inMsg.Success)
        return;
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    /// <summary>
    /// Room removals happen before the broadcast, as they do for den items.
    /// </summary>
    public static void HandleDenRoomRecycle(DenRoomRecycleMessage inMsg)
    {
      foreach (int roomInvId in inMsg.RecycledRoomInvIds)
        UserInfo.Me.RemoveDenRoomFromInventory(roomInvId);
      CoreMessageManager.SendMessage<DenRoomRecycleMessage>("Network.drr", inMsg, null);
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleDenSwitch(DenSwitchMessage inMsg)
    {
      // The active room inventory id is stored only when the den is the user's own.
      if (DenManager.MyDen)
        UserInfo.Me.ActiveDenRoomInvId = inMsg.InventoryID;
      // Listeners hear about the change before the level switch starts.
      CoreMessageManager.SendMessage<DenSwitchMessage>("Network.OnDenChanged", inMsg, null);
      SingletonManagerBase<RoomManager>.instance.SwitchCurrentLevel(inMsg.DenRoomDef.levelRef);
    }

    public static void HandleDenLockGet(DenLockGetMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenLockGetMessage>("Network.dpg", inMsg, null);
    }

    public static void HandleDenPrivacyKick(DenPrivacyKickMessage inMsg)
    {
    }

    public static void HandleDenRoomCount(DenRoomCountMessage inMsg)
    {
      // The user's own entries and exits are ignored.
      if (inMsg.UserName == UserInfo.Me.UserName)
        return;
      // EnteringDen picks Add or Remove, and the result tells whether the visitor set changed. An
      // unchanged set, such as a repeated entry, sends no inventory update.
      bool visitorsChanged = inMsg.EnteringDen ? UI_HUD.instance.denVisitors.Add(inMsg.UserName) : UI_HUD.instance.denVisitors.Remove(inMsg.UserName);
      if (!visitorsChanged)
        return;
      CoreMessageManager.SendMessageOld("OnInventoryUpdate", new object[2]
      {
        "message",
        "visitor"
      });
    }

    public static void HandleEpicDenList(EpicDenListMessage inMsg)
    {
      CoreMessageManager.SendMessage<EpicDenListMessage>("Network.dh", inMsg, null);
    }

    public static void HandleDenAudioList(DenAudioListMessage inMsg)
    {
      // DenAudioInvIds and DenAudioDefs are parallel arrays indexed together. The loop length
      // comes from the id array, so the def array must be at least as long.
      for (int index = 0; index < inMsg.DenAudioInvIds.Length; ++index)
        UserInfo.Me.AddItemToInventory(inMsg.DenAudioDefs[index], -1, inMsg.DenAudioInvIds[index]);
      CoreMessageManager.SendMessage<DenAudioListMessage>("Network.dml", inMsg, null);
    }

    public static void HandleDenAudioBuy(DenAudioBuyMessage inMsg)
    {
      // Inventory and currency change only on success, but the buy message is broadcast either
      // way, after those updates.
      if (inMsg.Success)
      {
        UserInfo.Me.AddItemToInventory(inMsg.Def, -1, inMsg.InventoryID);
        CoreMessageManager.SendMessageOld("Network.cu", new object[4]
        {
          "currencyBalance",
          inMsg.CurrencyBalance,
          "currencyType",
          inMsg.CurrencyType
        });
      }
      CoreMessageManager.SendMessage<DenAudioBuyMessage>("Network.dmb", inMsg, null);
    }

    public static void HandleDenAudioRecycle(DenAudioRecycleMessage inMsg)
    {
      foreach (int recycledAudioInvId in inMsg.RecycledAudioInvIds)
        UserInfo.Me.RemoveDenAudioFromInventory(recycledAudioInvId);
      CoreMessageManager.SendMessage<DenAudioRecycleMessage>("Network.dmr", inMsg, null);
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleDenAudioSwitch(DenAudioSwitchMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenAudioSwitchMessage>("Network.dms", inMsg, null);
    }

    public static void HandleHotspotItemList(DenHotspotItemListMessage inMsg)
    {
      // The message's items replace the user's hotspot item list outright.
      UserInfo.Me.User.hotspotItems = inMsg.Items;
    }

    public static void HandleHotspotStates(DenHotspotStateMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenHotspotStateMessage>("Network.dos", inMsg, null);
    }

    public static void HandleHotspotItemBuy(DenHotspotItemBuyMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenHotspotItemBuyMessage>("Network.dob", inMsg, null);
      if (!inMsg.Success)
        return;
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleHotspotItemRecycle(DenHotspotItemRecycleMessage inMsg)
    {
      // Hotspot items are removed through UserInfo.Me.User, not through UserInfo.Me as the other
      // recycle handlers do.
      foreach (int invId in inMsg.InvIds)
        UserInfo.Me.User.RemoveHotspotItemByInvId(invId);
      CoreMessageManager.SendMessage<DenHotspotItemRecycleMessage>("Network.dor", inMsg, null);
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleDenPetPerchState(DenPetPerchStatesMessage inMsg)
    {
      // Each perch state is sent as its own tagged message.
      foreach (DenPetPerchStateMessage perchInfo in inMsg.PerchInfos)
        CoreMessageManager.SendTaggedMessage<DenPetPerchStateMessage>("Network.dpp", perchInfo);
    }

    public static void HandleDenAssignedPets(DenAssignedPetsMessage inMsg)
    {
      CoreMessageManager.SendMessage<DenAssignedPetsMessage>("Network.dpa", inMsg, null);
    }

    public static List<DenItemState> GetDenItemStatesFromData(string[] inData)
    {
      // The first two entries are skipped: the item count sits at index 2 and the items start at
      // index 3.
      int offset = 2;
      int count = int.Parse(inData[offset++]);
      List<DenItemState> denItemStateList = new List<DenItemState>(count);
      for (int index = 0; index < count; ++index)
      {
        int invId = int.Parse(inData[offset++]);
        // A stateless item takes two fields, its inventory id and "0". With a "1" flag, eleven
        // more fields follow: def id, x, y, z, packed rotation, four def ids, a state value and
        // extra data, thirteen fields in all.
        bool hasState = inData[offset++] == "1";
        // Items without state keep only their inventory id.
        if (hasState)
        {
          string defId = inData[offset++];
          // short.Parse throws when a coordinate is not a number or lies outside -32768 to 32767.
          short positionX = short.Parse(inData[offset++]);
          short positionY = short.Parse(inData[offset++]);
          short positionZ = short.Parse(inData[offset++]);
          int packedRotation = int.Parse(inData[offset++]);
          string defId1 = inData[offset++];
          string defId2 = inData[offset++];
          string defId3 = inData[offset++];
          string defId4 = inData[offset++];
          int stateValue = int.Parse(inData[offset++]);
          string extraData = inData[offset++];
          // For example, ["x","y","2","10","0","11","1", ...] gives item 10 with no state, then
          // item 11 read from the next eleven fields.
          denItemStateList.Add(new DenItemState(invId, hasState, defId, defId1, defId2, defId3, defId4, positionX, positionY, positionZ, DenItemState.UnpackRotation(packedRotation), stateValue, extraData));
        }
        else
          denItemStateList.Add(new DenItemState(invId));
      }
      return denItemStateList;
    }
  }
}
