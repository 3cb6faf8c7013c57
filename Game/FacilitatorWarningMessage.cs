/// <summary>
/// Holds a chat warning: user id, severity, risk value and tag, parsed from indices 2 to 5. The
/// warning is not applied to any local state here.
/// </summary>
public class FacilitatorWarningMessage : XtMessage
{
    public FacilitatorWarningMessage(string[] inData)
        : base(inData, true)
    {
        this.UserId = int.Parse(inData[2]);
        // Integers are cast straight to the enums, so values outside the defined members pass
        // through as they are.
        this.ChatSeverity = (ChatSeverity)int.Parse(inData[3]);
        this.Risk = int.Parse(inData[4]);
        this.ChatTag = (ChatTag)int.Parse(inData[5]);
    }

    public int UserId { get; private set; }

    public ChatSeverity ChatSeverity { get; private set; }

    public int Risk { get; private set; }

    public ChatTag ChatTag { get; private set; }
}
