/// <summary>
/// Chest content categories; ALL, at 0, comes before the four specific kinds.
/// </summary>
public enum EChestType
{
	ALL, 
	AVATAR_ACCESSORY, 
	DEN_ACCESSORY,
	GEMS,
	SAPPHIRES
}
