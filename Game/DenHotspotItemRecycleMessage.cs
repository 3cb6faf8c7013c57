using System.Collections.Generic;

/// <summary>
/// Every field after the balance is a recycled hotspot inventory id.
/// </summary>
public class DenHotspotItemRecycleMessage : XtMessage, ICurrencyMessage {

	public DenHotspotItemRecycleMessage(string[] inData) : base(inData, true) {
		int i = 2;
		
		CurrencyBalance = int.Parse(inData[i++]);
		
		//Logically success is the inverse of the last message error, so success is handled in the base constructor.
		
		InvIds = new List<int>();
		while (i < inData.Length) {
			InvIds.Add(int.Parse(inData[i++]));
		}
	}

	public List<int> InvIds { get; private set; }

	public int CurrencyBalance { get; private set; }
	public CurrencyType CurrencyType { get  { return CurrencyType.Gems; } }
}
