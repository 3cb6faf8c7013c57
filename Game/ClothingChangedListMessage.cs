using System.Collections.Generic;

/// <summary>
/// Added ids are equipped and changed ids unequipped, in that order.
/// </summary>
public class ClothingChangedListMessage : XtMessage, ITaggedMessage
{
	public ClothingChangedListMessage (string[] inData) : base (inData, true) {
		int i = 2;
		int slotId = int.Parse (inData[i++]);
		string username = inData [i++];
		
		// The tag is resolved before the avatar lookup, so an unknown username fails here even
		// when the avatar would be missing.
		IssUserIdString = UserInfo.GetByUserName(username).sfsUserId.ToString();
		
		AvatarInfo = global::AvatarInfo.GetByUserNameAndId(username, slotId);
		// When no avatar matches, the count fields are never read and nothing changes.
		if(AvatarInfo != null) {
			int numAddedItems = int.Parse (inData [i++]);
			int numChangedItems = int.Parse (inData [i++]);
			
			List<int> addedItems = new List<int>();
			List<int> changedItems = new List<int>();
			
			// All ids are read first, so the indexes follow added count then changed count; for
			// example counts 2 and 1 take five fields after the counts.
			for(int x = 0; x < numAddedItems; x++) {
				addedItems.Add(int.Parse(inData[i++]));
			}

			for (int y = 0; y < numChangedItems; y++) {
				changedItems.Add(int.Parse(inData[i++]));
			}


			for (int a = 0; a < addedItems.Count; a++)
			{
				ClothingInfo info = AvatarInfo.userInfo.GetAvatarAccessoryByInvId(addedItems[a]);
				
				// An id missing from the owner's accessories is skipped.
				if (info != null)
				{
					AvatarInfo.SetEquipped(info, true);
				}
				else
				{
					//We send out clothing in use lists when someone moves between land and den.  In the den, the displayed clothing state does not correspond
					//to the local player's inventory.  Since we don't want to send clothing lists periodically, this is how we will handle the state when the
					//clothing in use list gets called.  Whenever a new item is in the clothing list, we will have to both equip it, because it can come from another avatar, which
					//we do not "equip" (just change worn and visual state).  It can also come from the local player, in which case the client has already recored the changes and we don't have to do anything locally.
				}
			}

			for (int a = 0; a < changedItems.Count; a++)
			{
				ClothingInfo info = AvatarInfo.userInfo.GetAvatarAccessoryByInvId(changedItems[a]);
				
				if (info != null)
				{
					AvatarInfo.SetEquipped(info, false);
				}
				else
				{
					//We send out clothing in use lists when someone moves between land and den.  In the den, the displayed clothing state does not correspond
					//to the local player's inventory.  Since we don't want to send clothing lists periodically, this is how we will handle the state when the
					//clothing in use list gets called.  Whenever a new item is in the clothing list, we will have to both equip it, because it can come from another avatar, which
					//we do not "equip" (just change worn and visual state).  It can also come from the local player, in which case the client has already recored the changes and we don't have to do anything locally.
				}
			}


			//check if this one is me and update avatar info if so, since the inventory state isn't updated on the client when avatar outfit changed.
			if (AvatarInfo == UserInfo.Me.User.CurrentAvInfo)
			{
				// The save runs only when the avatar serializes to a non-empty string.
				string saveStr = AvatarInfo.ToBase64String();
				if (!string.IsNullOrEmpty(saveStr))
				{
					AccountListManager.instance.SaveAvatarInfo(AvatarInfo.userInfo);
				}
			}
		}
	}

	public string IssUserIdString { get; private set; }
	public AvatarInfo AvatarInfo { get; private set; }
	
	public string GetTag() {
		return IssUserIdString;
	}
}
