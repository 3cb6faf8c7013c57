/// <summary>
/// Parses a join reply: a success flag, then a member record and, optionally, a pack record sharing
/// one moving index.
/// </summary>
public class PackJoinMessage : XtMessage, ISuccessMessage
{
    public PackJoinMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.Success = (data[index++] == "1");
        if (this.Success)
        {
            this.Member = new PackMemberInfo(data, ref index);
            // A "0" in place of the pack record means no pack follows.
            if (data[index] != "0")
            {
                // The check leaves the index unmoved, so parsing starts at that field.
                this.Pack = new PackInfo(data, ref index);
            }
        }
    }

    public bool Success { get; private set; }

    public PackMemberInfo Member { get; private set; }

    public PackInfo Pack { get; private set; }
}
