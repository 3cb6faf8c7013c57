/*
 * Applies a membership promotion to the user named at index 2, and does nothing else when that
 * user is unknown. For the local user, the XP bonus at index 3 is read and PromoteToMember is
 * called. Any other user only gets the PremiumMember account type. The tag is the username, set
 * before the lookup.
 */
using System;

public class AvatarMemberPromotionMessage : XtMessage, ITaggedMessage {

  // ──────────────────────────────────────────────────────────────────────────

	public string Username { get; private set; }

  // ──────────────────────────────────────────────────────────────────────────
	
	public AvatarMemberPromotionMessage( string[] inData ) : base( inData, true ) {
		Username = inData[ 2 ];
        UserInfo userInfo = UserInfo.GetByUserName( Username );
        if (userInfo == null) {
          return;
        }

        if( Username == UserInfo.Me.UserName ) {
			var pendingPromotionXpBonus = Int32.Parse( inData[ 3 ] );
			UserInfo.Me.PromoteToMember( pendingPromotionXpBonus );
		}
        else
        {
            userInfo.accountType = AccountType.PremiumMember;
        }
	}

	public string GetTag() {
		return Username;
	}

}
