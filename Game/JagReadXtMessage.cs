/// <summary>
/// Reads the reply to marking a message read: success when index 2 is "1", and the message id at
/// index 3.
/// </summary>
public class JagReadXtMessage : XtMessage
{
    public JagReadXtMessage(string[] inData)
        : base(inData, true)
    {
        this.Success = (inData[2] == "1");
        this.MessageID = int.Parse(inData[3]);
    }

    public bool Success { get; private set; }

    public int MessageID { get; private set; }
}
