/// <summary>
/// Reply to "lcg": status, then (on success) the new guest account's user name and the auth token
/// to log in with.
/// </summary>
public class CreateGuestAccountMessage : XtMessage
{
	public CreateGuestAccountStatus Status { get; private set; }

	public string Username { get; private set; }

	public string AuthToken { get; private set; }

	public CreateGuestAccountMessage(string[] inData) : base(inData)
	{
		int index = 2;
		Status = (CreateGuestAccountStatus)int.Parse(inData[index++]);
		if (Status >= CreateGuestAccountStatus.Success && inData.Length > index + 1)
		{
			Username = inData[index++];
			AuthToken = inData[index++];
		}
	}
}
