/// <summary>
/// For a known user, reads a count and then pairs of inventory id and localized name, creating any
/// missing avatars; an unknown user ends parsing with nothing changed. For the local user, avatar
/// data is requested per avatar, with the last marked Last and all others First: three avatars give
/// First, First, Last.
/// </summary>
public class AvatarListMessage : XtMessage {

	public AvatarListMessage( string[] inData ) : base( inData, true ) {
		int startingIndex = 2;

		string userName = inData[ startingIndex++ ];
		
		UserInfo userInfo = UserInfo.GetByUserName(userName);
		if (userInfo == null)
			return;

		int numAvatars = int.Parse( inData[ startingIndex++ ] );
		for ( int i = 0; i < numAvatars; ++i ) {
			int invId = int.Parse( inData[ startingIndex++ ] );
			AvatarInfo avInfo = userInfo.GetAvatarByInvId( invId );
			if ( avInfo == null ) {
				avInfo = AvatarInfo.CreateAvatar( userInfo, invId );
			}
			avInfo.LocalizedName = inData[ startingIndex++ ];

			//*** Request avatar data on initial list load ***//
			if ( userName == UserInfo.Me.UserName ) {
				AvatarXtHandler.RequestAvatarData( avInfo, ( i == numAvatars - 1 ) ? AvatarDataItemListRequest.Last : AvatarDataItemListRequest.First );
			}
		}
	}
}
