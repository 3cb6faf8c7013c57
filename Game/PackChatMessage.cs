/// <summary>
/// Any value at index 2 other than "0" counts as success.
/// </summary>
public class PackChatMessage : XtMessage, ISuccessMessage
{
    public PackChatMessage(string[] data)
        : base(data, true)
    {
        this.Success = (data[2] != "0");
    }

    public bool Success { get; private set; }
}
