/// <summary>
/// Carries a joined room's level and display names along with the reply that produced them.
/// RoomName reads from that reply and falls back to the room manager's current room name when no
/// reply was given.
/// </summary>
public class RoomJoinSuccessMessage : Message
{
	public LevelDef LevelDef { get; private set; }

	public string DisplayName { get; private set; }

	public string DisplayNameDefId { get; private set; }

	public RoomJoinMessage OriginalMessage { get; private set; }

	public string RoomName
	{
		get
		{
			if (OriginalMessage != null)
			{
				return OriginalMessage.RoomName;
			}
			return SingletonManagerBase<RoomManager>.instance.CurrentRoomName;
		}
	}

	public RoomJoinSuccessMessage(LevelDef inLevelDef, string inDisplayName, string inDisplayNameDefId, RoomJoinMessage inMessage)
	{
		LevelDef = inLevelDef;
		DisplayName = inDisplayName;
		DisplayNameDefId = inDisplayNameDefId;
		OriginalMessage = inMessage;
	}
}
