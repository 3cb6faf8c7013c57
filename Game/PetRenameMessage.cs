/// <summary>
/// Applies a pet rename for a user in the room. The same field at index 2 is both the success check
/// and the user's id, so any nonzero id counts as success.
/// </summary>
public class PetRenameMessage : XtMessage, ISuccessMessage, ITaggedMessage
{
    public PetRenameMessage(string[] inData)
        : base(inData, true)
    {
        this.Success = (inData[2] != "0");
        if (this.Success)
        {
            int sfsUserId = int.Parse(inData[2]);
            int petInvId = int.Parse(inData[3]);
            // If the user is not found, the method returns early and leaves both Username and
            // PetInfo null.
            UserInfo user = UserInfo.GetBySfsUserId(sfsUserId);
            if (user == null)
            {
                return;
            }
            this.Username = user.GetUserName(false);
            // If the pet is not found, Username is already set but PetInfo stays null and the name
            // is not applied.
            this.PetInfo = user.GetPetWithInvId(petInvId, true);
            if (this.PetInfo == null)
            {
                return;
            }
            // The new name is written onto the pet object the user already holds, so any code
            // holding that object sees the change.
            this.PetInfo.LocalizedName = inData[4];
        }
    }

    public bool Success { get; private set; }

    public PetInfo PetInfo { get; private set; }

    public string Username { get; private set; }

    /// <summary>
    /// Can be null when the user was not found.
    /// </summary>
    public string GetTag()
    {
        return this.Username;
    }
}
