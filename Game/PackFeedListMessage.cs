using System.Collections.Generic;

public class PackFeedListMessage : XtMessage
{
    public PackFeedListMessage(string[] data)
        : base(data, true)
    {
        int num = 2;
        int num2 = int.Parse(data[num++]);
        this.feed = new List<PackFeedInfo>();
        for (int i = 0; i < num2; i++)
        {
            PackFeedInfo packFeedInfo = PackFeedInfo.Parse(data, ref num);
            // Null results from parsing are skipped, so the list can be shorter than the count.
            if (packFeedInfo != null)
            {
                this.feed.Add(packFeedInfo);
            }
        }
    }

    public List<PackFeedInfo> feed { get; private set; }
}
