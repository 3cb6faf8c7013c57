public class GiftRedeemMessage : XtMessage
{
    public GiftRedeemMessage(string[] inData)
        : base(inData, true)
    {
        int num = 2;
        this.GiftInvId = int.Parse(inData[num++]);
        this.NewItemInvId = int.Parse(inData[num++]);
    }

    public int GiftInvId { get; private set; }

    public int NewItemInvId { get; private set; }
}
