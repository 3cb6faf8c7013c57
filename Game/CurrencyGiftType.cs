using System;

/// <summary>
/// The values are explicit and sparse: 0, 3, 4 and 16. Any other number cast to this type matches
/// no member.
/// </summary>
[Serializable]
public enum CurrencyGiftType
{
	None			= 0,	// no gift type specified
	InGameMod		= 3,	// new writer tool .loc 
	WebAdminPanel	= 4,	// new writer tool .loc 
	Tutorial		= 16	// used by GM tool
}
