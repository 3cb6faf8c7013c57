using System.Collections.Generic;

/// <summary>
/// One trade in progress: who the other player is, the item asked for and the items offered, and
/// whether this player started it.
/// </summary>
public class TradeInfo
{
	public bool isInitiator;
	public string otherUsername;
	public UserNameStatus usernameStatus;
	public TradeItem requestedItem;
	public List<TradeItem> offeredItems = new List<TradeItem>();
}

/// <summary>
/// The trade between two players: asking for another player's trade-list item with some of one's
/// own ("tr"), answering a request ("tra"/"trr"), cancelling ("trc"), and the server's outcome
/// (accepted, failed, completed). While a trade is open the player is marked busy on the server.
/// </summary>
public static class TradeManager
{
	public static TradeInfo currentTrade;
	public static string lastTradeUsername;
	public static UserNameStatus lastTradeUsernameStatus;

	private static readonly string[] TradeWindows = { "UI_Window_Trade_Request", "UI_Window_Trade_Requested", "UI_Window_Trade_Confirm", "UI_Window_Trade_Warning" };

	/// <summary>
	/// Asks inOwner for inWanted (an item of their trade list), offering inOffered.
	/// </summary>
	public static void RequestTrade(UserInfo inOwner, TradeItem inWanted, List<TradeItem> inOffered)
	{
		if (inOwner == null || inWanted == null)
		{
			return;
		}
		currentTrade = new TradeInfo();
		currentTrade.isInitiator = true;
		currentTrade.otherUsername = inOwner.GetUserName(false);
		currentTrade.usernameStatus = inOwner.userNameStatus;
		currentTrade.requestedItem = inWanted;
		currentTrade.offeredItems = new List<TradeItem>(inOffered ?? new List<TradeItem>());
		Remember(currentTrade);

		int wantIndex = inOwner.tradeItems != null ? inOwner.tradeItems.FindIndex(t => t.invId == inWanted.invId && t.type == inWanted.type) : -1;
		List<int> clothing = new List<int>();
		List<int> denItems = new List<int>();
		List<int> denAudio = new List<int>();
		List<int> petClothing = new List<int>();
		foreach (TradeItem item in currentTrade.offeredItems)
		{
			switch (item.type)
			{
				case TradeItemType.AvatarAccessory:
					clothing.Add(item.invId);
					break;
				case TradeItemType.DenAccessory:
					denItems.Add(item.invId);
					break;
				case TradeItemType.DenAudio:
					denAudio.Add(item.invId);
					break;
				case TradeItemType.PetAccessory:
					petClothing.Add(item.invId);
					break;
			}
		}
		FacilitatorXtHandler.SetBusyStatus(BusyStatus.Trading);
		TradeXtHandler.RequestTrade(currentTrade.otherUsername, wantIndex, inWanted.type, clothing, denItems, denAudio, petClothing);
	}

	/// <summary>
	/// Another player asks for one of this player's items. A player already trading refuses.
	/// </summary>
	public static void OnTradeRequest(string inInitiatorUserName, UserNameStatus inInitiatorStatus, TradeItem inRequestedItem, List<TradeItem> inOfferedItems)
	{
		if (currentTrade != null)
		{
			TradeXtHandler.RejectTrade();
			return;
		}
		currentTrade = new TradeInfo();
		currentTrade.isInitiator = false;
		currentTrade.otherUsername = inInitiatorUserName;
		currentTrade.usernameStatus = inInitiatorStatus;
		currentTrade.requestedItem = inRequestedItem;
		currentTrade.offeredItems = inOfferedItems ?? new List<TradeItem>();
		Remember(currentTrade);
		FacilitatorXtHandler.SetBusyStatus(BusyStatus.Trading);
		CoreMessageManager.SendMessageOld("OnTradeRequest", "trade", currentTrade);
		AJPWWindowManager.OpenWindow<UI_Window_Trade_Requested>("UI_Window_Trade_Requested", null);
	}

	/// <summary>
	/// The other player accepted this player's request: the trade now waits for the server's
	/// completion.
	/// </summary>
	public static void OnTradeAccepted()
	{
		CoreMessageManager.SendMessageOld("OnTradeAccepted", "trade", currentTrade);
		CoreMessageManager.SendMessageOld("Network.tresp", "success", true);
	}

	public static void OnTradeFailed(TradeFailureType inFailure)
	{
		EndTrade();
		CoreMessageManager.SendMessageOld("OnTradeFailed", "failureType", inFailure);
		CoreMessageManager.SendMessageOld("Network.tresp", "success", false);
	}

	/// <summary>
	/// The items came in (the handler already put them in the inventory): the trade ends and the
	/// success window shows them.
	/// </summary>
	public static void OnTradeCompleted(List<TradeItem> inReceivedItems)
	{
		EndTrade();
		CoreMessageManager.SendMessageOld("OnTradeCompleted", "items", inReceivedItems);
		CoreMessageManager.SendMessageOld("Network.tc", "items", inReceivedItems);
		UI_Window_Trade_Success.Open(inReceivedItems);
	}

	/// <summary>
	/// Withdraws this player's request, or declines the other player's.
	/// </summary>
	public static void CancelOrRejectTrade()
	{
		if (currentTrade == null)
		{
			return;
		}
		if (currentTrade.isInitiator)
		{
			TradeXtHandler.CancelTradeRequest();
		}
		else
		{
			TradeXtHandler.RejectTrade();
		}
		EndTrade();
	}

	public static void CloseTradeUI()
	{
		for (int i = 0; i < TradeWindows.Length; i++)
		{
			AJPWWindowManager.CloseWindow(TradeWindows[i], false);
		}
	}

	public static void ClearBusyStatus()
	{
		FacilitatorXtHandler.ClearBusyStatus();
	}

	private static void Remember(TradeInfo inTrade)
	{
		lastTradeUsername = inTrade.otherUsername;
		lastTradeUsernameStatus = inTrade.usernameStatus;
	}

	private static void EndTrade()
	{
		if (currentTrade != null)
		{
			Remember(currentTrade);
		}
		currentTrade = null;
		ClearBusyStatus();
	}
}
