/// <summary>
/// The message is built only through the base constructor; this class reads no fields itself.
/// </summary>
public class DenPrivacyKickMessage : XtMessage
{
    public DenPrivacyKickMessage(string[] inData) : base(inData, true)
    {
    }

    public int Rot { get; private set; }
    
    public string ActionDefID { get; private set; }
}
