/*
 * Parses a feed list: a count at index 2, then entries parsed one after another with
 * PackFeedInfo.Parse through a shared index.
 */
using System.Collections.Generic;

public class PackFeedListMessage : XtMessage
{
    public PackFeedListMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        int count = int.Parse(data[index++]);
        this.feed = new List<PackFeedInfo>();
        for (int i = 0; i < count; i++)
        {
            PackFeedInfo packFeedInfo = PackFeedInfo.Parse(data, ref index);
            // Parse can return null; those entries are dropped, so the list can hold fewer items
            // than the count.
            if (packFeedInfo != null)
            {
                this.feed.Add(packFeedInfo);
            }
        }
    }

    public List<PackFeedInfo> feed { get; private set; }
}
