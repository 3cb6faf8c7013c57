/// <summary>
/// Wraps a ChatMessage whose Data is a localization def id. GetMessage looks the text up in
/// LocalizationChartData on every call, and the tag is the chatting user's id as text.
/// </summary>
public class ChatBubbleMessage : Message, ITaggedMessage
{
    public ChatBubbleMessage(ChatMessage inMsg)
    {
        ChatUserId = inMsg.ChatUserId;
        DefId = inMsg.Data; 
    }

    public int ChatUserId { get; private set; }
    public string DefId { get; private set; }

    // Tagging for ITaggedMessage is the chatting user's id
    public string GetTag()
    {
        return ChatUserId.ToString();
    }

    public string GetMessage() 
    {
        return LocalizationChartData.GetString(DefId);
    }
}
