/// <summary>
/// Reports a pack member's online state: the UUID at index 2, and online when index 3 is "1".
/// </summary>
public class PackMemberStatusMessage : XtMessage
{
    public PackMemberStatusMessage(string[] data)
        : base(data, true)
    {
        this.UUID = data[2];
        this.Online = (data[3] == "1");
    }

    public string UUID { get; private set; }

    public bool Online { get; private set; }
}
