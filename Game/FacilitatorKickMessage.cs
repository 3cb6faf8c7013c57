/// <summary>
/// Has no fields beyond what the XtMessage base constructor reads.
/// </summary>
public class FacilitatorKickMessage : XtMessage
{
    public FacilitatorKickMessage(string[] inData)
        : base(inData, true)
    {
    }
}
