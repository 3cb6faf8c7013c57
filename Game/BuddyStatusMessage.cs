/// <summary>
/// Reads fixed fields at indices 2 to 6: username, name status, online flag (only "1" means
/// online), status flag and new username. No shared user state is touched.
/// </summary>
public class BuddyStatusMessage : XtMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public string Username { get; private set; }
	public string NewUsername { get; private set; }
	public UserNameStatus UserNameStatus { get; private set; }
	public bool IsOnline { get; private set; }
	public BuddyStatusFlag BuddyStatusFlag { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public BuddyStatusMessage( string[] inData ) : base( inData, true ) {
		Username = inData[ 2 ];
		this.UserNameStatus = ( UserNameStatus )int.Parse( inData[ 3 ] );
		IsOnline = ( inData[ 4 ] == "1" ) ? true : false;
		BuddyStatusFlag = ( BuddyStatusFlag )int.Parse( inData[ 5 ] );
		NewUsername = inData[6];
	}
}
