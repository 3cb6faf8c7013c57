using UnityEngine;

/*
 * This file is for requests the client makes to the server.
 */
public static class ShopXtHandler
{
	public static void RequestCurrencyExchange(string currencyExchangeDefId)
	{
		// Shop commands use a '$' prefix.
		NetworkManager.MakeRequest("$cx", new string[]{currencyExchangeDefId}, true, false, true);
	}

	public static void RequestInventorySlotIncrease(InventoryType itemType)
	{
		NetworkManager.MakeRequest("$is", new string[]{((int)itemType).ToString()}, true, false, true);
	}

	/// Buys a specific bundle. 
	public static void RequestBundleBuy(string bundleDefId)
	{
		NetworkManager.MakeRequest("$bb", new string[]{bundleDefId}, true, false, true);
	}
}
