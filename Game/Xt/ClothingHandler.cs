/*
 * Handles clothing and pet-clothing replies from the server and turns flat string data into
 * ClothingInfo lists. Most handlers rebroadcast the message on a "Network." channel through
 * CoreMessageManager, and buy or recycle results also send a "Network.cu" update carrying the
 * currency balance and type. If an avatar's in-use list arrives before that avatar has an
 * AvatarInfo, it is held in a per-avatar queue. It is replayed when an AvatarCreateMessage tagged
 * with that avatar's inventory id comes in. The two Create...FromData methods rebuild a user's
 * accessory or pet clothing list and mark what each avatar or pet wears.
 */
using System;
using System.Collections.Generic;

namespace Xt
{
  internal static class ClothingHandler
  {
    /// <summary>
    /// Keyed by avatar inventory id; a later in-use list for the same avatar replaces the earlier
    /// one, so only the newest is replayed.
    /// </summary>
    private static Dictionary<int, ClothingInUseListMessage> _avatarClothingItemsInUseQueue = new Dictionary<int, ClothingInUseListMessage>();

    public static void HandleClothingBuy(ClothingBuyMessage inMsg)
    {
      CoreMessageManager.SendMessage<ClothingBuyMessage>("Network.ib", inMsg, null);
      // The buy message goes out whether or not the purchase succeeded; only the currency update
      // depends on Success.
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

    public static void HandleInventory(ClothingInventoryMessage inMsg)
    {
      CoreMessageManager.SendMessage<ClothingInventoryMessage>("Network.ii", inMsg, null);
    }

    public static void HandleClothingChangedList(ClothingChangedListMessage inMsg)
    {
      CoreMessageManager.SendTaggedMessage<ClothingChangedListMessage>("Network.ilc", inMsg);
    }

    public static void HandleClothingInUseList(ClothingInUseListMessage inMsg)
    {
      if (inMsg.AvatarInfo != null)
      {
        CoreMessageManager.SendTaggedMessage<ClothingInUseListMessage>("Network.ilu", inMsg);
      }
      else
      {
        ClothingHandler._avatarClothingItemsInUseQueue[inMsg.AvatarInvId] = inMsg;
        // Removing before adding avoids stacking a second OnAvatarCreate listener on the same tag
        // when several lists arrive before the avatar is created.
        CoreMessageManager.RemoveListener<AvatarCreateMessage>("Network.ac", new Action<AvatarCreateMessage>(ClothingHandler.OnAvatarCreate), inMsg.AvatarInvId.ToString());
        CoreMessageManager.AddListener<AvatarCreateMessage>("Network.ac", new Action<AvatarCreateMessage>(ClothingHandler.OnAvatarCreate), inMsg.AvatarInvId.ToString());
      }
    }

    public static void HandleOutfitList(ClothingOutfitListMessage inMsg)
    {
      CoreMessageManager.SendMessage<ClothingOutfitListMessage>("Network.iol", inMsg, null);
    }

    public static void HandleClothingRecycle(ClothingRecycleMessage inMsg)
    {
      CoreMessageManager.SendMessage<ClothingRecycleMessage>("Network.ir", inMsg, null);
      // There is no Success check here, so every recycle reply produces a currency update.
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    public static void HandleClothingRecycleAll(ClothingRecycleAllMessage inMsg)
    {
      // A failed recycle-all sends nothing at all. A successful one sends only the currency
      // update, with no "Network." broadcast of its own.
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

    public static void HandleClothingUse(ClothingUseMessage inMsg)
    {
      CoreMessageManager.SendMessage<ClothingUseMessage>("Network.iu", inMsg, null);
    }

    public static void HandlePetClothingBuy(PetClothingBuyMessage inMsg)
    {
      CoreMessageManager.SendMessage<PetClothingBuyMessage>("Network.ipb", inMsg, null);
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

    public static void HandlePetClothingChangedList(PetClothingChangedListMessage inMsg)
    {
      CoreMessageManager.SendTaggedMessage<PetClothingChangedListMessage>("Network.iplc", inMsg);
    }

    public static void HandlePetClothingInUseList(PetClothingInUseListMessage inMsg)
    {
      CoreMessageManager.SendTaggedMessage<PetClothingInUseListMessage>("Network.iplu", inMsg);
    }

    public static void HandlePetClothingInventory(PetClothingInventoryMessage inMsg)
    {
      CoreMessageManager.SendMessage<PetClothingInventoryMessage>("Network.ipi", inMsg, null);
    }

    public static void HandlePetClothingUse(PetClothingUseMessage inMsg)
    {
      CoreMessageManager.SendMessage<PetClothingUseMessage>("Network.ipu", inMsg, null);
    }

    public static void HandlePetClothingRecycle(PetClothingRecycleMessage inMsg)
    {
      CoreMessageManager.SendMessage<PetClothingRecycleMessage>("Network.ipr", inMsg, null);
      CoreMessageManager.SendMessageOld("Network.cu", new object[4]
      {
        "currencyBalance",
        inMsg.CurrencyBalance,
        "currencyType",
        inMsg.CurrencyType
      });
    }

    private static void OnAvatarCreate(AvatarCreateMessage inMessage)
    {
      // The listener is removed first, so it runs once for each registration.
      CoreMessageManager.RemoveListener<AvatarCreateMessage>("Network.ac", new Action<AvatarCreateMessage>(ClothingHandler.OnAvatarCreate), inMessage.AvatarInfo.invId.ToString());
      ClothingInUseListMessage queuedMsg;
      if (!ClothingHandler._avatarClothingItemsInUseQueue.TryGetValue(inMessage.AvatarInfo.invId, out queuedMsg))
        return;
      // A fresh message is built from the queued raw Data rather than reusing the old object. If
      // it still has no AvatarInfo, HandleClothingInUseList queues it and listens again.
      ClothingHandler.HandleClothingInUseList(new ClothingInUseListMessage(queuedMsg.Data));
    }

    public static void CreateAvatarItemsFromData(string[] inData, int inNumItems, int inOffset, UserInfo userInfo, AvatarInfo avatarInfo = null)
    {
      // The list is rebuilt from scratch on every call.
      if (userInfo.avatarAccessories == null)
        userInfo.avatarAccessories = new List<ClothingInfo>();
      else
        userInfo.avatarAccessories.Clear();
      bool isLocalUser = userInfo == UserInfo.Me.User;
      // For another user the avatarInfo argument is required, because its equipped accessories are
      // cleared and refilled here.
      if (!isLocalUser)
        avatarInfo.EquippedAccessories.Clear();
      for (int index = 0; index < inNumItems; ++index)
      {
        // Each item takes six fields: def id, inventory id, then four color def ids; for the local
        // user a seventh field follows. With inOffset 3 and two local items, the first item reads
        // inData[3..9] and the second inData[10..16].
        string defId = inData[inOffset++];
        // int.Parse throws on a non-numeric id, which stops the rebuild partway through.
        int invId = int.Parse(inData[inOffset++]);
        string color1DefId = inData[inOffset++];
        string color2DefId = inData[inOffset++];
        string color3DefId = inData[inOffset++];
        string color4DefId = inData[inOffset++];
        AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(defId, true);
        // For the local user, an unknown def still uses up its wearer field, which keeps the
        // offset aligned for the next item; other users have no such field.
        if (def != null)
        {
          ClothingInfo clothingInfo = new ClothingInfo();
          clothingInfo.def = def;
          clothingInfo.invId = invId;
          clothingInfo.color1DefID = color1DefId;
          clothingInfo.color2DefID = color2DefId;
          clothingInfo.color3DefID = color3DefId;
          clothingInfo.color4DefID = color4DefId;
          userInfo.avatarAccessories.Add(clothingInfo);
          if (isLocalUser)
          {
            // The seventh field lists the local user's avatars that wear this item, as
            // '|'-separated inventory ids; ids with no matching avatar are skipped.
            HashSet<int> wearerAvatarInvIds = SharedUtils.StringToIntSet(inData[inOffset++], '|');
            foreach (int avatarInvId in wearerAvatarInvIds)
            {
              AvatarInfo wearer = userInfo.GetAvatarByInvId(avatarInvId);
              if (wearer != null)
                wearer.SetEquipped(clothingInfo, true);
            }
          }
          else
            avatarInfo.SetEquipped(clothingInfo, true);
        }
        else if (isLocalUser)
          ++inOffset;
      }
      if (!isLocalUser)
        return;
      // Only the local user's list is sorted, by ascending inventory id.
      userInfo.avatarAccessories.Sort((l, r) => l.invId.CompareTo(r.invId));
    }

    public static void CreatePetItemsFromData(string[] inData, int inNumItems, int inOffset, UserInfo userInfo, PetInfo petInfo = null)
    {
      // Unlike the avatar version, a null userInfo is accepted here, and the pet list is then left
      // alone.
      if (userInfo != null)
      {
        if (userInfo.petClothing == null)
          userInfo.petClothing = new List<ClothingInfo>();
        else
          userInfo.petClothing.Clear();
      }
      bool isLocalUser = userInfo == UserInfo.Me.User;
      if (!isLocalUser)
        petInfo.EquippedAccessories.Clear();
      for (int index = 0; index < inNumItems; ++index)
      {
        string defId = inData[inOffset++];
        int invId = int.Parse(inData[inOffset++]);
        string color1DefId = inData[inOffset++];
        string color2DefId = inData[inOffset++];
        string color3DefId = inData[inOffset++];
        string color4DefId = inData[inOffset++];
        // Uses the same six-plus-one field layout as CreateAvatarItemsFromData, but the defs come
        // from the pet accessory chart and wearers are looked up among the user's pets.
        AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(defId, true);
        if (def != null)
        {
          ClothingInfo clothingInfo = new ClothingInfo();
          clothingInfo.def = def;
          clothingInfo.invId = invId;
          clothingInfo.color1DefID = color1DefId;
          clothingInfo.color2DefID = color2DefId;
          clothingInfo.color3DefID = color3DefId;
          clothingInfo.color4DefID = color4DefId;
          if (userInfo != null)
            userInfo.petClothing.Add(clothingInfo);
          if (isLocalUser)
          {
            HashSet<int> wearerPetInvIds = SharedUtils.StringToIntSet(inData[inOffset++], '|');
            foreach (int petInvId in wearerPetInvIds)
            {
              PetInfo wearer = userInfo.GetPetWithInvId(petInvId, true);
              if (wearer != null)
                wearer.SetEquipped(clothingInfo, true);
            }
          }
          else
            petInfo.SetEquipped(clothingInfo, true);
        }
        else if (isLocalUser)
          ++inOffset;
      }
      if (!isLocalUser)
        return;
      userInfo.petClothing.Sort((l, r) => l.invId.CompareTo(r.invId));
    }
  }
}
