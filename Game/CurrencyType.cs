using System;

/// <summary>
/// Gems is 0, so a currency that is never set reads as Gems. Unity stores these by number.
/// </summary>
[Serializable]
public enum CurrencyType
{
	Gems 			= 0, // Premium currency
	Sapphires		= 1, // In game currency
	Tickets			= 2	// Event currency, mostly.
}
