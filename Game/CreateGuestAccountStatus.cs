public enum CreateGuestAccountStatus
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

    Success = 1,                  // Successful login.  Player exists in the database and have successfully logged in.

    #region Login Errors

    /// <summary>
    /// These codes come from the server, so their numbers must not change. -24 and -12 are the same
    /// numbers as LoginStatus's version-mismatch and maintenance errors.
    /// </summary>
    ClientMismatch          = -24,          // The client is mismatched with our version and is asking the client to update.
    LoginZoneFull           = -12,          // Server is under maintenance and login failed because of this.
    Invalid                 = -10,          // Guest username is bad
    ServerError             = -1,           // Something happened on the server when we were requesting to login.  

    #endregion

    #endregion

    #region Operators

  

    #endregion
}
