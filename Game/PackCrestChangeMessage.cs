/// <summary>
/// Success is true only when index 2 is exactly "1".
/// </summary>
public class PackCrestChangeMessage : XtMessage
{
    public PackCrestChangeMessage(string[] data)
        : base(data, true)
    {
        this.Success = (data[2] == "1");
    }

    public bool Success { get; private set; }
}
