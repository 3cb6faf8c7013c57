/// <summary>
/// Parses one pack record from index 2 and tags the message with that pack's id.
/// </summary>
public class PackGetMessage : XtMessage, ITaggedMessage
{
    public PackGetMessage(string[] data)
        : base(data, true)
    {
        int i = 2;
        this.Pack = new PackInfo(data, ref i);
    }

    public PackInfo Pack { get; private set; }

    public string GetTag()
    {
        // The pack id is turned into a string, so listeners compare tags as text.
        return (this.Pack == null) ? string.Empty : this.Pack.packId.ToString();
    }
}
