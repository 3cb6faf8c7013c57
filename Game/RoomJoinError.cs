/// <summary>
/// Room-join error strings; RoomFull holds a full sentence, while every other member holds a short
/// uppercase code such as N, A or HWL.
/// </summary>
public static class RoomJoinError
{
    public const string RoomFull                 = "This room is currently full";
    public const string NodeHop                  = "N";
    public const string AvatarNotAllowed         = "A";
    public const string LanguageChange           = "LC";
    public const string BuddyPartyFull           = "BSJ";
    public const string AlreadyInBestParty       = "SSJ";
    public const string DenFullFromMinigame      = "DPFM";
    public const string HideoutWrongLanguage     = "HWL";
}
