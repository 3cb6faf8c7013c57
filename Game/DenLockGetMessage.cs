/// <summary>
/// Reads a username from field 2; IsLocked is true only when field 3 is "1".
/// </summary>
public class DenLockGetMessage : XtMessage
{
    public DenLockGetMessage(string[] inData) : base(inData, true)
    {
        UserName = inData[2];
        IsLocked = inData[3] == "1";
    }

	public string UserName { get; private set; }

	public bool IsLocked { get; private set; }    
}
