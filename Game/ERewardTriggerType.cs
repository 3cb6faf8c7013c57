/**
 * Defines how the server determines if a player qualifies for  a reward
 */
public enum ERewardTriggerType
{
	GreaterOrEqual,			// PlayerObjectValue >= TriggerValue
	LessOrEqual,			// PlayerObjectValue <= TriggerValue
	/// <summary>
	/// For example, the value 11 (binary 1011) has three bits set, so it meets a trigger of 3.
	/// </summary>
	NumBitsSet,				// ((Bits_Set(PlayerObjectValue)) == TriggerValue)
	IsBitSet				// ((PlayerObjectValue >> TriggerValue) == 1)
}
