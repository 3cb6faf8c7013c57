/// <summary>
/// Reads the number of seconds until the lobby starts from index 2.
/// </summary>
public class LobbyCountdownMessage : XtMessage
{
    public LobbyCountdownMessage(string[] data)
        : base(data, true)
    {
        this.SecondsUntilStart = int.Parse(data[2]);
    }

    public int SecondsUntilStart { get; private set; }
}
