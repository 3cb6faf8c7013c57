/// <summary>
/// Reads fixed fields at indices 2 to 5: username, online flag (only "1" means online), name status
/// and database user id. No shared user state is changed.
/// </summary>
public class BuddyAddConfirmMessage : XtMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public string Username { get; private set; }
	public bool IsOnline { get; private set; }
	public UserNameStatus UserNameStatus { get; private set; }
	public int DbUserId { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public BuddyAddConfirmMessage( string[] inData ) : base( inData, true ) {
		Username = inData[ 2 ];
		IsOnline = ( inData[ 3 ] == "1" ) ? true : false;
		this.UserNameStatus = ( UserNameStatus )int.Parse( inData[ 4 ] );
		DbUserId = int.Parse( inData[ 5 ] );
	}
}
