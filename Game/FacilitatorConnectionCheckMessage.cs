/// <summary>
/// Carries no fields of its own; everything it holds comes from the XtMessage base constructor.
/// </summary>
public class FacilitatorConnectionCheckMessage : XtMessage
{
    public FacilitatorConnectionCheckMessage(string[] inData)
        : base(inData, true)
    {
    }
}
