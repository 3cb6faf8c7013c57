/// <summary>
/// Reads the requester's username at index 2. The name status at index 3 is optional and stays
/// NewJammer when it is absent.
/// </summary>
public class BuddyAddRequestMessage : XtMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public string Username { get; private set; }
	public UserNameStatus UserNameStatus { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public BuddyAddRequestMessage( string[] inData ) : base( inData, true ) {
		Username = inData[ 2 ];

		UserNameStatus = UserNameStatus.NewJammer;
		if (inData.Length > 3)
		{
			UserNameStatus = (UserNameStatus) int.Parse(inData[3]);
        }
    }
}
