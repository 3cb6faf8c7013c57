/// <summary>
/// Rates an adjusted chat message as Invalid 0, Valid 1 or SuperNaughty 2.
/// </summary>
public enum ChatAdjustResult
{
    Invalid,
    Valid,
    SuperNaughty
}
