using System.Collections.Generic;

/// <summary>
/// Every field after the balance is a recycled room inventory id.
/// </summary>
public class DenRoomRecycleMessage : XtMessage, ICurrencyMessage
{
	public DenRoomRecycleMessage(string[] inData) : base(inData, true)
    {
		int i = 2;
		CurrencyBalance = int.Parse(inData[i++]);

		//Logically success is the inverse of the last message error, so success is handled in the base constructor.

		RecycledRoomInvIds = new List<int>();
		while (i < inData.Length)
		{
			RecycledRoomInvIds.Add(int.Parse(inData[i++]));
		}
	}

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get { return CurrencyType.Gems; } }

	public List<int> RecycledRoomInvIds { get;  private set; }
}
