public enum RegisterAccountStatus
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

    Success = 1,                        // Successful login.  Player exists in the database and have successfully logged in.

    #region Login Errors

    /// <summary>
    /// A bad username can arrive as -27 or, with verbosity off, as -10. Username handling must
    /// cover both codes.
    /// </summary>
    UserNameInvalid = -27,              // Registration failed due to username supplied being invalid
    TooManyEmails = -18,                // Registration failed due to too many registrations on the same email.
    Invalid = -10,                      // Registration failed due to username supplied being invalid.  When verbosity flag is off, this status applies.
    EmailBanned = -9,                   // Registration failed due to email being banned.
    EmailInvalid = -8,                  // Registration failed due to email being invalid.
    PasswordInvalid = -5,               // Registration failed due to password being invalid.
    /// <summary>
    /// ServerError is -1 here and in CreateGuestAccountStatus. Members keep the server's numbers,
    /// so never renumber them.
    /// </summary>
    ServerError = -1,                   // Something happened on the server when we were requesting to login.  

    #endregion

    #endregion

    #region Operators


    #endregion

}
