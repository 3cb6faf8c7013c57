/// <summary>
/// Gift that adds an amount after the base fields. CreateLocal builds a currency gift without
/// parsing, with id -1 and a Minigame sender by default.
/// </summary>
public class CurrencyGiftInfo : GiftInfo
{
	public int amount { get; protected set; }

	public override void Read(string[] inData, ref int inStartIndex)
	{
		base.Read(inData, ref inStartIndex);
		amount = int.Parse(inData[inStartIndex++]);
	}

	public static CurrencyGiftInfo CreateLocal(int inAmount, GiftFromType inFrom = GiftFromType.Minigame)
	{
		return new CurrencyGiftInfo
		{
			id = -1,
			fromType = inFrom,
			amount = inAmount,
			itemInvType = InventoryType.Currency
		};
	}
}
