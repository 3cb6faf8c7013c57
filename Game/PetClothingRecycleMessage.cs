/// <summary>
/// Every field after the balance is a pet accessory inventory id removed locally.
/// </summary>
public class PetClothingRecycleMessage : XtMessage, ICurrencyMessage
{
	public PetClothingRecycleMessage(string[] inData) : base(inData, true)
    {
        int i = 2;
        CurrencyBalance = int.Parse(inData[i++]);

        //Logically success is the inverse of the last message error, so success is handled in the base constructor.

        while (i < inData.Length)
        {
            UserInfo.Me.RemovePetAccessoryFromInventory(int.Parse(inData[i++]));
        }
    }

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get { return CurrencyType.Gems; } }
}
