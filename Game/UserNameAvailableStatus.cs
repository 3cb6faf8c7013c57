/// <summary>
/// Username check results; Success is 1, Unknown 0, and the failures run from -1 to -3.
/// </summary>
public enum UserNameAvailableStatus
{
    #region Publics

    Success = 1,
    Unknown = 0,
    MiscError = -1,
    Inappropriate = -2,
    Taken = -3,

    #endregion
}
