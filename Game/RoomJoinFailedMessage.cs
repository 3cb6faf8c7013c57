/// <summary>
/// Holds a failed room join's error text and def id, plus an optional new node address and language
/// that default to null and English when not supplied.
/// </summary>
public class RoomJoinFailedMessage : Message
{
	public string ErrorMessage { get; private set; }

	public string ErrorDefId { get; private set; }

	public string NewNodeIpOnNodeHop { get; private set; }

	public LanguageId LanguageOnLanguageChange { get; private set; }

	public RoomJoinFailedMessage(string inErrorMessage, string inErrorDefId, string inNewNodeIpOnNodeHop = null, LanguageId inLanguageOnLanguageChange = LanguageId.English)
	{
		ErrorMessage = inErrorMessage;
		ErrorDefId = inErrorDefId;
		NewNodeIpOnNodeHop = inNewNodeIpOnNodeHop;
		LanguageOnLanguageChange = inLanguageOnLanguageChange;
	}
}
