/// <summary>
/// Reads a purchase result: success when index 2 is "1", and only then a number of days from index
/// 3.
/// </summary>
public class PackStatusBuyMessage : XtMessage
{
    public PackStatusBuyMessage(string[] data)
        : base(data, true)
    {
        this.Success = (data[2] == "1");
        if (this.Success)
        {
            this.DaysOnSubscription = int.Parse(data[3]);
        }
    }

    public bool Success { get; private set; }

    /// <summary>
    /// Stays 0 when the purchase failed.
    /// </summary>
    public int DaysOnSubscription { get; private set; }
}
