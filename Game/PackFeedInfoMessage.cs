/// <summary>
/// Parses a single feed entry with PackFeedInfo.Parse, starting at index 2.
/// </summary>
public class PackFeedInfoMessage : XtMessage
{
    public PackFeedInfoMessage(string[] data)
        : base(data, true)
    {
        int index = 2;
        this.feed = PackFeedInfo.Parse(data, ref index);
    }

    public PackFeedInfo feed { get; private set; }
}
