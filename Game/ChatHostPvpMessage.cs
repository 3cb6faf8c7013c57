/// <summary>
/// Takes the sender id and a minigame def id from a ChatMessage. IsClear is true when the def id is
/// "0", and the tag is the sender's id as text.
/// </summary>
public class ChatHostPvpMessage : Message, ITaggedMessage {
	public ChatHostPvpMessage(ChatMessage inMsg) {
		FromUserId = inMsg.ChatUserId;
		MinigameDefId = inMsg.Data;
	}
	
	public int FromUserId { get; private set; }
	public string MinigameDefId { get; private set; }
	public bool IsClear { get { return MinigameDefId == "0"; } }
	
	public string GetTag() {
		return FromUserId.ToString();
	}
}
