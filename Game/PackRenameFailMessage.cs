/// <summary>
/// Keeps the failure text at index 2 as a raw string.
/// </summary>
public class PackRenameFailMessage : XtMessage
{
    public PackRenameFailMessage(string[] data)
        : base(data, true)
    {
        this.Failure = data[2];
    }

    public string Failure { get; private set; }
}
