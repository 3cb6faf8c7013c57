/// <summary>
/// Reads a username, a pet slot id and an item count. When a pet matches that user and slot, the
/// fields from index 5 on go to Xt.ClothingHandler.CreatePetItemsFromData for that pet. The tag is
/// the owning user's sfsUserId as text.
/// </summary>
public class PetClothingInUseListMessage : XtMessage, ITaggedMessage
{
	public PetClothingInUseListMessage(string[] inData) : base(inData, true)
    {
		int i = 2;
		Username = inData[i++];
		int petSlotId = int.Parse(inData[i++]);
		int numItems = int.Parse(inData[i++]);

		PetInfo = global::PetInfo.GetByUserNameAndId(Username, petSlotId);

		if (PetInfo != null)
		{
			Xt.ClothingHandler.CreatePetItemsFromData(inData, numItems, i, PetInfo.userInfo, PetInfo);
		}

		IssUserIdString = UserInfo.GetByUserName(Username).sfsUserId.ToString();
	}

	public string Username { get; private set; }
	public PetInfo PetInfo { get; private set; }
	public string IssUserIdString { get; private set; }

	public string GetTag()
	{
		return IssUserIdString;
	}
}
