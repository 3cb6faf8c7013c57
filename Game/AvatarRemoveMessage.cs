/*
 * Reads an sfs user id string at index 2 and, for a known user, clears both the current avatar and
 * the current avatar info. The message is tagged with the raw id string either way.
 */
using UnityEngine;

public class AvatarRemoveMessage : XtMessage, ITaggedMessage{

	// ──────────────────────────────────────────────────────────────────────────

	public string IssUserIdString { get; private set; }

	// ──────────────────────────────────────────────────────────────────────────

	public AvatarRemoveMessage( string[] inData ) : base( inData, true ) {
		IssUserIdString = inData[ 2 ];

		UserInfo userInfo = UserInfo.GetBySfsUserId( int.Parse( IssUserIdString ) );
		if ( userInfo != null ) {
			userInfo.CurrentAvatar = null;
			userInfo.CurrentAvInfo = null;
		}
	}

	public string GetTag() {
		return IssUserIdString;
	}
}
