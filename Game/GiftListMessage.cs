/*
 * Builds the list of gifts from a count at index 2 followed by that many records. GiftInfo.Create
 * reads each record and moves the shared index past it.
 */
using System.Collections.Generic;

public class GiftListMessage : XtMessage
{
    public GiftListMessage(string[] inData)
        : base(inData, true)
    {
        this.Gifts = new List<GiftInfo>();
        int i = 2;
        int count = int.Parse(inData[i++]);
        for (int j = 0; j < count; j++)
        {
            // Records are packed one after another, so each Create must start where the previous
            // one stopped, which is why the index is passed by ref.
            GiftInfo giftInfo = GiftInfo.Create(inData, ref i);
            this.Gifts.Add(giftInfo);
        }
    }

    public List<GiftInfo> Gifts { get; private set; }
}
