/// <summary>
/// Chooses between two ways of communicating: Chat 0 or JAG 1.
/// </summary>
public enum CommunicationMethod
{
	Chat,
	JAG,
}
