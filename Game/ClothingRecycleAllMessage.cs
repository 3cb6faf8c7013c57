/// <summary>
/// Success is true when field 2 is "1". The new balance in field 3 is read only on success, and the
/// currency is always Gems.
/// </summary>
public class ClothingRecycleAllMessage : XtMessage, ISuccessMessage, ICurrencyMessage
{
	public ClothingRecycleAllMessage(string[] inData) : base(inData, true)
	{
		Success = (inData[2] == "1");

		if(Success)
		{
			CurrencyBalance = int.Parse(inData[3]);
		}
	}

	public bool Success {get; private set;}

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get { return CurrencyType.Gems; } }
}
