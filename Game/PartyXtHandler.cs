/*
 * Sends a party join request under "sj" with the party def id, adding a second argument "1" only
 * when the debug flag is set.
 */
using UnityEngine;

public static class PartyXtHandler
{
	public static void RequestJoin(string inPartyDefID, bool debugIgnorePartyAvailability = false)
	{
		string[]  arguments = null;
		if (debugIgnorePartyAvailability)
		{
			arguments = new string[2] { inPartyDefID, "1" };
		}
		else
		{
			arguments = new string[1] { inPartyDefID };
		}
		NetworkManager.MakeRequest("sj", arguments, true, false, true);
	}
}
