/// <summary>
/// Reads an item count at field 2, then has ClothingHandler build the local user's pet items from
/// field 3 on, with no pet passed.
/// </summary>
public class PetClothingInventoryMessage : XtMessage
{
	public PetClothingInventoryMessage(string[] inData) : base(inData, true)
    {
		int i = 2;
		int numItems = int.Parse(inData[i++]);

		Xt.ClothingHandler.CreatePetItemsFromData(inData, numItems, i, UserInfo.Me.User, null);
	}
}
