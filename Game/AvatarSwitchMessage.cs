/*
 * Parses a notice that a user switched to another avatar, or builds the same notice directly from
 * values. The message is tagged with the user's sfs id string.
 */
using UnityEngine;

public class AvatarSwitchMessage : XtMessage, ISuccessMessage, ITaggedMessage {

  // ──────────────────────────────────────────────────────────────────────────

  public bool Success { get; private set; }
  public string IssUserIdString { get; private set; }
  public AvatarInfo AvatarInfo { get; private set; }

  // ──────────────────────────────────────────────────────────────────────────

  public AvatarSwitchMessage(string[] inData) : base( inData, true ) {
    int startingIndex = 2;
    // Only "1" counts as success; if it is not "1", no further fields are read and AvatarInfo
    // stays null.
    Success = ( inData[ startingIndex++ ] == "1" ) ? true : false;
    if ( Success ) {
      IssUserIdString = inData[ startingIndex++ ];
      int SfsUserId = int.Parse( IssUserIdString );

      int invId = int.Parse(inData[startingIndex++]);
      UserInfo userInfo = UserInfo.GetBySfsUserId(SfsUserId);
      // A switch for an unknown user id, such as a player who just left, counts as a failed one:
      // there is no avatar to switch, and listeners read AvatarInfo on success.
      if ( userInfo == null ) {
        Success = false;
        return;
      }
      // A missing avatar is created so that listeners always get an AvatarInfo on success.
      AvatarInfo = userInfo.GetAvatarByInvId( invId );
      if ( AvatarInfo == null ) {
        AvatarInfo = AvatarInfo.CreateAvatar( userInfo, invId );
      }
      bool isMe = SfsUserId == UserInfo.Me.User.sfsUserId;
      // For the local user only the avatar is found or created: no appearance fields are read and
      // CurrentAvInfo is not set here. For other users, nine fields follow in this order.
      if( !isMe ) {
        userInfo.CurrentAvInfo = AvatarInfo;
        AvatarInfo.defID = inData[ startingIndex++ ];
        AvatarInfo.colorBody1DefID = inData[startingIndex++];
        AvatarInfo.colorBody2DefID = inData[startingIndex++];
        AvatarInfo.colorPatternDefID = inData[startingIndex++];
        AvatarInfo.colorEyeDefID = inData[startingIndex++];
        AvatarInfo.patternDefID = inData[startingIndex++];
        AvatarInfo.eyeDefID = inData[startingIndex++];
        AvatarInfo.hasEyelashes = inData[startingIndex++] == "1";
        AvatarInfo.LocalizedName = inData[ startingIndex++ ];
      }
    }
  }

  /// <summary>
  /// Builds a switch notice from values already known, with no raw data to parse, so none of the
  /// user or avatar records are updated.
  /// </summary>
  public AvatarSwitchMessage( bool inSucces, string inIssUserIdString, AvatarInfo inAvatarInfo ) : base( null, false ) {
    Success = inSucces;
    IssUserIdString = inIssUserIdString;
    AvatarInfo = inAvatarInfo;
  }
  
  public string GetTag() {
    return IssUserIdString;
  }
}
