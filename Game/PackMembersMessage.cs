/// <summary>
/// Parses a pack id, a member count and that many member records from a shared index, and tags the
/// message with the pack id.
/// </summary>
public class PackMembersMessage : XtMessage, ITaggedMessage
{
    public PackMembersMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.PackId = int.Parse(data[index++]);
        // The count sizes the array, and each PackMemberInfo moves the index on to the next
        // record.
        this.Members = new PackMemberInfo[int.Parse(data[index++])];
        for (int i = 0; i < this.Members.Length; i++)
        {
            this.Members[i] = new PackMemberInfo(data, ref index);
        }
    }

    public int PackId { get; private set; }

    public PackMemberInfo[] Members { get; private set; }

    /// <summary>
    /// The tag is the pack id as text, so listeners can pick out a single pack's member lists.
    /// </summary>
    public string GetTag()
    {
        return this.PackId.ToString();
    }
}
