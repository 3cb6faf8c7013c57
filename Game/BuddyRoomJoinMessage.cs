/// <summary>
/// Status is true only when field 2 is "1", and only then is RoomName read from field 3; otherwise
/// RoomName stays null.
/// </summary>
public class BuddyRoomJoinMessage : XtMessage
{
	public BuddyRoomJoinMessage (string[] inData) : base (inData, true)
	{
		Status = (inData[2] == "1");
		
		if(Status) {
			RoomName = inData [3];
		}
	}
	
	public string RoomName { get; private set; }
	public bool Status { get; private set; }
}
