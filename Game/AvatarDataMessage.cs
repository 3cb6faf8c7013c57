/*
 * Parses avatar appearance data for a user named in the message, and finds or creates that user
 * and the avatar with the sent inventory id before applying the appearance. The tag is the user's
 * sfs id as a string, so listeners can match the message to a user.
 */
using UnityEngine;

public class AvatarDataMessage : XtMessage, ITaggedMessage {

  public string IssUserIdString { get; private set; }
  public AvatarInfo AvInfo { get; private set; }


  public AvatarDataMessage(string[] inData) : base(inData, true) {

    // Fields start at index 2: username, name status, name bar data, then the appearance block.
    int index = 2;

    string username = inData[index++];
    var usernameStatus = (UserNameStatus)int.Parse(inData[index++]);
    int nameBarData = int.Parse(inData[index++]);

    var newAvInfo = AvatarAppearanceInfo.Parse(inData, ref index);
    
    UserInfo userInfo = UserInfo.GetByUserName(username);
    if (userInfo == null) {
      userInfo = UserInfo.Create(username, usernameStatus);
    }

    userInfo.nameBarData = nameBarData;
    userInfo.userNameStatus = usernameStatus;

    AvInfo = userInfo.GetAvatarByInvId(newAvInfo.invId);
    if (AvInfo == null) {
      AvInfo = AvatarInfo.CreateAvatar(userInfo, newAvInfo.invId);
    }

    AvInfo.SetAppearance(newAvInfo);
    IssUserIdString = userInfo.sfsUserId.ToString();
  }

  public string GetTag() {
    return IssUserIdString;
  }
}
