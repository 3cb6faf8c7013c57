public class PetSwitchMessage : XtMessage, ISuccessMessage, ITaggedMessage
{
    public PetSwitchMessage(string[] inData)
        : base(inData, true)
    {
        int num = 2;
        this.Success = (inData[num++] == "1");
        if (this.Success)
        {
            this.PetInfo = null;
            this.UserID = inData[num++];
            // The index is not advanced here, so a later PetInfo parse starts at this id field.
            int num2 = int.Parse(inData[num]);
            UserInfo bySfsUserId = UserInfo.GetBySfsUserId(int.Parse(this.UserID));
            if (bySfsUserId == null)
            {
                // Returns early if the user or avatar is unknown, leaving PetInfo null.
                return;
            }
            AvatarInfo currentAvInfo = bySfsUserId.CurrentAvInfo;
            if (currentAvInfo == null)
            {
                // The local player's switch at the login comes before its avatar: the id is kept, and
                // AvatarManager applies it once the avatar is known.
                if (bySfsUserId == UserInfo.Me.User) UserInfo.Me.PetInvId = num2;
                return;
            }
            if (num2 != 0)
            {
                this.PetInfo = bySfsUserId.GetPetWithInvId(num2, false);
            }
            // For other users the pet record is parsed or refreshed. For the local player only the
            // id is stored.
            if (bySfsUserId != UserInfo.Me.User)
            {
                if (num2 != 0)
                {
                    if (this.PetInfo == null)
                    {
                        this.PetInfo = new PetInfo(inData, ref num);
                        bySfsUserId.AddPet(this.PetInfo);
                    }
                    else
                    {
                        this.PetInfo.Load(inData, ref num);
                    }
                }
            }
            else
            {
                UserInfo.Me.PetInvId = num2;
            }
            // A pet id of 0 leaves PetInfo null, which clears the current pet.
            bySfsUserId.CurrentPetInfo = this.PetInfo;
        }
    }

    /// <summary>
    /// Builds the message locally without raw data.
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

    public string GetTag()
    {
        return this.UserID;
    }
}
