/// <summary>
/// Success is true when field 2 is "1". Only then are the currency type and the balance read, in
/// the reverse of the clothing buy order, followed by the inventory id and the audio def looked up
/// in DenAudioChartData by field 6. On failure all of these stay at their defaults and Def is null.
/// </summary>
public class DenAudioBuyMessage : XtMessage, ISuccessMessage, ICurrencyMessage, IInventoryIDMessage
{	
	public DenAudioBuyMessage(string[] inData) : base(inData, true)
    {
		Success = (inData[2] == "1");

		if(Success)
		{
			CurrencyType = (CurrencyType)int.Parse(inData[3]);
			CurrencyBalance = int.Parse(inData[4]);
            InventoryID = int.Parse(inData[5]);
            Def = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(inData[6]);
        }
	}

	public bool Success {get; private set;}

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get; private set; }

	public int InventoryID { get; private set; }
    public DenAudioDef Def { get; private set; }
}
