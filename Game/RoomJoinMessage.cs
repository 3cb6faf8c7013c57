/// <summary>
/// Parses a room join reply; field 2 is "1" on success, then the room fields or an error code
/// follow.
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
		int num = 2;
		bool num2 = inData[num++] == "1";
		if (num2)
		{
			RoomName = inData[num++];
			RoomDefId = inData[num++];
			IssRoomId = int.Parse(inData[num++]);
			DisplayName = inData[num++];
			DisplayNameDefId = inData[num++];
			AvatarInvId = int.Parse(inData[num++]);
			// A shard field is read only if at least two entries remain; otherwise it comes from
			// the room name, e.g. "lobby#3" gives 3, and a name without '#' gives -1.
			if (inData.Length > num + 1)
			{
				Shard = int.Parse(inData[num++]);
				return;
			}
			string[] array = RoomName.Split('#');
			Shard = ((array.Length > 1) ? int.Parse(array[1]) : (-1));
		}
		else
		{
			ErrorMessage = inData[num++];
			// Error codes "N" and "LC" carry one extra field; other codes carry none.
			switch (ErrorMessage)
			{
			case "N":
				NewNodeIpOnNodeHop = inData[num++];
				break;
			case "LC":
				LanguageOnLanguageChange = (LanguageId)int.Parse(inData[num++]);
				break;
			}
		}
	}
}
