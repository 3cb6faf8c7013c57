/*
 * Turns clothing and pet-clothing actions into string-array requests sent through
 * NetworkManager.MakeRequest, each under its own short command code and with the same three
 * trailing flags. The methods only send; nothing here waits for or reads a reply. Lists of
 * inventory ids go out in one of two forms: a count followed by one entry per id, or a count
 * followed by a single '%'-joined string.
 */
using System;
using System.Collections.Generic;

public static class ClothingXtHandler
{
  public static void RequestUseItems(List<int> inItemInvIdsOn, List<int> inItemInvIdsOff)
  {
    // Both counts come first, then the on ids, then the off ids, so the receiver can split the two
    // lists; on [5,7] and off [9] give ["2","1","5","7","9"].
    List<string> inStrings = new List<string>();
    inStrings.Add(inItemInvIdsOn.Count.ToString());
    inStrings.Add(inItemInvIdsOff.Count.ToString());
    for (int index = 0; index < inItemInvIdsOn.Count; ++index)
      inStrings.Add(inItemInvIdsOn[index].ToString());
    for (int index = 0; index < inItemInvIdsOff.Count; ++index)
      inStrings.Add(inItemInvIdsOff[index].ToString());
    NetworkManager.MakeRequest("iu", inStrings.ToArray(), true, false, true);
  }

  public static void RequestClothingBuy(string inShopDefID, string inDefID, int inColorIndex)
  {
    NetworkManager.MakeRequest("ib", new string[3]
    {
      inShopDefID,
      inDefID,
      inColorIndex.ToString()
    }, true, false, true);
  }

  public static void RecycleItem(int invId)
  {
    // Has the same two-field shape as RecycleItems called with a one-element array: the count "1",
    // then the id.
    NetworkManager.MakeRequest("ir", new string[2]
    {
      "1",
      invId.ToString()
    }, true, false, true);
  }

  public static void RecycleItems(int[] inInvIdArray)
  {
    // For [3,8] this sends ["2","3%8"]; an empty array sends ["0",""].
    string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(inInvIdArray, i => i.ToString()));
    NetworkManager.MakeRequest("ir", new string[2]
    {
      inInvIdArray.Length.ToString(),
      joinedInvIds
    }, true, false, true);
  }

  public static void RecycleAllItems()
  {
    NetworkManager.MakeRequest("ira", new string[0], true, false, true);
  }

  public static void RequestPetClothingBuy(string inShopDefID, string inDefID, int inColorIndex)
  {
    NetworkManager.MakeRequest("ipb", new string[3]
    {
      inShopDefID,
      inDefID,
      inColorIndex.ToString()
    }, true, false, true);
  }

  public static void RequestPetClothingRecycle(params int[] inInvIds)
  {
    string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(inInvIds, i => i.ToString()));
    NetworkManager.MakeRequest("ipr", new string[2]
    {
      inInvIds.Length.ToString(),
      joinedInvIds
    }, true, false, true);
  }

  public static void RequestPetClothingUse(List<int> inItemInvIdsOn, List<int> inItemInvIdsOff)
  {
    // Uses the same layout as RequestUseItems, sent under the pet command.
    List<string> inStrings = new List<string>();
    inStrings.Add(inItemInvIdsOn.Count.ToString());
    inStrings.Add(inItemInvIdsOff.Count.ToString());
    for (int index = 0; index < inItemInvIdsOn.Count; ++index)
      inStrings.Add(inItemInvIdsOn[index].ToString());
    for (int index = 0; index < inItemInvIdsOff.Count; ++index)
      inStrings.Add(inItemInvIdsOff[index].ToString());
    NetworkManager.MakeRequest("ipu", inStrings.ToArray(), true, false, true);
  }

  public static void AddOutfit(int[] inInvIds)
  {
    // Unlike the recycle requests, no count comes before the joined ids.
    string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(inInvIds, i => i.ToString()));
    NetworkManager.MakeRequest("ioa", new string[1]
    {
      joinedInvIds
    }, true, false, true);
  }

  public static void RemoveOutfit(int inIndex)
  {
    NetworkManager.MakeRequest("ior", new string[1]
    {
      inIndex.ToString()
    }, true, false, true);
  }
}
