public class PackJoinMessage : XtMessage, ISuccessMessage
{
    public PackJoinMessage(string[] data)
        : base(data, true)
    {
        int num = 2;
        this.Success = (data[num++] == "1");
        if (this.Success)
        {
            this.Member = new PackMemberInfo(data, ref num);
            // A "0" in place of the pack record means no pack follows.
            if (data[num] != "0")
            {
                this.Pack = new PackInfo(data, ref num);
            }
        }
    }

    public bool Success { get; private set; }

    public PackMemberInfo Member { get; private set; }

    public PackInfo Pack { get; private set; }
}
