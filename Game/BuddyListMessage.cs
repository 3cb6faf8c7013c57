/// <summary>
/// Reads two count-prefixed sections: online buddies, then offline buddies. An online entry has six
/// fields: username, name status, current avatar name, avatar database id (a long), account type
/// and database user id. An offline entry has four fields: username, name status, account type and
/// database user id. For each entry, UserInfo.Create is called with the name and status, and the
/// account type is stored on that user. Offline buddies are marked OFFLINE_ACTIVE.
/// </summary>
public class BuddyListMessage : XtMessage {
	
	public BuddyListMessage( string[] inData ) : base( inData, true ) {
		int startingIndex = 2;
		OnlineBuddies = new BuddyInfo[ int.Parse( inData[ startingIndex++ ] ) ];
		for ( int i = 0; i < OnlineBuddies.Length; ++i ) {
			string username = inData[ startingIndex++ ];
			var userNameStatus = (UserNameStatus)int.Parse( inData[ startingIndex++ ] );
            
            var userInfo = UserInfo.Create( username, userNameStatus );
			userInfo.userNameStatus = userNameStatus;
			OnlineBuddies[ i ] = new BuddyInfo( userInfo, OnlineStatus.ONLINE );

			OnlineBuddies[ i ].currentAvatarName = inData[ startingIndex++ ];
			OnlineBuddies[ i ].currentAvatarDbId = long.Parse( inData[ startingIndex++ ] );
			userInfo.accountType = ( AccountType )int.Parse( inData[ startingIndex++ ] );
			OnlineBuddies[ i ].dbUserId = int.Parse( inData[ startingIndex++ ] );
			
		}
		// offline buddies
		OfflineBuddies = new BuddyInfo[ int.Parse( inData[ startingIndex++ ] ) ];
		for ( int i = 0; i < OfflineBuddies.Length; ++i ) {
			string username = inData[ startingIndex++ ];
			var userNameStatus = (UserNameStatus)int.Parse( inData[ startingIndex++ ] );
            
            var userInfo = UserInfo.Create( username, userNameStatus);
			userInfo.userNameStatus = userNameStatus;
			OfflineBuddies[ i ] = new BuddyInfo( userInfo, OnlineStatus.OFFLINE_ACTIVE );
			userInfo.accountType = ( AccountType )int.Parse( inData[ startingIndex++ ] );
			OfflineBuddies[ i ].dbUserId = int.Parse( inData[ startingIndex++ ] );
		}
	}

	public BuddyInfo[] OnlineBuddies { get; private set; }
	public BuddyInfo[] OfflineBuddies { get; private set; }
}
