/*
 * Builds outgoing account requests for guest creation, registration and user name availability as
 * ordered string parameter lists sent through NetworkManager.MakeRequest, and parses the matching
 * replies. HandleMessage routes each reply by its first field. Each handler reads from index 2
 * onward, turns the status code into an enum or int, and broadcasts a named dictionary message
 * through MessageDispatcher for listeners to react to. A successful registration also takes the
 * local user out of guest state.
 */
using System.Collections.Generic;

public class CreateAccountXtHandler : XtHandlerBase
{
	private static Dictionary<string, int> sExtMessageSlotDict = null;

    public static void RequestCreateGuestAccount(CreateAccountInfo inInfo)
    {
		// Parameter order is positional: language, client version, avatar def ID, three name def
		// IDs, then the Unity RuntimePlatform value as an integer.
		List<string> params1 = new List<string>();
        params1.Add( "0" ); // lang
        params1.Add( SingletonManagerBase<GlobalSettingsManager>.instance.version );
        params1.Add( inInfo.avDefID );
        params1.Add( inInfo.avNameDefID1.ToString() );
        params1.Add( inInfo.avNameDefID2.ToString() );
        params1.Add( inInfo.avNameDefID3.ToString() );
		params1.Add( ((int)UnityEngine.Application.platform).ToString() );
		
        NetworkManager.MakeRequest("lcg", params1.ToArray(),
                                   detachFromCPRWebView: false, directlyToQueue: false, forceSend: false);
    }

	
    public static void RequestRegisterAccount(RegisterAccountInfo inRegisterInfo)
    {
	
        // The password is encrypted first, and only the encrypted form goes into the parameters.
        string encryptedPassword = NetworkManager.EncryptPassword(inRegisterInfo.password, true);
        List<string> params1 = new List<string>();

		params1.Add(inRegisterInfo.userName);
		params1.Add(inRegisterInfo.email);
		params1.Add (encryptedPassword);
		
		// A negative month marks the birthday as unset and sends an empty field; otherwise the
		// date is formatted month/day/year, so month 3, day 14, year 2010 becomes "3/14/2010".
		if (inRegisterInfo.birthdayMonth < 0)
		{
			params1.Add(string.Empty);
		}
		else
		{
			params1.Add(string.Format("{0}/{1}/{2}", inRegisterInfo.birthdayMonth, inRegisterInfo.birthdayDay, inRegisterInfo.birthdayYear));
		}
		
		// Gender.None is sent as an empty field; any other value is sent as its integer enum
		// value.
		if (inRegisterInfo.gender == RegisterAccountInfo.Gender.None)
		{
			params1.Add(string.Empty);
		}
		else
		{
			params1.Add(((int)inRegisterInfo.gender).ToString());
		}
		
        NetworkManager.MakeRequest("uar", params1.ToArray(),
                                   detachFromCPRWebView: true, directlyToQueue: false, forceSend: false);
    }

	static public void RequestUserNameAvailableToRegister(string inUserName)
	{
		List<string> params1 = new List<string>();
		params1.Add("0");  // 0 = always activate
		params1.Add(inUserName);
		NetworkManager.MakeRequest ("uua", params1.ToArray(), detachFromCPRWebView: true, directlyToQueue: false, forceSend: false);
	}

    public override void HandleMessage(string[] inData)
    {
        // The command code at index 0 selects the handler; unrecognized codes are ignored.
        switch (inData[0])
        {
            case "lcg":
                HandleCreateGuestAccount(inData);
                break;

            case "uar":
                HandleRegisterAccount(inData);
                break;

			case "uua":
				HandleUserNameAvailable(inData);
				break;
        }
    }
    
    private static void HandleCreateGuestAccount(string[] inData)
    {
        // Status is at index 2; user name and token are read from indexes 4 and 5 only on success,
        // so failure replies need not carry them.
        var status = (CreateGuestAccountStatus)int.Parse(inData[2]);
        string userName = (status == CreateGuestAccountStatus.Success) ? inData[4] : string.Empty;
        string token = (status == CreateGuestAccountStatus.Success) ? inData[5] : string.Empty;
        MessageDispatcher.SendDictionaryMessage("Network.lcg",
                                           "status", status,
                                           "userName", userName,
                                           "token", token);
    }

    private static void HandleRegisterAccount(string[] inData)
    {
        int i = 2; //skip %xt%uar%
        // The postfix increment reads the status from index 2 and leaves i at 3, where a success
        // reply carries the token.
        RegisterAccountStatus status = (RegisterAccountStatus)int.Parse(inData[i++]);

        if (status == RegisterAccountStatus.Success)
        {
            string token = inData[i++];
            
			// We just registered with the system
			UserInfo.Me.IsGuest = false;

            MessageDispatcher.SendDictionaryMessage("Network.uar",
                                                    "status", status,
                                                    "token", token);
        }
		else
		{
	        MessageDispatcher.SendDictionaryMessage("Network.uar",
	                                                "status", status);
		}
    }

    private static void HandleUserNameAvailable(string[] inData)
    {
        int i = 2;
        // A status of 1 means the name is available; any other status collects the remaining
        // non-empty fields from index 3 on as suggested user names.
        int status = int.Parse(inData[i++]);

        if(status != 1)
        {
            List<string> userNameSuggestions = new List<string>();
            for (; i < inData.Length; ++i)
            {
                if(inData[i].Length > 0)
                {
                    userNameSuggestions.Add(inData[i]);
                }
            }

            MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.uua",
                                                                   "isUserNameAvailable", false,
                                                                   "status", status,
                                                                   "userNameSuggestions", userNameSuggestions.ToArray()));
        }
        else
        {
            MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.uua",
                                                                   "isUserNameAvailable", true));
        }
    }
}
