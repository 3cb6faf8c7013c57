/// <summary>
/// Reads a username, an avatar slot id and an item count, and keeps the raw fields in Data. When an
/// avatar matches that user and slot, the fields from index 5 on go to
/// Xt.ClothingHandler.CreateAvatarItemsFromData for that avatar. AvatarInvId holds the slot id. The
/// tag is the user's sfsUserId as text, or null when no user matches the name.
/// </summary>
public class ClothingInUseListMessage : XtMessage, ITaggedMessage {
	
	public ClothingInUseListMessage (string[] inData) : base (inData, true) {
		int i = 2;
		Username = inData [i++];
		int slotId = int.Parse (inData [i++]);
		int numItems = int.Parse (inData [i++]);
		AvatarInvId = slotId;
		Data = inData;
		
		AvatarInfo = global::AvatarInfo.GetByUserNameAndId(Username, slotId);
		if (AvatarInfo != null) {
			Xt.ClothingHandler.CreateAvatarItemsFromData(inData, numItems, i, AvatarInfo.userInfo, AvatarInfo);
		}

		IssUserIdString = UserInfo.GetByUserName(Username)?.sfsUserId.ToString();
	}
	
	public string GetTag() {
		return IssUserIdString;
	}
	
	public string Username { get; private set; }
	public AvatarInfo AvatarInfo { get; private set; }
	public int AvatarInvId { get; private set; }
	public string[] Data { get; private set; }
	public string IssUserIdString { get; private set; }
}
