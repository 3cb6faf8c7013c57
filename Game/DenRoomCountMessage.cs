/// <summary>
/// Reads the den's user count from field 2, the entering flag from field 3 (set only when it is
/// "1") and that user's name from field 4.
/// </summary>
public class DenRoomCountMessage : XtMessage
{
    public DenRoomCountMessage(string[] inData) : base(inData, true)
    {
        NumUsersInDen = int.Parse(inData[2]);
		EnteringDen = (inData[3] == "1");
		UserName = inData[4];
    }

    public int NumUsersInDen { get; private set; }
    public bool EnteringDen { get; private set; }
    public string UserName { get; private set; }
}
