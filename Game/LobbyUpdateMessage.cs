/// <summary>
/// Reports a user joining ("1" at index 2) or leaving (any other value), with the username at index
/// 3.
/// </summary>
public class LobbyUpdateMessage : XtMessage
{
    public LobbyUpdateMessage(string[] data)
        : base(data, true)
    {
        this.Joined = (data[2] == "1");
        this.Username = data[3];
    }

    public bool Joined { get; private set; }

    public string Username { get; private set; }
}
