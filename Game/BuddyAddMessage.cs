/// <summary>
/// Reads an add flag at index 2 and a username at index 3. The name status at index 4 is optional
/// and stays NewJammer when the message has only four fields.
/// </summary>
public class BuddyAddMessage : XtMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public string Username { get; private set; }
    public BuddyAddFlag BuddyAddFlag { get; private set; }
	public UserNameStatus UserNameStatus { get; private set; }
	// ──────────────────────────────────────────────────────────────────────────

	public BuddyAddMessage( string[] inData ) : base( inData, true ) {
        BuddyAddFlag = ( BuddyAddFlag )int.Parse( inData[ 2 ] );
        Username = inData[ 3 ];

        UserNameStatus = UserNameStatus.NewJammer;
        if ( inData.Length > 4 ) {
            UserNameStatus = (UserNameStatus)int.Parse( inData[ 4 ] );
        }
    }
}
