/// <summary>
/// Wraps an array of deleted message ids built in code; the array reference is kept as given.
/// </summary>
public class JagDeleteMessage : Message
{
    public JagDeleteMessage(int[] inDeletedMessageIDs)
    {
        this.DeletedMessageIDs = inDeletedMessageIDs;
    }

    public int[] DeletedMessageIDs { get; private set; }
}
