/// <summary>
/// Reads the daily gift reply: a "1" at index 2 means success, and only then is the inventory id at
/// index 3 parsed.
/// </summary>
public class DailyGiftMessage : XtMessage, ISuccessMessage
{
    public DailyGiftMessage(string[] inData)
        : base(inData, true)
    {
        this.Success = (inData[2] == "1");
        if (this.Success)
        {
            this.InvId = int.Parse(inData[3]);
        }
    }

    /// <summary>
    /// When Success is false, InvId stays 0 because index 3 is never read.
    /// </summary>
    public bool Success { get; private set; }

    public int InvId { get; private set; }
}
