/// <summary>
/// What an account may say: nothing, canned bubbles only, or typed chat.
/// </summary>
public enum AccountChatType
{
	NoChat = 0,
	Bubble = 1,
	Typed = 2,
}
