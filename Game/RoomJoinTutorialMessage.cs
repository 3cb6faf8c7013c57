/// <summary>
/// Reports success when entry 2 of the server data is "1".
/// </summary>
public class RoomJoinTutorialMessage : XtMessage
{
	public bool Success { get; private set; }

	public RoomJoinTutorialMessage(string[] inData)
		: base(inData)
	{
		Success = inData[2] == "1";
	}
}
