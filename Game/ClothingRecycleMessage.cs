/// <summary>
/// Every field after the balance is an inventory id removed from the local player.
/// </summary>
public class ClothingRecycleMessage : XtMessage, ICurrencyMessage {
	
	public ClothingRecycleMessage (string[] inData) : base (inData, true)
	{
		int i = 2;
		CurrencyBalance = int.Parse (inData [i++]);
		
		//Logically success is the inverse of the last message error, so success is handled in the base constructor.

		while(i < inData.Length) {
			UserInfo.Me.RemoveAvatarAccessoryFromInventory(int.Parse(inData[i++]));
		}
	}
	
	public int CurrencyBalance { get; private set; }
	/// <summary>
	/// Recycling always reports gems.
	/// </summary>
	public CurrencyType CurrencyType { get { return CurrencyType.Gems; } }
}
