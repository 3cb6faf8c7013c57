/// <summary>
/// Holds a new text for an existing message: the id at index 2 and the text at index 3.
/// </summary>
public class JagUpdateXtMessage : XtMessage
{
    public JagUpdateXtMessage(string[] inData)
        : base(inData, true)
    {
        this.MessageID = int.Parse(inData[2]);
        this.NewMessage = inData[3];
    }

    public int MessageID { get; private set; }

    public string NewMessage { get; private set; }
}
