public class UserUnblockMessage : XtMessage
{
	/// <summary>
	/// Uses the same layout as the block message: a username from field 2, and Status true only
	/// when field 3 is "1".
	/// </summary>
	public UserUnblockMessage (string[] inData) : base (inData, true)
	{
		this.Username = inData [2];
		this.Status = (inData [3] == "1");
	}

	public string Username { get; private set; }
	public bool Status { get; private set; }
}
