/// <summary>
/// Built from an already parsed ChatMessage; Data is taken as the literal typed text.
/// </summary>
public class ChatTypedMessage : Message, ITaggedMessage
{
	public ChatTypedMessage(ChatMessage inMsg)
	{
		ChatUserId = inMsg.ChatUserId;
		TypedMessage = inMsg.Data;
	}

	public int ChatUserId { get; private set; }
	public string TypedMessage { get; private set; }

	// Tagging for ITaggedMessage is the chatting user's id
	public string GetTag()
	{
		return ChatUserId.ToString();
	}
}
