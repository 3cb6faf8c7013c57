/// <summary>
/// Sends user-variable requests: a get with no arguments, and a set that carries the def id, the
/// value as text, and "1" or "0" for the bit state.
/// </summary>
public static class UserVarXtHandler
{
	public static void RequestUserVars()
	{
		NetworkManager.MakeRequest("zg", new string[0], true, false, true);
	}

	public static void SetUserVar(string inDefID, int inValue, bool inBitState = true)
	{
		NetworkManager.MakeRequest("zs", new string[] { inDefID, inValue.ToString(), (!inBitState) ? "0" : "1" }, true, false, true);
	}

	public static void Debug_ResetUserVarsAndAchievements()
	{
	}
}
