/// <summary>
/// Splits a ChatMessage's Data at its first '|', so "wave|x|y" gives EmoteDefId "wave" and
/// OptionalData "x|y". With no '|', all of Data becomes the emote id and OptionalData stays null;
/// the tag is the sender's id.
/// </summary>
public class ChatEmoteMessage : Message, ITaggedMessage
{
	public ChatEmoteMessage(ChatMessage inMsg)
	{
		ChatUserId = inMsg.ChatUserId;

		int splitIndex = inMsg.Data.IndexOf('|');
		
		if(splitIndex >= 0)
		{
			EmoteDefId = inMsg.Data.Substring(0, splitIndex);
			OptionalData = inMsg.Data.Substring(splitIndex + 1);
		}
		else
		{
			EmoteDefId = inMsg.Data;
		}
	}

	public int ChatUserId { get; private set; }
	public string EmoteDefId { get; private set; }
	public string OptionalData { get; private set; }

	public string GetTag()
	{
		return ChatUserId.ToString();
	}
}
