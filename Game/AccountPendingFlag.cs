/// <summary>
/// Account states the server keeps as bits of one number and sends with the login parameters.
/// </summary>
[System.Flags]
public enum AccountPendingFlag
{
	None = 0,
	NeedsFastPass = 1,
	TutorialCompleted = 2,
	AccountRegistered = 4,
}
