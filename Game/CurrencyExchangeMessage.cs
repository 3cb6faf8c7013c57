/// <summary>
/// Parses a currency exchange reply from entry 2: a "1" success flag, then two balance and
/// currency-type pairs in entries 3 to 6; on failure the balances keep their defaults.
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
		int index = 2;
		Success = inData[index++] == "1";
		if (Success)
		{
			CurrencyBalanceOne = int.Parse(inData[index++]);
			CurrencyTypeOne = (CurrencyType)int.Parse(inData[index++]);
			CurrencyBalanceTwo = int.Parse(inData[index++]);
			CurrencyTypeTwo = (CurrencyType)int.Parse(inData[index++]);
		}
	}
}
