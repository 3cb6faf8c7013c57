/// <summary>
/// Parses a gem balance at index 2, then treats every remaining field as an avatar inventory id and
/// removes each from the local user. With no trailing fields, nothing is removed.
/// </summary>
public class AvatarKillMessage : XtMessage, ICurrencyMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public AvatarKillMessage( string[] inData ) : base( inData, true ) {
		int startingIndex = 2;
		CurrencyBalance = int.Parse( inData[ startingIndex++ ] );
		CurrencyType = CurrencyType.Gems;
		
		while ( startingIndex < inData.Length ) {
			int avatarInvId = int.Parse( inData[ startingIndex++ ] );
			UserInfo.Me.User.RemoveAvatar( avatarInvId );
		}
	}
}
