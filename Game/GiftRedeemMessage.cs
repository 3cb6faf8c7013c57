/// <summary>
/// Reads two inventory ids from indexes 2 and 3: the redeemed gift's and the new item's.
/// </summary>
public class GiftRedeemMessage : XtMessage
{
    public GiftRedeemMessage(string[] inData)
        : base(inData, true)
    {
        int index = 2;
        this.GiftInvId = int.Parse(inData[index++]);
        this.NewItemInvId = int.Parse(inData[index++]);
    }

    public int GiftInvId { get; private set; }

    public int NewItemInvId { get; private set; }
}
