/// <summary>
/// Local message that carries no data of its own.
/// </summary>
public class HideoutJoinRequestedMessage : Message
{
    public HideoutJoinRequestedMessage()
    {
    }
}
