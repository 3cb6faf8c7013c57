/// <summary>
/// Reads only whether the server is draining; this is true only when index 2 is exactly "1".
/// </summary>
public class FacilitatorVersionMessage : XtMessage
{
    public FacilitatorVersionMessage(string[] inData)
        : base(inData, true)
    {
        this.IsDraining = (inData[2] == "1");
    }

    public bool IsDraining { get; private set; }
}
