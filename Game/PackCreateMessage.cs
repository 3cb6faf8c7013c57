/// <summary>
/// Reads the pack creation reply. On success, a member record and then a pack record are parsed
/// back to back from a shared index; on failure, only a response code follows.
/// </summary>
public class PackCreateMessage : XtMessage, ISuccessMessage
{
    public PackCreateMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.Success = (data[index++] == "1");
        if (this.Success)
        {
            // The member must be parsed first, because PackInfo starts where PackMemberInfo leaves
            // the index.
            this.Member = new PackMemberInfo(data, ref index);
            this.Pack = new PackInfo(data, ref index);
        }
        else
        {
            // Only set on failure; after a success, PackResponse keeps its default value.
            this.PackResponse = (PackResponse)int.Parse(data[index++]);
        }
    }

    public bool Success { get; private set; }

    public PackResponse PackResponse { get; private set; }

    /// <summary>
    /// Null on failure, like Pack.
    /// </summary>
    public PackMemberInfo Member { get; private set; }

    public PackInfo Pack { get; private set; }
}
