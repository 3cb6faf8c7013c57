/// <summary>
/// Applies a pet switch for a user, or wraps one built in code. The parse path looks up the user
/// and pet, and updates stored pets for other users. For the local user it records the pet id. It
/// then sets the user's current pet, and an id of 0 clears it.
/// </summary>
public class PetSwitchMessage : XtMessage, ISuccessMessage, ITaggedMessage
{
    public PetSwitchMessage(string[] inData)
        : base(inData, true)
    {
        int index = 2;
        this.Success = (inData[index++] == "1");
        if (this.Success)
        {
            this.PetInfo = null;
            this.UserID = inData[index++];
            // The index is not advanced here, so PetInfo's constructor and Load both start at the
            // pet id field.
            int petInvId = int.Parse(inData[index]);
            UserInfo user = UserInfo.GetBySfsUserId(int.Parse(this.UserID));
            if (user == null)
            {
                return;
            }
            AvatarInfo currentAvInfo = user.CurrentAvInfo;
            if (currentAvInfo == null)
            {
                // The local player's switch at the login comes before its avatar: the id is kept, and
                // AvatarManager applies it once the avatar is known.
                if (user == UserInfo.Me.User) UserInfo.Me.PetInvId = petInvId;
                return;
            }
            // An id of 0 leaves PetInfo null, so CurrentPetInfo is cleared below.
            if (petInvId != 0)
            {
                // The pet is looked up among the pets the user already has; for the local user,
                // this lookup is the only source of PetInfo.
                this.PetInfo = user.GetPetWithInvId(petInvId, false);
            }
            if (user != UserInfo.Me.User)
            {
                if (petInvId != 0)
                {
                    // For another user, an unknown pet is created from the data and stored; a
                    // known one is refreshed in place with Load.
                    if (this.PetInfo == null)
                    {
                        this.PetInfo = new PetInfo(inData, ref index);
                        user.AddPet(this.PetInfo);
                    }
                    else
                    {
                        this.PetInfo.Load(inData, ref index);
                    }
                }
            }
            else
            {
                // The local user's pet is not parsed from the data; only its id is recorded.
                UserInfo.Me.PetInvId = petInvId;
            }
            // Reached only when both the user and its avatar exist; the early returns above leave
            // the current pet unchanged.
            user.CurrentPetInfo = this.PetInfo;
        }
    }

    /// <summary>
    /// Passes null data with false to the base, so nothing is parsed and no user state changes.
    /// </summary>
    public PetSwitchMessage(bool success, PetInfo petInfo, string userID)
        : base(null, false)
    {
        this.Success = success;
        this.PetInfo = petInfo;
        this.UserID = userID;
    }

    public bool Success { get; private set; }

    public PetInfo PetInfo { get; private set; }

    public string UserID { get; private set; }

    /// <summary>
    /// The tag is the user id as text, so listeners can filter by user.
    /// </summary>
    public string GetTag()
    {
        return this.UserID;
    }
}
