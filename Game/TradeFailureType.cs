/// <summary>
/// Trade failure reasons starting at 1, from Rejected 1 through DifferentShards 6.
/// </summary>
public enum TradeFailureType
{
	Rejected = 1,
	NotAvailable,
	Busy,
	InventoryFull,
	Canceled,
    DifferentShards
}
