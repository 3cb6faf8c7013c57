/*
 * Builds outgoing account requests as ordered string lists and passes them to
 * NetworkManager.MakeRequest. It also relays account replies to listeners through
 * CoreMessageManager. CreateAccountInfo and RegisterAccountInfo carry the caller's choices into
 * the guest-creation and registration requests. Xt.AccountHandler posts each reply under
 * "Network." plus the request code, so a screen that sent "uar" listens for "Network.uar".
 * Registration and tutorial completion also set pending flags on UserInfo.Me.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateAccountInfo
{
    public string avDefID;
    public string avNameDefID1;
    public string avNameDefID2;
    public string avNameDefID3;
}

public class RegisterAccountInfo
{
    public enum Gender
    {
        Female,
        Male,
        None,
    };
    public string userName;
    public string email;
    public string password;
    /// <summary>
    /// A value of -1 in the birthday fields means none was given, and RequestRegisterAccount tests
    /// only the month to decide.
    /// </summary>
    public int birthdayMonth = -1;
    public int birthdayDay = -1;
    public int birthdayYear = -1;
    /// <summary>
    /// None sends an empty field, while Female and Male are sent as their enum values 0 and 1.
    /// </summary>
    public Gender gender = Gender.None;
}

public static class AccountXtHandler
{
    #region Make Requests

    public static void RequestCreateGuestAccount(CreateAccountInfo inInfo)
    {
        var paramList = new List<string>();

        // The parameter order is fixed: language id as an integer, client version, avatar def id,
        // the three name def ids, platform, device type and device model.
        paramList.Add(((int)LanguageIDUtil.SystemLanguageToLanguageId(GlobalSettingsManager.instance.language)).ToString());
        paramList.Add(GlobalSettingsManager.instance.version);
        paramList.Add(inInfo.avDefID);
        paramList.Add(inInfo.avNameDefID1.ToString());
        paramList.Add(inInfo.avNameDefID2.ToString());
        paramList.Add(inInfo.avNameDefID3.ToString());
        paramList.Add(GlobalSettingsManager.instance.GetPlatformString());
        paramList.Add(CoreSharedUtils.GetClientDeviceType().ToString());
        // Each '%' in the model name becomes '_', so no '%' reaches this request; elsewhere in
        // these handlers '%' joins several values into one parameter.
        paramList.Add(SystemInfo.deviceModel.Replace('%', '_'));
        
        NetworkManager.MakeRequest("lcg", paramList.ToArray(), false, false, false);
    }

    public static void RequestRegisterAccount(RegisterAccountInfo inRegisterInfo)
    {
        // Only the result of EncryptPassword goes into the list, not the password text as typed.
        var encryptedPass = NetworkManager.EncryptPassword( inRegisterInfo.password, true );

        var paramList = new List<string>();

        paramList.Add(inRegisterInfo.userName);
        paramList.Add(inRegisterInfo.email);
        paramList.Add(encryptedPass);

        if (inRegisterInfo.birthdayMonth < 0)
        {
            paramList.Add(string.Empty);
        }
        else
        {
            // Month, day and year are joined with slashes, so month 4, day 15 and year y give
            // "4/15/y".
            paramList.Add(string.Format("{0}/{1}/{2}", inRegisterInfo.birthdayMonth, inRegisterInfo.birthdayDay, inRegisterInfo.birthdayYear));
        }

        if (inRegisterInfo.gender == RegisterAccountInfo.Gender.None)
        {
            paramList.Add(string.Empty);
        }
        else
        {
            paramList.Add(((int)inRegisterInfo.gender).ToString());
        }

        NetworkManager.MakeRequest("uar", paramList.ToArray(), true, false, false);
    }

    public static void RequestUserNameAvailableToRegister(string inUserName)
    {
        NetworkManager.MakeRequest("uua", new[] { ((int)LanguageIDUtil.SystemLanguageToLanguageId(GlobalSettingsManager.instance.language)).ToString(), inUserName }, true, false, true);
    }

    public static void RequestTutorialComplete()
    {
        NetworkManager.MakeRequest("utc", new string[] { }, true, false, true);
        // The flag is set on the client as soon as the request is sent, without waiting for a
        // reply.
        UserInfo.Me.SetPendingFlagsFromServer(AccountPendingFlag.TutorialCompleted, true);
    }

    public static void RequestDailyReset()
    {
        NetworkManager.MakeRequest("udr", new string[] { }, true, false, true);
    }
    #endregion
}
namespace Xt
{
    /// <summary>
    /// Handler for all incoming messages dealing with Account.
    /// </summary>
    internal static class AccountHandler
    {
        /// <summary>
        /// Handle a newly created guest account message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleCreateGuestAccount(CreateGuestAccountMessage inMsg)
        {
            CoreMessageManager.SendMessage<CreateGuestAccountMessage>("Network.lcg", inMsg);
        }

        /// <summary>
        /// Handle the Register Account Message updating UserInfo and the rest of the game about a successful registration if one has occured
        /// </summary>
        /// <param name="inMsg">The incoming network message</param>
        public static void HandleRegisterAccount(RegisterAccountMessage inMsg)
        {
            // Only a Success status sets the registered flag, but the message is posted for every
            // status, so listeners have to check Status themselves.
            if (inMsg.Status == RegisterAccountStatus.Success)
            {
                UserInfo.Me.SetPendingFlagsFromServer(AccountPendingFlag.AccountRegistered, true);
            }

            CoreMessageManager.SendMessage<RegisterAccountMessage>("Network.uar", inMsg);
        }

        /// <summary>
        /// Handle user name available message.
        /// </summary>
        /// <param name="inMsg">The message.</param>
        public static void HandleUserNameAvailable(UserNameAvailableMessage inMsg)
        {
            CoreMessageManager.SendMessage<UserNameAvailableMessage>("Network.uua", inMsg);
        }
    }

}//namespace Xt
