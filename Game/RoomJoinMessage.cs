/// <summary>
/// Parses a room join reply from entry 2. After a "1" flag come the room name, room def id, numeric
/// room id, display name, display name def id and avatar inventory id. With at least eleven
/// entries, entry 9 gives the shard; otherwise the shard is the number after '#' in the room name,
/// so "lobby#3" gives 3 and a name without '#' gives -1. Any other flag makes the next entry the
/// error code, where "N" adds a node address and "LC" adds a language id.
/// </summary>
public class RoomJoinMessage : XtMessage
{
	public string ErrorMessage { get; private set; }

	/// <summary>
	/// True when no error message was parsed, so a failed reply reports false here.
	/// </summary>
	public bool Success => ErrorMessage == null;

	public string RoomName { get; private set; }

	public string RoomDefId { get; private set; }

	public string DisplayName { get; private set; }

	public string DisplayNameDefId { get; private set; }

	public int IssRoomId { get; private set; }

	public int AvatarInvId { get; private set; }

	public int Shard { get; private set; }

	public string NewNodeIpOnNodeHop { get; private set; }

	public LanguageId LanguageOnLanguageChange { get; private set; }

	public RoomJoinMessage(string[] inData)
		: base(inData)
	{
		int offset = 2;
		if (inData[offset++] == "1")
		{
			RoomName = inData[offset++];
			RoomDefId = inData[offset++];
			IssRoomId = int.Parse(inData[offset++]);
			DisplayName = inData[offset++];
			DisplayNameDefId = inData[offset++];
			AvatarInvId = int.Parse(inData[offset++]);
			if (inData.Length > offset + 1)
			{
				Shard = int.Parse(inData[offset++]);
				return;
			}
			string[] roomNameParts = RoomName.Split('#');
			Shard = ((roomNameParts.Length > 1) ? int.Parse(roomNameParts[1]) : (-1));
		}
		else
		{
			ErrorMessage = inData[offset++];
			switch (ErrorMessage)
			{
			case "N":
				NewNodeIpOnNodeHop = inData[offset++];
				break;
			case "LC":
				LanguageOnLanguageChange = (LanguageId)int.Parse(inData[offset++]);
				break;
			}
		}
	}
}
