/// <summary>
/// Holds a level change for a named user; the username doubles as the tag.
/// </summary>
public class LevelUpdateMessage : XtMessage, ITaggedMessage
{
    public LevelUpdateMessage(string[] data)
        : base(data, true)
    {
        this.Username = data[2];
        this.Level = int.Parse(data[3]);
    }

    /// <summary>
    /// Returns the username, so listeners tagged by user only receive their own user's updates.
    /// </summary>
    public string GetTag()
    {
        return this.Username;
    }

    public string Username { get; private set; }

    public int Level { get; private set; }
}
