/// <summary>
/// Grows one of the local user's inventory limits by an amount sent by the server: the type name at
/// index 2 picks the limit and index 3 gives the increase.
/// </summary>
public class FacilitatorInventorySizeIncreaseMessage : XtMessage
{
    public FacilitatorInventorySizeIncreaseMessage(string[] inData)
        : base(inData, true)
    {
        // The amount is parsed before the type is checked, so a type that matches no case still
        // needs a valid integer here.
        int sizeIncrease = int.Parse(inData[3]);
        string inventoryType = inData[2];
        switch (inventoryType)
        {
            case InventoryType.Avatar:
                // The increase is added to the current limit: MaxAvatars 10 with an increase of 2
                // becomes 12. A type matching no case changes nothing.
                UserInfo.Me.MaxAvatars += sizeIncrease;
                break;
            case InventoryType.Clothing:
                UserInfo.Me.MaxClothingItems += sizeIncrease;
                break;
            case InventoryType.Den:
                UserInfo.Me.MaxDenRooms += sizeIncrease;
                break;
            case InventoryType.DenItem:
                UserInfo.Me.MaxDenItems += sizeIncrease;
                break;
        }
    }

    /// <summary>
    /// These are the type names the server may send; the switch compares them exactly, so case
    /// matters.
    /// </summary>
    private static class InventoryType
    {
        public const string Avatar = "avatar";

        public const string Clothing = "clothing";

        public const string Den = "den";

        public const string DenItem = "den_item";
    }
}
