/// <summary>
/// Reads the removed buddy's username at index 2; nothing else is read or changed.
/// </summary>
public class BuddyRemoveMessage : XtMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public string Username { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public BuddyRemoveMessage( string[] inData ) : base( inData, true ) {
		Username = inData[ 2 ];
	}

}
