/// <summary>
/// Parses the sender's user id from entry 1 of the server data unless parsing is turned off.
/// </summary>
public class XtMessage : IMessage
{
	public string EventId { get; set; }

	public int FromUserId { get; private set; }

	public XtMessage(string[] inData, bool parseFromUserId = true)
	{
		if (parseFromUserId)
		{
			FromUserId = int.Parse(inData[1]);
		}
	}
}
