/// <summary>
/// Built in code to announce a requested room join, with the room name and two flags that are
/// stored as given.
/// </summary>
public class RoomJoinRequestedMessage : Message
{
    public RoomJoinRequestedMessage(string inRoomName, bool inIsNodeHop, bool inIsFromBuddyCard)
    {
        this.RoomName = inRoomName;
        this.IsNodeHop = inIsNodeHop;
        this.IsFromBuddyCard = inIsFromBuddyCard;
    }

    public string RoomName { get; private set; }

    public bool IsNodeHop { get; private set; }

    public bool IsFromBuddyCard { get; private set; }
}
