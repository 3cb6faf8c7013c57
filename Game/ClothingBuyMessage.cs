/// <summary>
/// Success is true when field 2 is "1", and only then are the balance, currency type and inventory
/// id parsed from fields 3, 4 and 5 in that order. On failure those properties keep their zero
/// defaults.
/// </summary>
public class ClothingBuyMessage : XtMessage, ICurrencyMessage, ISuccessMessage, IInventoryIDMessage
{
	public ClothingBuyMessage (string[] inData) : base (inData, true)
	{
		Success = (inData [2] == "1");
		

		if (Success) {
			CurrencyBalance = int.Parse (inData [3]);
			CurrencyType = (CurrencyType)int.Parse (inData [4]);
			InventoryID = int.Parse (inData [5]);
		}
	}

	public bool Success { get; private set; }

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get; private set; }

	public int InventoryID { get; private set; }
}
