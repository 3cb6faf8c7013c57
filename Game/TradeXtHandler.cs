/*
 * Builds trade requests as flat string arrays in which each count comes before the items it
 * describes, so variable-length lists can be split by position. RequestTrade and RequestSetTrade
 * carry lists. The other requests send only a user name or nothing.
 */
using System.Collections.Generic;

/*
 * This file is for requests the client makes to the server.
 */
public static class TradeXtHandler
{
	public static void RequestTradeList(string inUserName)
	{
		NetworkManager.MakeRequest("tl", new string[1] { inUserName }, true, false, true);
	}

	/// <summary>
	/// The layout is: user name, item type as an integer, wanted index, then four counts, then the
	/// ids. Counts and ids both follow the order clothing, pet clothing, den item, den audio. That
	/// differs from the parameter order, which puts the den lists before pet clothing. For example,
	/// clothing ids {5,6} with the other lists empty gives [name, type, index, "2", "0", "0", "0",
	/// "5", "6"].
	/// </summary>
	public static void RequestTrade(string inUserName, int inWantItemIndex, TradeItemType inItemType, List<int> inClothingInvIds, List<int> inDenItemInvIds, List<int> inDenAudioInvIds, List<int> inPetClothingInvIds)
	{
		int clothingCount = inClothingInvIds.Count;
		int petClothingCount = inPetClothingInvIds.Count;
		int denItemCount = inDenItemInvIds.Count;
		int denAudioCount = inDenAudioInvIds.Count;

		List<string> itemInvIds = new List<string>();
		itemInvIds.Add(inUserName);
		itemInvIds.Add(((int)inItemType).ToString());
		itemInvIds.Add(inWantItemIndex.ToString());
		itemInvIds.Add(clothingCount.ToString());
		itemInvIds.Add(petClothingCount.ToString());
		itemInvIds.Add(denItemCount.ToString());
		itemInvIds.Add(denAudioCount.ToString());
		for (int i = 0; i < clothingCount; i++)
		{
			itemInvIds.Add(inClothingInvIds[i].ToString());
		}
		for (int i = 0; i < petClothingCount; i++)
		{
			itemInvIds.Add(inPetClothingInvIds[i].ToString());
		}
		for (int i = 0; i < denItemCount; i++)
		{
			itemInvIds.Add(inDenItemInvIds[i].ToString());
		}
		for (int i = 0; i < denAudioCount; i++)
		{
			itemInvIds.Add(inDenAudioInvIds[i].ToString());
		}
		NetworkManager.MakeRequest("tr", itemInvIds.ToArray(), true, false, true);
	}

	/// <summary>
	/// Removals are written before additions, although the parameters list additions first. Each
	/// block is a count followed by type and inventory id pairs. For example, removing one item of
	/// type 1 with id 9 and adding none gives ["1", "1", "9", "0"].
	/// </summary>
	public static void RequestSetTrade(List<TradeItem> inItemsToAdd, List<TradeItem> inItemsToRemove)
	{
		List<string> itemsInAndOut = new List<string>();
		itemsInAndOut.Add(inItemsToRemove.Count.ToString());
		for (int i = 0; i < inItemsToRemove.Count; i++)
		{
            itemsInAndOut.Add(((int)inItemsToRemove[i].type).ToString());
            itemsInAndOut.Add(inItemsToRemove[i].invId.ToString());
		}

		itemsInAndOut.Add(inItemsToAdd.Count.ToString());
		for (int i = 0; i < inItemsToAdd.Count; i++)
		{
			itemsInAndOut.Add(((int)inItemsToAdd[i].type).ToString());
			itemsInAndOut.Add(inItemsToAdd[i].invId.ToString());
		}
		NetworkManager.MakeRequest("ts", itemsInAndOut.ToArray(), true, false, true);
	}

	public static void AcceptTrade()
	{
		NetworkManager.MakeRequest("tra", new string[0], true, false, true);
	}

	public static void RejectTrade()
	{
		NetworkManager.MakeRequest("trr", new string[0], true, false, true);
	}

	public static void CancelTradeRequest()
	{
		NetworkManager.MakeRequest("trc", new string[0], true, false, true);
	}
}
