public class PackCreateMessage : XtMessage, ISuccessMessage
{
    public PackCreateMessage(string[] data)
        : base(data, true)
    {
        int num = 2;
        // On success the member record comes first, then the pack record. On failure only a
        // response code follows.
        this.Success = (data[num++] == "1");
        if (this.Success)
        {
            this.Member = new PackMemberInfo(data, ref num);
            this.Pack = new PackInfo(data, ref num);
        }
        else
        {
            this.PackResponse = (PackResponse)int.Parse(data[num++]);
        }
    }

    public bool Success { get; private set; }

    public PackResponse PackResponse { get; private set; }

    public PackMemberInfo Member { get; private set; }

    public PackInfo Pack { get; private set; }
}
