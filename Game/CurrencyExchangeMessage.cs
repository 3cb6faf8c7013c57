/// <summary>
/// Reply to a currency exchange; on success it carries two balances, each followed by its currency
/// type.
/// </summary>
public class CurrencyExchangeMessage : XtMessage, ISuccessMessage
{
	public bool Success { get; private set; }

	public int CurrencyBalanceOne { get; private set; }

	public CurrencyType CurrencyTypeOne { get; private set; }

	public int CurrencyBalanceTwo { get; private set; }

	public CurrencyType CurrencyTypeTwo { get; private set; }

	public CurrencyExchangeMessage(string[] inData)
		: base(inData)
	{
		int num = 2;
		// On failure the balances and types keep their defaults of zero.
		Success = inData[num++] == "1";
		if (Success)
		{
			CurrencyBalanceOne = int.Parse(inData[num++]);
			CurrencyTypeOne = (CurrencyType)int.Parse(inData[num++]);
			CurrencyBalanceTwo = int.Parse(inData[num++]);
			CurrencyTypeTwo = (CurrencyType)int.Parse(inData[num++]);
		}
	}
}
