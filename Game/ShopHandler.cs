/*
 * Sends shop requests to the server under the codes $cx, $is and $bb and turns the matching
 * replies into dispatcher messages. Each reply holds its code at index 0, and the handlers read
 * their fields from index 2 on. A success flag of "1" comes first, and balances follow only on
 * success.
 */
using UnityEngine;

public class ShopHandler : XtHandlerBase
{
	public static void RequestCurrencyExchange(string currencyExchangeDefId)
	{
		NetworkManager.MakeRequest("$cx", new[] { currencyExchangeDefId });
	}

	public static void RequestInventorySlotIncrease(InventoryType itemType)
	{
		NetworkManager.MakeRequest("$is", new[] { ((int)itemType).ToString() });
	}

	public static void RequestBundleBuy(string bundleDefId)
	{
		NetworkManager.MakeRequest("$bb", new[] { bundleDefId });
	}

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "$cx": HandleCurrencyExchange(inData); break;
			case "$is": HandleInventorySlotIncrease(inData); break;
			case "$bb": HandleBundleBuy(inData); break;
		}
	}

	/// <summary>
	/// On success the reply carries two balance/currency pairs, source then target. Each pair is
	/// broadcast as its own Network.cu message after Network.$cx. For data [$cx, x, 1, 50, 2, 10,
	/// 3], that is balance 50 of currency 2, then balance 10 of currency 3.
	/// </summary>
	private static void HandleCurrencyExchange(string[] inData)
	{
		int index = 2;

		bool success = inData[index++] == "1";

		MessageDispatcher.SendDictionaryMessage("Network.$cx", new object[] {
			"success", success,
		});

		if (success)
		{
			int balanceFrom = int.Parse(inData[index++]);
			CurrencyType currencyTypeFrom = (CurrencyType)int.Parse(inData[index++]);

			MessageDispatcher.SendDictionaryMessage("Network.cu", new object[] {
				"currencyBalance", balanceFrom,
				"currencyType", currencyTypeFrom,
			});

			int balanceTo = int.Parse(inData[index++]);
			CurrencyType currencyTypeTo = (CurrencyType)int.Parse(inData[index++]);

			MessageDispatcher.SendDictionaryMessage("Network.cu", new object[] {
				"currencyBalance", balanceTo,
				"currencyType", currencyTypeTo,
			});
		}
	}

	/// <summary>
	/// A failure still sends Network.$is, with inventoryType Unknwon and value -1 as placeholders.
	/// On success the new sapphire balance is published first, then the inventory type and its new
	/// value are read.
	/// </summary>
	private static void HandleInventorySlotIncrease(string[] inData)
	{
		int index = 2;

		bool success = inData[index++] == "1";
		InventoryType inventoryType = InventoryType.Unknwon;
		int value = -1;

		if (success)
		{
			// currencyBalance
			int balanceSapphires = int.Parse(inData[index++]);
			MessageDispatcher.SendDictionaryMessage("Network.cu", new object[] { "currencyBalance", balanceSapphires, "currencyType", CurrencyType.Sapphires });

			// itemType
			inventoryType = (InventoryType)int.Parse(inData[index++]);

			// itemTypeNum
			value = int.Parse(inData[index++]);
		}

		MessageDispatcher.SendDictionaryMessage("Network.$is", new object[] {
			"success", success,
			"inventoryType", inventoryType,
			"value", value,
		});
	}

	private static void HandleBundleBuy(string[] inData)
	{
		// Only the flag at index 2 is read; any other field in the reply is not passed on.
		MessageDispatcher.SendDictionaryMessage("Network.$bb", new object[] {
			"success", inData[2] == "1"
		});
	}
}
