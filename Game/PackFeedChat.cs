/// <summary>
/// Pack chat feed entry that reads one message field after the shared header fields.
/// </summary>
public class PackFeedChat : PackFeedInfo
{
	public string Message
	{
		get;
		private set;
	}

	public bool IsBubbleChat
	{
		get;
		private set;
	}

	public PackFeedChat(string feedType, string[] data, ref int index)
		: base(feedType, string.Empty, data, ref index)
	{
		// Extract Data
		string data2 = data[index++];

		// Try to find a valid localization string
		int locStrTmp = 0;
		// Text that parses as an integer, e.g. "12", flags a bubble chat; Message keeps the raw
		// text either way.
		if(int.TryParse(data2, out locStrTmp))
		{
			IsBubbleChat = true;
			Message = data2;
		}
		else
		{
			Message = data2;
		}
	}

	public override string ToString ()
	{
		return Message;
	}
}
