/// <summary>
/// Short string codes naming which discipline applies: chat, trade and gifting, or suspension.
/// </summary>
public static class DisciplineType
{
    public const string Chat                    = "fc";
    public const string TradeAndGifting         = "fg";
    public const string Suspension              = "fb";
}
