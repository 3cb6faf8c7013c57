/// <summary>
/// Reply to "uar": status, then (on success) the auth token of the registered account.
/// </summary>
public class RegisterAccountMessage : XtMessage
{
	public RegisterAccountStatus Status { get; private set; }

	public string AuthToken { get; private set; }

	public RegisterAccountMessage(string[] inData) : base(inData)
	{
		int index = 2;
		Status = (RegisterAccountStatus)int.Parse(inData[index++]);
		if (inData.Length > index)
		{
			AuthToken = inData[index++];
		}
	}
}
