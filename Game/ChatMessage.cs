/// <summary>
/// Parses a chat packet into sender id, raw data and chat type, which the chat wrapper classes then
/// read. int.Parse throws if field 2 or field 4 is not an integer.
/// </summary>
public class ChatMessage : XtMessage
{
	public ChatMessage(string[] inData)
		: base(inData, true)
	{
		// Format is <action>|<1=error>|<chatting_user_id>|<data>|<type>
		ChatUserId = int.Parse(inData[2]);
		ChatType = (ChatType)int.Parse(inData[4]);
		Data = inData[3];
	}

	public int ChatUserId { get; private set; }
	public string Data { get; private set; }
	public ChatType ChatType { get; private set; }
}
