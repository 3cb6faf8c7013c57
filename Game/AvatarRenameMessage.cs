/// <summary>
/// Success holds when the field at index 2 is anything but "0". On success, that same field is
/// parsed as the sfs user id. The inventory id at index 3 picks the avatar, and index 4 gives its
/// new localized name. A user or avatar that is not found stops parsing early and leaves the later
/// properties null.
/// </summary>
public class AvatarRenameMessage : XtMessage, ISuccessMessage, ITaggedMessage {

	// ──────────────────────────────────────────────────────────────────────────

	public bool Success { get; private set; }
	public string Username { get; private set; }
	public AvatarInfo AvatarInfo { get; private set; }

	public AvatarRenameMessage( string[] inData ) : base( inData, true ) {
		Success = inData[ 2 ] != "0";
		if ( !Success ) {
			return;
		}

		UserInfo userInfo = UserInfo.GetBySfsUserId( int.Parse( inData[ 2 ] ) );
		if ( userInfo == null ) {
			return;
		}

		Username = userInfo.GetUserName( false );
		
		AvatarInfo = userInfo.GetAvatarByInvId( int.Parse( inData[ 3 ] ) );
		if ( AvatarInfo == null ) {
			return;
		}
		
		AvatarInfo.LocalizedName = inData[ 4 ];
	}

	public string GetTag() {
		return Username;
	}
}
