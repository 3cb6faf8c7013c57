/// <summary>
/// Descriptive state for the user name collection API call.
/// This describes the state of the user name status
/// on the server for a given user.
/// </summary>
public enum UserNameStatus
{
	/// <summary>
	/// Unknown is -1, so a field that is never set reads as GuestJammer (0), not Unknown.
	/// </summary>
	Unknown		= -1,
    GuestJammer = 0,    // Still guest, username is default "Jammer123456"
    NewJammer	= 1,    // New user, username is new, but not validated.
    Moderated   = 2,    // Moderated (validated) user.  Can login via the classic login.
    OffensiveUserName = 3,  // The name was refused as offensive; a stand-in name is shown instead.
}
