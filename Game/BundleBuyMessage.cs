/// <summary>
/// Parses a bundle purchase reply: entry 2 is "1" on success, and only then do entries 3 and 4 give
/// the new balance and currency type.
/// </summary>
public class BundleBuyMessage : XtMessage, ISuccessMessage, ICurrencyMessage
{
	public bool Success { get; private set; }

	public int CurrencyBalance { get; private set; }

	public CurrencyType CurrencyType { get; private set; }

	public BundleBuyMessage(string[] inData)
		: base(inData)
	{
		Success = inData[2] == "1";
		if (Success)
		{
			CurrencyBalance = int.Parse(inData[3]);
			CurrencyType = (CurrencyType)int.Parse(inData[4]);
		}
	}
}
