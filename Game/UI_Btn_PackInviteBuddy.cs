/*
 * Shows one buddy row in the pack invite list and forwards add and remove clicks to the open
 * invite window. Setup fills the name, level and crest. A buddy already in a pack is greyed out,
 * with its button disabled. SetAdded flips the row between add and remove states, and OnClick
 * picks the action from whichever state is showing.
 */
using UnityEngine;


public class UI_Btn_PackInviteBuddy : ManagedBehaviour {


    public BuddyInfo buddyInfo { get; private set; }
    public bool hasInfo { get; private set; }
    public UILabel buddyName;
    public UILabel labelUserLevel;
    public GameObject grpAdd;
    public GameObject grpRemove;
    public GameObject groupInPack;
    public GameObject groupNotInPack;
    public bool inPack { get; private set; }
    public UISprite spriteBackground;
    public Color colorSelected;
    public Color colorNotSelected;
    private UI_Window_PackInviteBuddies _windowInvite;
    public GameObject groupLoading;
    public UITexture textureCrest;


    public void Setup(BuddyInfo inBuddyInfo, BuddyPackListMessage.Buddy inPackInfo, UI_Window_PackInviteBuddies inInviteWindow)
    {
        // A null buddy leaves the row unchanged.
        if (inBuddyInfo == null)
        {
            return;
        }
        this.buddyInfo = inBuddyInfo;
        this.buddyName.text = this.buddyInfo.moderatedUserName;
        this.SetAdded(false);
        this._windowInvite = inInviteWindow;
        // The buddy counts as in a pack only when pack info exists and carries a crest. Pack info
        // without a crest leaves the buddy invitable.
        this.inPack = !(inPackInfo == null) && inPackInfo.crest != null;
        this.SetAvailability(!this.inPack);
        if (inPackInfo != null)
        {
            labelUserLevel.text = inPackInfo.level.ToString();
        }
        if (this.inPack)
        {
            base.GetComponent<UIButton>().isEnabled = false;
            this.spriteBackground.color = Color.grey;
            PackUtils.SetPackCrest(inPackInfo.crest.Value, this.textureCrest);
        }
        this.Loading(false);
    }

    public void BtnClicked_Add()
    {
        // The window is looked up by name on each click. If it is absent, the click does nothing.
        FENSANOR.NGUI.AJPWWindow window = AJPWWindowManager.GetWindow("UI_Window_PackInviteBuddies");
        if (window != null)
        {
            UI_Window_PackInviteBuddies inviteWindow = (UI_Window_PackInviteBuddies)window;
            if (inviteWindow != null)
            {
                inviteWindow.AddPackBuddy(this);
            }
        }
    }

    public void BtnClicked_Remove()
    {
        FENSANOR.NGUI.AJPWWindow window = AJPWWindowManager.GetWindow("UI_Window_PackInviteBuddies");
        if (window != null)
        {
            UI_Window_PackInviteBuddies inviteWindow = (UI_Window_PackInviteBuddies)window;
            if (inviteWindow != null)
            {
                inviteWindow.RemovePackBuddy(this);
            }
        }
    }

    void OnClick()
    {
        // grpAdd is visible while the buddy is not added, so the click adds. Otherwise it removes.
        if (this.grpAdd.activeSelf)
        {
            this.BtnClicked_Add();
        }
        else
        {
            this.BtnClicked_Remove();
        }
    }

    public void SetAdded(bool inAdded)
    {
        SharedUtils.SetActiveUI(this.grpAdd, !inAdded);
        SharedUtils.SetActiveUI(this.grpRemove, inAdded);
        if (inAdded)
        {
            // Added rows use the player's pack allegiance color, so PackManager.myPackInfo must be
            // set.
            this.spriteBackground.color = PackUtils.GetAllegianceColor(PackManager.myPackInfo.packAllegiance, true, false);
        }
        else
        {
            this.spriteBackground.color = Color.white;
        }
    }

    private void SetAvailability(bool inAvailable)
    {
        SharedUtils.SetActiveUI(this.groupInPack, !inAvailable);
        SharedUtils.SetActiveUI(this.groupNotInPack, inAvailable);
        this.Loading(false);
    }



    private void Loading(bool inValue)
    {
        // While loading, the level label is hidden and the loading group shown. Setup always ends
        // with loading off.
        this.labelUserLevel.gameObject.SetActive(!inValue);
        SharedUtils.SetActiveUI(this.groupLoading, inValue);
    }
}
