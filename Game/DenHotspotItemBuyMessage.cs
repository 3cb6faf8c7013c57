/// <summary>
/// The server constructor reads Success from field 2, and only on success reads the balance, the
/// currency type and the inventory id in that order. The second constructor builds a local instance
/// from a fixed two-field array and sets only InventoryID, so Success stays false and the currency
/// fields stay at their defaults.
/// </summary>
public class DenHotspotItemBuyMessage : XtMessage, ISuccessMessage, ICurrencyMessage, IInventoryIDMessage {
	
	public DenHotspotItemBuyMessage(string[] inData) : base(inData, true) {
		int i = 2;
		Success = (inData[i++] == "1") ? true : false;
		
		if(Success)
		{
			CurrencyBalance = int.Parse(inData[i++]);
			CurrencyType = (CurrencyType)int.Parse(inData[i++]);
			InventoryID = int.Parse(inData[i++]);
		}
	}

	// Local message used to create a client-side hotspot item
	public DenHotspotItemBuyMessage(int inInvId) : base(new string[] { "0", "-1" }, true) {
		InventoryID = inInvId;
	}

	public bool Success { get; private set; } 
	
	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get; private set; }
	
	public int InventoryID { get; private set; }
}
