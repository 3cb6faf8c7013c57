/*
 * Sends den requests to the server: buying and recycling den accessories, rooms, hotspot items and
 * audio, setting item and hotspot states, joining dens and the hideout, den locks, previews and
 * pet perches. Each method packs its arguments into a string array for NetworkManager.MakeRequest.
 * A few also change local state at once, without waiting for a reply: they store the previewed
 * room def id, set the private-den flag, or broadcast a join-requested message through
 * CoreMessageManager. Id lists use the same count-plus-'%'-joined shape as the other recycle
 * requests, and flags are sent as "1" or "0".
 */
using System;
using System.Collections.Generic;

public static class DenXtHandler
{
  /// <summary>
  /// RequestDenPreview sets this before its request goes out, so it holds the last room def id
  /// asked for until the next preview request.
  /// </summary>
  public static int DEN_PREVIEW_ROOM_DEF_ID;
  /// <summary>
  /// Init restores this starting value of -2, so calling Init discards anything stored since.
  /// </summary>
  public static int ASSIGNED_PERCH_USER_ID = -2;

  public static void Init()
  {
    DenXtHandler.ASSIGNED_PERCH_USER_ID = -2;
  }

  public static void BuyDenAccessory(string inShopDefID, string inDefID, int inColorIndex)
  {
    NetworkManager.MakeRequest("dib", new string[3]
    {
      inShopDefID,
      inDefID,
      inColorIndex.ToString()
    }, true, false, true);
  }

  public static void RecycleDenAccessory(int invId)
  {
    // This is the one-item form of RecycleDenAccessories: the count "1", then the id, under the
    // same "dir" command.
    NetworkManager.MakeRequest("dir", new string[2]
    {
      "1",
      invId.ToString()
    }, true, false, true);
  }

  public static void RecycleDenAccessories(int[] inInvIdArray)
  {
    string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(inInvIdArray, i => i.ToString()));
    NetworkManager.MakeRequest("dir", new string[2]
    {
      inInvIdArray.Length.ToString(),
      joinedInvIds
    }, true, false, true);
  }

  public static void RecycleAllDenAccessories()
  {
    NetworkManager.MakeRequest("dira", new string[0], true, false, true);
  }

  public static void BuyDenRoom(string inShopDefID, string inDefID)
  {
    NetworkManager.MakeRequest("drb", new string[2]
    {
      inShopDefID,
      inDefID
    }, true, false, true);
  }

  public static void RecycleDenRooms(params int[] invIdArray)
  {
    string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(invIdArray, i => i.ToString()));
    NetworkManager.MakeRequest("drr", new string[2]
    {
      invIdArray.Length.ToString(),
      joinedInvIds
    }, true, false, true);
  }

  public static void RequestDenRoomList()
  {
    NetworkManager.MakeRequest("drl", null, true, false, true);
  }

  public static void RequestDenItemList()
  {
    NetworkManager.MakeRequest("dil", null, true, false, true);
  }

  public static void RequestEpicDenList()
  {
    NetworkManager.MakeRequest("dh", null, true, false, true);
  }

  public static void RequestJoinEpicDen(string inDenUserName)
  {
    // The request carries the bare user name, while the local join-requested message gets the name
    // with an "epicDen" prefix, just as RequestJoinDenByUserName prefixes "den".
    NetworkManager.MakeRequest("dhj", new string[1]
    {
      inDenUserName
    }, true, false, true);
    CoreMessageManager.SendMessage<DenJoinRequestedMessage>("Network.dj", new DenJoinRequestedMessage("epicDen" + inDenUserName), null);
  }

  public static void BuyHotspotItem(string inDefId, int inColorIndex, bool inDebug = false)
  {
    // Debug purchases add a third field, "1"; normal purchases send only the def id and the color
    // index.
    if (inDebug)
    {
      NetworkManager.MakeRequest("dob", new string[3]
      {
        inDefId,
        inColorIndex.ToString(),
        "1"
      }, true, false, true);
    }
    else
    {
      NetworkManager.MakeRequest("dob", new string[2]
      {
        inDefId,
        inColorIndex.ToString()
      }, true, false, true);
    }
  }

  public static void RecycleHotspotItem(int inInvId)
  {
    NetworkManager.MakeRequest("dor", new string[2]
    {
      "1",
      inInvId.ToString()
    }, true, false, true);
  }

  public static void RecycleHotspotItems(int[] inInvIdArray)
  {
    string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(inInvIdArray, i => i.ToString()));
    NetworkManager.MakeRequest("dor", new string[2]
    {
      inInvIdArray.Length.ToString(),
      joinedInvIds
    }, true, false, true);
  }

  public static void ClearHotspotState(string locationDefId)
  {
    // Uses SetHotspotState's single-entry layout with "0" as the inventory id.
    NetworkManager.MakeRequest("dos", new string[3]
    {
      "1",
      locationDefId,
      "0"
    }, true, false, true);
  }

  public static void SetHotspotState(string locationDefId, int invId)
  {
    NetworkManager.MakeRequest("dos", new string[3]
    {
      "1",
      locationDefId,
      invId.ToString()
    }, true, false, true);
  }

  public static void SetHotspotStates(Dictionary<string, int> inStates)
  {
    int inputIndex = 0;
    // There is one slot for the count, plus a key and a value for each entry. For example,
    // {"a":4,"b":0} fills ["2","a","4","b","0"], in the dictionary's enumeration order.
    string[] requestParams = new string[inStates.Count * 2 + 1];
    requestParams[inputIndex++] = inStates.Count.ToString();
    foreach (KeyValuePair<string, int> state in inStates)
    {
      requestParams[inputIndex++] = state.Key;
      requestParams[inputIndex++] = state.Value.ToString();
    }
    NetworkManager.MakeRequest("dos", requestParams, true, false, true);
  }

  public static void RequestDenStateChanges(List<DenItemState> stateChanges)
  {
    // An empty list sends no request at all; RequestPetAssign, by contrast, still sends a "0"
    // count.
    if (stateChanges.Count <= 0)
      return;
    List<string> inStrings = new List<string>();
    inStrings.Add(stateChanges.Count.ToString());
    // Each state appends its own fields after the count through AddToServerResponse, so
    // DenItemState decides the per-item layout.
    for (int index = 0; index < stateChanges.Count; ++index)
      stateChanges[index].AddToServerResponse(ref inStrings);
    NetworkManager.MakeRequest("ds", inStrings.ToArray(), true, false, true);
  }

  public static void RequestJoinDenByUserName(string inUserName, int inPortalDbUserId, bool inForceInvisible = false, bool inConfirmLanguage = false)
  {
    DenXtHandler.RequestJoinDen("den" + inUserName, inPortalDbUserId, inForceInvisible, inConfirmLanguage);
  }

  public static void RequestJoinDen(string inRoomName, int inPortalInvId = -1, bool inForceInvisible = false, bool inConfirmLanguageChange = false)
  {
    // The wire order differs from the parameter order: room name, language-confirm flag, invisible
    // flag, then the portal id, which defaults to -1.
    NetworkManager.MakeRequest("dj", new string[4]
    {
      inRoomName,
      !inConfirmLanguageChange ? "0" : "1",
      !inForceInvisible ? "0" : "1",
      inPortalInvId.ToString()
    }, true, false, true);
    // The join-requested message is broadcast right after the request, before any reply, so
    // listeners learn which room name was asked for.
    CoreMessageManager.SendMessage<DenJoinRequestedMessage>("Network.dj", new DenJoinRequestedMessage(inRoomName), null);
  }

  public static void RequestJoinPackHideout()
  {
    NetworkManager.MakeRequest("hj", null, true, false, true);
    CoreMessageManager.SendMessage<HideoutJoinRequestedMessage>("Network.hj", new HideoutJoinRequestedMessage(), null);
  }

  public static void RequestChangeDen(int inInvId)
  {
    NetworkManager.MakeRequest("dc", new string[1]
    {
      inInvId.ToString()
    }, true, false, true);
  }

  public static void RequestDenLockGet(string userName)
  {
    NetworkManager.MakeRequest("dpg", new string[1]
    {
      userName
    }, true, false, true);
  }

  public static void RequestDenLockSet(bool lockDen, bool kickNonBuddies)
  {
    NetworkManager.MakeRequest("dps", new string[2]
    {
      !lockDen ? "0" : "1",
      !kickNonBuddies ? "0" : "1"
    }, true, false, true);
    // The local privacy flag is set as soon as the request is sent, not when the server confirms
    // it.
    UserInfo.Me.IsMyDenPrivate = lockDen;
  }

  public static void RequestDenPreview(int denRoomDefId)
  {
    DenXtHandler.DEN_PREVIEW_ROOM_DEF_ID = denRoomDefId;
    NetworkManager.MakeRequest("drp", new string[1]
    {
      denRoomDefId.ToString()
    }, true, false, true);
  }

  public static void RequestDenAudioList()
  {
    NetworkManager.MakeRequest("dml", new string[0], true, false, true);
  }

  public static void BuyDenAudio(string inStoreId, string inDefId)
  {
    NetworkManager.MakeRequest("dmb", new string[2]
    {
      inStoreId,
      inDefId
    }, true, false, true);
  }

  public static void SetDenAudio(int inAudioItemInvId)
  {
    NetworkManager.MakeRequest("dms", new string[1]
    {
      inAudioItemInvId.ToString()
    }, true, false, true);
  }

  public static void ClearDenAudio()
  {
    // Clearing is a set request with the inventory id "0".
    NetworkManager.MakeRequest("dms", new string[1]
    {
      "0"
    }, true, false, true);
  }

  public static void RecycleDenAudio(int inAudioItemInvId)
  {
    NetworkManager.MakeRequest("dmr", new string[2]
    {
      "1",
      inAudioItemInvId.ToString()
    }, true, false, true);
  }

  public static void RecycleDenAudio(int[] inAudioItemInvId)
  {
    // This is the array overload of RecycleDenAudio; both overloads send a count and then the ids
    // joined with '%', and the single-id form uses the count "1".
    NetworkManager.MakeRequest("dmr", new string[2]
    {
      inAudioItemInvId.Length.ToString(),
      string.Join("%", Array.ConvertAll<int, string>(inAudioItemInvId, i => i.ToString()))
    }, true, false, true);
  }

  public static void RequestPetPerchRemove(string denOwnserUsername, bool selectNewPerch = false, bool excludePreviousPerch = false)
  {
    NetworkManager.MakeRequest("ddr", new string[3]
    {
      denOwnserUsername,
      !selectNewPerch ? "0" : "1",
      !excludePreviousPerch ? "0" : "1"
    }, true, false, true);
  }

  public static void RequestPetAssign(List<DenAssignedPetItemState> changedStates)
  {
    List<string> inStrings = new List<string>();
    // There is no empty check here, so an empty list still sends the count "0" on its own.
    inStrings.Add(changedStates.Count.ToString());
    foreach (DenAssignedPetItemState changedState in changedStates)
      changedState.AddToServerResponse(ref inStrings);
    NetworkManager.MakeRequest("dda", inStrings.ToArray(), true, false, true);
  }
}
