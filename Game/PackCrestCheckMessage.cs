/// <summary>
/// Casts the integer at index 2 to a PackResponse for the crest check.
/// </summary>
public class PackCrestCheckMessage : XtMessage
{
    public PackCrestCheckMessage(string[] data)
        : base(data, true)
    {
        this.PackResponse = (PackResponse)int.Parse(data[2]);
    }

    public PackResponse PackResponse { get; private set; }
}
