using System.Collections.Generic;

/// <summary>
/// Pet version of the avatar changed-list: slot, username, counts, then added and changed ids.
/// </summary>
public class PetClothingChangedListMessage : XtMessage, ITaggedMessage
{
	public PetClothingChangedListMessage(string[] inData) : base(inData, true)
    {

        int i = 2;
        int slotId = int.Parse(inData[i++]);
        string username = inData[i++];

        IssUserIdString = UserInfo.GetByUserName(username).sfsUserId.ToString();

        PetInfo = global::PetInfo.GetByUserNameAndId(username, slotId);
        // With no matching pet the counts are not read and nothing changes.
        if (PetInfo != null)
        {
            int numAddedItems = int.Parse(inData[i++]);
            int numChangedItems = int.Parse(inData[i++]);

            List<int> addedItems = new List<int>();
            List<int> changedItems = new List<int>();

            // Both id lists are read before either is applied, so the field order is fixed.
            for (int x = 0; x < numAddedItems; x++)
            {
                addedItems.Add(int.Parse(inData[i++]));
            }

            for (int y = 0; y < numChangedItems; y++)
            {
                changedItems.Add(int.Parse(inData[i++]));
            }

            for (int a = 0; a < addedItems.Count; a++)
            {
                ClothingInfo info = PetInfo.userInfo.GetPetClothingByInvId(addedItems[a]);

                // Ids missing from the owner's pet clothing are skipped.
                if (info != null)
                {
                    PetInfo.SetEquipped(info, true);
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
                ClothingInfo info = PetInfo.userInfo.GetPetClothingByInvId(changedItems[a]);

                if (info != null)
                {
                    PetInfo.SetEquipped(info, false);
                }
                else
                {
                    //We send out clothing in use lists when someone moves between land and den.  In the den, the displayed clothing state does not correspond
                    //to the local player's inventory.  Since we don't want to send clothing lists periodically, this is how we will handle the state when the
                    //clothing in use list gets called.  Whenever a new item is in the clothing list, we will have to both equip it, because it can come from another avatar, which
                    //we do not "equip" (just change worn and visual state).  It can also come from the local player, in which case the client has already recored the changes and we don't have to do anything locally.
                }
            }
        }
    }

	public string IssUserIdString { get; private set; }
	public PetInfo PetInfo { get; private set; }

	public string GetTag()
	{
		return IssUserIdString;
	}
}
