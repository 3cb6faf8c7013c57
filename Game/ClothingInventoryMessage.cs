/// <summary>
/// Reads an item count at field 2, then has ClothingHandler build the local user's avatar items
/// from field 3 on, with no avatar passed.
/// </summary>
public class ClothingInventoryMessage : XtMessage
{
	public ClothingInventoryMessage (string[] inData) : base (inData, true)
	{
		int i = 2;
		int numItems = int.Parse (inData [i++]);
		Xt.ClothingHandler.CreateAvatarItemsFromData(inData, numItems, i, UserInfo.Me.User, null);
	}
}
