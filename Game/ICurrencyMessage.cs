/// <summary>
/// Read-only view of a message's currency balance and which currency it is.
/// </summary>
public interface ICurrencyMessage
{
	int					CurrencyBalance { get; }
	CurrencyType		CurrencyType 	{ get; }
}
