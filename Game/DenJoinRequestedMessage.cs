/// <summary>
/// Local message that carries only a den room name supplied by the caller.
/// </summary>
public class DenJoinRequestedMessage : Message
{
    public DenJoinRequestedMessage(string inDenRoomName)
    {
        DenRoomName = inDenRoomName;
    }

    public string DenRoomName { get; private set; }
}
