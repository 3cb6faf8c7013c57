using LitJson;

/// <summary>
/// What the login screen keeps from a successful socket login: the account name, its database
/// and socket user ids, whether it is a guest, and the raw login parameters.
/// </summary>
public class LoginObj
{
	public string userName;
	public int dbUserId;
	public int sfsUserId;
	public bool isGuest;
	public JsonData loginParams;

	public LoginObj(JsonData inLoginParams)
	{
		loginParams = inLoginParams;
		userName = (string)inLoginParams["userName"];
		dbUserId = UserInfo.Me.DbUserId;
		sfsUserId = UserInfo.Me.sfsUserId;
		isGuest = UserInfo.Me.IsGuest;
	}
}
