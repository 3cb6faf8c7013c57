/// <summary>
/// Sends treasure-hunt requests to the server. Each call goes through NetworkManager.MakeRequest
/// with a short command code, its string arguments and the same three flags. Start sends the avatar
/// id, converted to text, ahead of the hunt def id. Reset sends an empty argument array.
/// </summary>
public static class TreasureHuntXtHandler
{
	public static void StartTreasureHunt(string inTreasureHuntDefId, int inAvatarId)
	{
		NetworkManager.MakeRequest("js", new string[] { inAvatarId.ToString(), inTreasureHuntDefId }, true, false, true);
	}

	public static void CancelTreasureHunt(string inTreasureHuntDefId)
	{
		NetworkManager.MakeRequest("jc", new string[] { inTreasureHuntDefId }, true, false, true);
	}

	public static void PrizePickedForTreasureHunt(string inTreasureHuntDefId)
	{
		NetworkManager.MakeRequest("jp", new string[] { inTreasureHuntDefId }, true, false, true);
	}

	public static void FinishTreasureHunt(string inTreasureHuntDefId)
	{
		NetworkManager.MakeRequest("jf", new string[] { inTreasureHuntDefId }, true, false, true);
	}

	public static void ResetTreasureHunts()
	{
		NetworkManager.MakeRequest("jr", new string[0], true, false, true);
	}
}
