/// <summary>
/// Unlike the other buy messages here, this one parses the balance, currency type and inventory id
/// from fields 3 to 5 whether or not Success is set. Those fields must therefore hold integers even
/// on failure.
/// </summary>
public class DenItemBuyMessage : XtMessage, ISuccessMessage, ICurrencyMessage, IInventoryIDMessage 
{
	public DenItemBuyMessage(string[] inData) : base(inData, true)
    {
		Success = (inData[2] == "1");
		CurrencyBalance = int.Parse(inData[3]);
		CurrencyType = (CurrencyType)int.Parse(inData[4]);
		InventoryID = int.Parse(inData[5]);
	}

	public bool Success {get; private set;}

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get; private set; }

	public int InventoryID {get; private set;}
}
