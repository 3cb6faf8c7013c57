/*
 * When the field at index 2 is "1", clears the local user's NeedsFastPass pending flag.
 */
using UnityEngine;

public class AvatarFastPassMessage : XtMessage, ISuccessMessage {
	// ──────────────────────────────────────────────────────────────────────────
	public AvatarFastPassMessage( string[] inData ) : base( inData, true ) {
		Success = inData[ 2 ] == "1";
        if (Success) {
          UserInfo.Me.SetPendingFlagsFromServer(AccountPendingFlag.NeedsFastPass, false);
        }
	}

	public bool Success { get; private set; }
}
