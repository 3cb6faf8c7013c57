/*
 * Sends party list and join requests, and answers an "sl" reply by broadcasting Network.sl without
 * reading its fields; other replies are ignored.
 */
using System.Collections.Generic;

public class PartyHandler : XtHandlerBase
{
    private static Dictionary<string, int> sExtMessageSlotDict = null;

	public static void RequestList()
	{
		NetworkManager.MakeRequest("sl", new string[0], detachFromCPRWebView: true, directlyToQueue: false, forceSend: true);
	}

	public static void RequestJoin(string inPartyDefID)
	{
		// The party def ID is the only request parameter.
		NetworkManager.MakeRequest("sj", new string[] { inPartyDefID }, detachFromCPRWebView: true, directlyToQueue: false, forceSend: true);
	}

	public override void HandleMessage (string[] inData)
	{
		switch (inData[0])
		{
			case "sl":
				HandleList(inData);
				break;
		}
	}

	static void HandleList(string[] inData)
	{
		MessageDispatcher.SendMessage("Network.sl");
	}
}
