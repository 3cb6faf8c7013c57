/// <summary>
/// Has no fields beyond what the XtMessage base constructor reads.
/// </summary>
public class LobbyAbortMessage : XtMessage
{
    public LobbyAbortMessage(string[] data)
        : base(data, true)
    {
    }
}
