/// <summary>
/// Members hold the server's integer login codes, so every number must stay as it is. A received
/// code not listed here has no named member.
/// </summary>
public enum LoginStatus
{
    #region Privates

  

    #endregion

    #region Protecteds



    #endregion

    #region Publics

  

    #endregion

    #region Constructors

 

    #endregion

    #region Gets/Sets

    //
    // Returned responses from Login.  
    //
    // The server uses special integer numbers to send responses back to the player when the login process is initiated.

    Success = 1,                              // Successful login.  Player exists in the database and have successfully logged in.

    #region Login Errors

    /// <summary>
    /// RegisterAccountStatus reuses some of these numbers with other meanings; for example, -9 is
    /// EmailBanned there. Read each code against the enum of the request that produced it.
    /// </summary>
    Error_PasswordInvalid = -9,               // Login failed because the password is different.
    Error_UserNameInvalid = -10,              // Login failed because the userId being entered is not in the database. If login verbosity is turned off, this status does not apply.
    Error_InUse = -11,                        // Login failed because the user id is currently logged in to AJ and is attempting to start a second session. If login verbosity is turned off, this status does not apply.
    Error_AccountMaintenance = -12,           // Login failed because the account is in maintenance.

    Error_Connection = -14,                   // Login failed due to a connection <socket> error with the server.
    Error_Suspended = -15,                    // Login failed because account is suspended. 
    Error_ServerMaintenance = -16,            // Login failed since the server is in maintenance mode.
    Error_Banned = -17,                       // Login failed because account is suspended permanently.
    Error_ClientVersionMismatch = -24,        // Client version mismatch.  The player's client is not set with the right version to login, and we'll send an error to show a popup to prompt them to redownload the client. 
    Error_AccountExpired = -25,               // Player could not login, because the account is expired
    Error_AccountDisabled = -26,              // Player could not login, because the account is disabled
    Error_AccountNotFound = -27,              // The web login knows no such account (HTTP 401).
    Error_AccountBanned = -28,                // The web login refused a banned account (HTTP 401 "BANNED").

    /// <summary>
    /// -500 lies far outside the -9 to -26 range of the other errors.
    /// </summary>
    Error_TokenExpired              = -500,   // Close session if we get a token expired error.  PROD-1153 

    // PROD-1161 - Add a fallback error message when we get an unknown error code from Message.LoginResult in its not in the list of Returned responses from Login in LoginStatus
    Error_Unknown                   = -1000,

    #endregion

    #endregion

    #region Operators



    #endregion
}
