/// <summary>
/// What a buddy status push ("bs", field 5) reports: a log in/out, or a change of user name.
/// </summary>
public enum BuddyStatusFlag
{
	LOGIN = 0,
	USERNAME_CHANGE = 1,
}
