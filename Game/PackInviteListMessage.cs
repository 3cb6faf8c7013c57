/// <summary>
/// Parses a count at index 2, then that many join requests in the same layout as
/// PackInviteInfoMessage.
/// </summary>
public class PackInviteListMessage : XtMessage
{
    public PackInviteListMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.requests = new PackJoinRequestInfo[int.Parse(data[index++])];
        for (int i = 0; i < this.requests.Length; i++)
        {
            // PackManager.myPackInfo is checked again for every element, so all elements use the
            // same layout only if it stays the same while parsing.
            if (PackManager.myPackInfo == null)
            {
                this.requests[i] = PackJoinRequestInfo.ParseForUser(data, ref index);
            }
            else
            {
                this.requests[i] = PackJoinRequestInfo.ParseForPack(data, ref index);
            }
        }
    }

    public PackJoinRequestInfo[] requests { get; private set; }
}
