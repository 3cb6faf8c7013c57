using System.Collections.Generic;

/// <summary>
/// Every field after the balance is a recycled inventory id; the list is empty when none follow.
/// </summary>
public class DenItemRecycleMessage : XtMessage, ICurrencyMessage
{
	public DenItemRecycleMessage(string[] inData) : base(inData, true)
    {
		int i = 2;
		CurrencyBalance = int.Parse(inData[i++]);

		//Logically success is the inverse of the last message error, so success is handled in the base constructor.

		RecycledItemInvIds = new List<int>();
		while (i < inData.Length)
		{
			RecycledItemInvIds.Add(int.Parse(inData[i++]));
		}
	}

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get { return CurrencyType.Gems; } }

	public List<int> RecycledItemInvIds { get;  private set; }
}
