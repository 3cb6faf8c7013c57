/// <summary>
/// Reads the gift code reply starting at index 3; the field at index 2 is not read.
/// </summary>
public class GiftCodeRedemptionMessage : XtMessage
{
    public GiftCodeRedemptionMessage(string[] inData)
        : base(inData, true)
    {
        int index = 3;
        this.Response = inData[index++];
        // Any value other than "0" means more gifts are waiting.
        this.MoreGifts = (inData[index++] != "0");
    }

    public string Response { get; private set; }

    public bool MoreGifts { get; private set; }
}
