/// <summary>
/// Pack loot kinds; NONE is -1, ALPHA 1 and RANDOM 2.
/// </summary>
public enum PackLootType
{
    NONE = -1,
    ALPHA = 1,
    RANDOM
}
