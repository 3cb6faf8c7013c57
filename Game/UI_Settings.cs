/*
 * Runs the settings window. When enabled, it copies the player's preferences from UserInfo.Me into
 * local fields; buttons change only those fields, and MUpdate redraws every on/off group from them
 * each frame. Local choices reach UserInfo.Me only through BtnClicked_Close, which writes them
 * back and broadcasts OnBadgeSettingChange. Volume sliders are pushed to the audio manager
 * whenever they differ from it and are saved again on disable. Den lock state is instead read from
 * UserInfo.Me each frame and is changed through separate lock windows. Sub-windows open behind a
 * loading overlay that OnWindowDownloaded hides.
 */
using UnityEngine;
using FENSANOR.NGUI;
public class UI_Settings : AJPWWindow
{
    public UILabel labelWorld;

    [Header("Scroll")]
    public UIScrollView scrollView;
    public UITable mainTable;

    [Header("Username")]
    public UILabel labelUsername;

    [Header("Version")]
    public UILabel labelVersion;

    [Header("Membership")]
    public UILabel labelIsMember;
    public GameObject groupIsMember;
    public UITable membershipTable;

    [Header("DenLock")]
    public GameObject groupDenLocked;
    public GameObject groupDenUnlocked;
    /// <summary>
    /// Mirrors UserInfo.Me.IsMyDenPrivate and is refreshed every frame; SetUserVars(false) does not
    /// write it back.
    /// </summary>
    private bool _denLocked;

    [Header("Doorbell")]
    public GameObject groupDoorbellOn;
    private bool doorbell_isOn;

    [Header("Sliders")]
    public UISlider sliderMusic;
    /// <summary>
    /// Shown only while the music slider value is exactly 0, as set by OnMusicSliderValueChanged.
    /// </summary>
    public GameObject groupSliderMusicZero; // NGUIX
    public UISlider sliderFX;
    public GameObject groupSliderFXZero; // NGUIX

    [Header("BuddyRequests")]
    public GameObject groupBuddyRequestsOn;
    public GameObject groupBuddyRequestsOff;

    [Header("GameInvites")]
    public GameObject groupGameInvitesOn;
    public GameObject groupGameInvitesOff;
    private bool receiveGameInvites;

    [Header("PackInvites")]
    public GameObject groupPackInvitesOn;
    public GameObject groupPackInvitesOff;
    private bool receivePackInvites;

    [Header("NameBadges")]
    public UILabel labelBadgeSettingAvatarName;
    public UILabel labelBadgeSettingUsername;
    public GameObject groupBadgeSettingAvatarName;
    public GameObject groupBadgeSettingUserName;

    [Header("ChatBubbleUsername")]
    public GameObject groupUsernameOnChatBubblesOn;
    public GameObject groupUsernameOnChatBubblesOff;

    [Header("FirstOpenWorld")]
    public GameObject groupFirstOpenWorldOn;
    public GameObject groupFirstOpenWorldOff;
    private bool firstOpenWorld;

    [Header("isguest")]
    public GameObject groupManageAccount;
    public GameObject groupCreateAccount;


    [Header("Other")]
    public GameObject buttonQuit;

    // Vars
    public bool badgeIsUsername;
    /// <summary>
    /// Like the other preference fields, this is a local copy: loaded from UserInfo.Me on enable,
    /// shown by MUpdate and written back on close.
    /// </summary>
    public bool usernameOnChatBubbles;
    private bool receiveBuddyRequests;
    public GameObject groupParentEmail;

    #region PUBLIC Methods

    /// <summary>
    /// Overlay toggled by Loading while a sub-window or purchase screen is being opened.
    /// </summary>
    [Header("Loading")]
    public GameObject groupLoading;
    #endregion

    #region OVERRIDE Methods
    public override void MStart()
    {
        base.MStart();

        doorbell_isOn = true;

        // Built as the localized prefix, a space, the version, then the build number in
        // parentheses.
        labelVersion.text = LocalizationChartData.GetString("17916") + " " + GlobalSettingsManager.instance.version + " (" + GlobalSettingsManager.instance.currentBuildNumber + ")";
    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        // Reset before the content changes and reset again afterwards, together with Reposition,
        // once labels and groups have their final sizes.
        scrollView.ResetPosition();

        // Setup sliders
        sliderFX.value = CoreManagerBase<CoreAudioManager>.coreInstance.SoundVolume;
        // The sliders start at the audio manager's current volumes, so MUpdate finds no difference
        // on the first frame.
        sliderMusic.value = CoreManagerBase<CoreAudioManager>.coreInstance.MusicVolume;

        // Reading from UserInfo.Me discards any unsaved toggles left from an earlier opening.
        SetUserVars(true);

        UpdateName();
        UpdateMembership();
        UpdateParentEmail();
        UpdateQuit();

        scrollView.ResetPosition();
        // Repositioning after all group visibility is set lets the table lay out only the active
        // rows.
        mainTable.Reposition();
    }


    /// <summary>
    /// Re-evaluates the parent email row and lays the list out again, without reloading the other
    /// preferences.
    /// </summary>
    public void Refresh()
    {
        UpdateParentEmail();
        scrollView.ResetPosition();
        mainTable.Reposition();
    }

    private void UpdateParentEmail()
    {
        // The row is hidden only when AccountExpirationDaysLeft is exactly 0; for example, 5 days
        // left keeps it visible.
        bool wasEmailRequested = UserInfo.Me.AccountExpirationDaysLeft == 0;
        SharedUtils.SetActiveUI(groupParentEmail, !wasEmailRequested);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // Hides the HUD's loading indicator once this window has opened.
        UI_HUD.instance.Loading(false);
    }

    /// <summary>
    /// True copies UserInfo.Me into the local fields, including the den lock. False writes them
    /// back except the den lock, then notifies listeners.
    /// </summary>
    private void SetUserVars(bool inSetLocal)
    {
        if (inSetLocal)
        {
            badgeIsUsername = UserInfo.Me.BarIsUserName;
            receiveBuddyRequests = UserInfo.Me.AllowBuddyRequests;
            receiveGameInvites = UserInfo.Me.AllowGameInvites;
            usernameOnChatBubbles = UserInfo.Me.UserNameChatBubble;
            firstOpenWorld = UserInfo.Me.FirstOpenWorld;
            _denLocked = UserInfo.Me.IsMyDenPrivate; // NGUIX
            receivePackInvites = UserInfo.Me.AllowPackInvites;
        }
        else
        {
            UserInfo.Me.UserNameChatBubble = usernameOnChatBubbles;
            UserInfo.Me.BarIsUserName = badgeIsUsername;
            UserInfo.Me.AllowBuddyRequests = receiveBuddyRequests;
            UserInfo.Me.AllowGameInvites = receiveGameInvites;
            UserInfo.Me.AllowPackInvites = receivePackInvites;
            UserInfo.Me.FirstOpenWorld = firstOpenWorld;

            // Sent after every write, so listeners read the new values.
            CoreMessageManager.SendMessageOld("OnBadgeSettingChange");
        }
    }

    /// <summary>
    /// Saves the slider volumes and refreshes chat history names; the toggles are not saved here.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();

        // Save out local sounds settings

        
        if (CoreManagerBase<CoreAudioManager>.coreInstance != null)
        {
            // Repeats MUpdate's push so the last slider value is kept even if no update ran after
            // the final drag.
            CoreManagerBase<CoreAudioManager>.coreInstance.SoundVolume = sliderFX.value;
            CoreManagerBase<CoreAudioManager>.coreInstance.MusicVolume = sliderMusic.value;
        }

        if (UI_ChatHistory.instance != null)
        {
            UI_ChatHistory.instance.SetChatHistoryUsernameOrAvatarName();
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // NGUIX - do all this local
        // ------
        _denLocked = UserInfo.Me.IsMyDenPrivate;
        // Read every frame because the lock and unlock windows change this state outside this
        // class.
        SharedUtils.SetActiveUI(groupDenLocked, _denLocked);
        SharedUtils.SetActiveUI(groupDenUnlocked, !_denLocked);

        SharedUtils.SetActiveUI(groupBuddyRequestsOn, receiveBuddyRequests);
        SharedUtils.SetActiveUI(groupBuddyRequestsOff, !receiveBuddyRequests);

        SharedUtils.SetActiveUI(groupGameInvitesOn, receiveGameInvites);
        SharedUtils.SetActiveUI(groupGameInvitesOff, !receiveGameInvites);

        SharedUtils.SetActiveUI(groupPackInvitesOn, receivePackInvites);
        SharedUtils.SetActiveUI(groupPackInvitesOff, !receivePackInvites);

        SharedUtils.SetActiveUI(groupUsernameOnChatBubblesOn, usernameOnChatBubbles);
        SharedUtils.SetActiveUI(groupUsernameOnChatBubblesOff, !usernameOnChatBubbles);
            
        // The avatar-name group shows when badgeIsUsername is false, and the username group when
        // it is true.
        SharedUtils.SetActiveUI(groupBadgeSettingAvatarName, !badgeIsUsername);
        SharedUtils.SetActiveUI(groupBadgeSettingUserName, badgeIsUsername);
        

        SharedUtils.SetActiveUI(groupFirstOpenWorldOn, firstOpenWorld);
        SharedUtils.SetActiveUI(groupFirstOpenWorldOff, !firstOpenWorld);
        // ------

        // Update CoreAudioManager as sound sliders are used
        if (CoreManagerBase<CoreAudioManager>.coreInstance != null)
        {
            // Writes only on a change, so the volume setter is not called every frame; the
            // comparison is exact float equality.
            if (CoreManagerBase<CoreAudioManager>.coreInstance.MusicVolume != sliderMusic.value)
            {
                CoreManagerBase<CoreAudioManager>.coreInstance.MusicVolume = sliderMusic.value;
            }

            if (CoreManagerBase<CoreAudioManager>.coreInstance.SoundVolume != sliderFX.value)
            {
                CoreManagerBase<CoreAudioManager>.coreInstance.SoundVolume = sliderFX.value;
            }
        }

        // manage account (create account)
        SharedUtils.SetActiveUI(groupManageAccount, !UserInfo.Me.IsGuest);
        // Guests see the create-account row and other users see the manage-account row, checked
        // every frame.
        SharedUtils.SetActiveUI(groupCreateAccount, UserInfo.Me.IsGuest);
    }
    #endregion

    #region PUBLIC Methods
    public void BtnClicked_World()
    {
    }

    /// <summary>
    /// Writes local choices to UserInfo.Me before closing.
    /// </summary>
    public void BtnClicked_Close()
    {
        SetUserVars(false);
        Close();
    }

    #region Doorbell
    /// <summary>
    /// Flips a flag that MStart sets to true on each start.
    /// </summary>
    public void BtnClicked_ToggleDoorbell()
    {
        doorbell_isOn = !doorbell_isOn;
    }
    #endregion

    #region DenLock
    /// <summary>
    /// Opens the lock window only when the den is currently unlocked; pressing the already active
    /// state does nothing.
    /// </summary>
    public void BtnClicked_ToggleDenLockOn()
    {
        if (!_denLocked)
        {
            AJPWWindowManager.OpenWindow<UI_Window_LockDen>("UI_Window_LockDen", null);
        }
    }

    /// <summary>
    /// Uses the same window type as locking, but loads the unlock prefab name, and only when the
    /// den is locked.
    /// </summary>
    public void BtnClicked_ToggleDenLockOff()
    {
        if (_denLocked)
        {
            AJPWWindowManager.OpenWindow<UI_Window_LockDen>("UI_Window_UnlockDen", null);
        }
    }
    #endregion

    #region Buddy Request
    /// <summary>
    /// Changes only the local field; MUpdate shows it at once, and it is saved on close.
    /// </summary>
    public void BtnClicked_ToggleBuddyRequestsOn()
    {
        receiveBuddyRequests = true;
    }

    public void BtnClicked_ToggleBuddyRequestsOff()
    {
        receiveBuddyRequests = false;
    }
    #endregion

    #region Game Invites
    public void BtnClicked_ToggleGameInvitesOn()
    {
        receiveGameInvites = true;
    }

    public void BtnClicked_ToggleGameInvitesOff()
    {
        receiveGameInvites = false;
    }
    #endregion

    #region Pack Invites
    public void BtnClicked_TogglePackInvitesOn()
    {
        receivePackInvites = true;
    }

    public void BtnClicked_TogglePackInvitesOff()
    {
        receivePackInvites = false;
    }
    #endregion


    #region Username on ChatBubbles
    public void BtnClicked_ToggleUsernameOnChatBubblesOn()
    {
        usernameOnChatBubbles = true;
    }

    public void BtnClicked_ToggleUsernameOnChatBubblesOff()
    {
        usernameOnChatBubbles = false;
    }
    #endregion

    #region FirstOpenWorld
    public void BtnClicked_FirstOpenWorldOn()
    {
        firstOpenWorld = true;
    }

    public void BtnClicked_FirstOpenWorldOff()
    {
        firstOpenWorld = false;
    }

    #region LogOut
    public void BtnClicked_LogOut()
    {
        // Opens a yes/no popup whose answer is handled by OnConfirmLogOut.
        AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("17697"), string.Empty, OnConfirmLogOut, LocalizationChartData.GetString("17520"), LocalizationChartData.GetString("2561"));
    }

    private void OnConfirmLogOut(string inButton)
    {
        // Only the "btn_yes" button id acts; any other id just dismisses.
        if (inButton == "btn_yes")
        {
            Close();
            // make sure to turn off the auto login
            NetworkManager.AutoLogin = false;
            // AutoLogin is cleared before CoreReset, so the reset already runs with it off.
            CoreSharedUtils.CoreReset(SplashError.NONE, string.Empty);
        }
    }
   
    #endregion

    #region Name
    /// <summary>
    /// Both username labels use GetUserName(true); the avatar name label keeps its old text when
    /// there is no local avatar or avatar info.
    /// </summary>
    public void UpdateName()
    {
        labelUsername.text = UserInfo.Me.User.GetUserName(true);
        labelBadgeSettingUsername.text = UserInfo.Me.User.GetUserName(true);

        if (Avatar_Local.instance != null && Avatar_Local.instance.info != null)
        {
            labelBadgeSettingAvatarName.text = Avatar_Local.instance.info.LocalizedName;
        }
    }
    #endregion
    #endregion

    #region Quit
    public void UpdateQuit()
    {
        // The quit button appears only on standalone platforms.
        SharedUtils.SetActiveUI(buttonQuit, CorePlatformUtils.IsStandalone);
    }
    #endregion

    #region Membership

    public void UpdateMembership()
    {
        // The group is shown only when the user is a member and membership is available; otherwise
        // the label is left untouched.
        SharedUtils.SetActiveUI(groupIsMember, UserInfo.Me.User.isMember && SharedUtils.MembershipAvailable);
        if(UserInfo.Me.User.isMember && SharedUtils.MembershipAvailable )
        {
            // Zero or negative days left adds no suffix to the label.
            bool hasExtension = UserInfo.Me.DaysLeftOnSubscription >= 1;
            string localizedString = LocalizationChartData.GetString("38619");
            labelIsMember.text = localizedString;

            if (hasExtension)
            {
                // One localization def is used for exactly 1 day and another for 2 or more. For
                // example, with 7 days the suffix is " (" plus the format of the second def with
                // 7, plus ")".
                string dayString = UserInfo.Me.DaysLeftOnSubscription == 1
                    ? ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("33976", true).localizedString
                    : ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID("25835", true).localizedString;

                labelIsMember.text += " (" + string.Format(dayString, UserInfo.Me.DaysLeftOnSubscription) + ")";
            }
        }

        // Runs even when the group is hidden, keeping the table layout current.
        membershipTable.Reposition();
    }

    /// <summary>
    /// Checks in order: unredeemed purchases first, then IAP initialization, and only then opens
    /// the purchase window.
    /// </summary>
    public void BtnClicked_Membership()
    {
        if (SingletonManagerBase<IAPManager>.instance.HasUnredeemedPurchases)
        {
            SingletonManagerBase<IAPManager>.instance.ShowRedeemPopup();
        }
        else if (!SingletonManagerBase<IAPManager>.instance.IsInitialized)
        {
            UI_HUD.PopupIapNotReady();
        }
        else
        {
            // The overlay is shown before the purchase window opens, and this window closes right
            // after.
            Loading(true);
            UI_Window_IAP.Open(UI_Window_IAP.Mode.SAPPHIRES);
            Close();
        }
    }


    #endregion

    #region Feedback
    /// <summary>
    /// Shows the overlay until OnWindowDownloaded reports the window is ready.
    /// </summary>
    public void BtnClicked_Feedback()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_Feedback>("UI_Window_Feedback", OnWindowDownloaded);
    }
    #endregion

    #region Help
    public void BtnClicked_Help()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_Help>("UI_Window_Help", OnWindowDownloaded);
    }
    #endregion

    #region Badge setting
    public void ToggleBadgeSettingUsernameOn()
    {
        badgeIsUsername = true;
    }
    public void ToggleBadgeSettingUsernameOff()
    {
        badgeIsUsername = false;
    }
    #endregion

    #region Manage account
    public void BtnClicked_ManageAccount()
    {
        string message = LocalizationChartData.GetString("28251");
        // Passes this window and a localized message to the parent challenge in URL mode.
        UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.URL, this, message);
    }
    #endregion

    #region Create account
    public void BtnClicked_CreateAccount()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_Account_Register>("UI_Window_Account_Register", OnWindowDownloaded);
    }
    #endregion

    #region Sliders
    public void OnMusicSliderValueChanged()
    {
        // Exact comparison: only a value of precisely 0 shows the zero marker.
        SharedUtils.SetActiveUI(groupSliderMusicZero, sliderMusic.value == 0);
    }
    public void OnFXSliderValueChanged()
    {
        SharedUtils.SetActiveUI(groupSliderFXZero, sliderFX.value == 0);
    }
    #endregion

    #region redeem code
    public void BtnClicked_RedeemCode()
    {
        Loading(true);
        AJPWWindowManager.OpenWindow<UI_Window_CodeRedemption>("UI_Window_CodeRedemption", OnWindowDownloaded);
    }
    #endregion

    #region logout
    public void BtnClicked_Quit()
    {
        SharedUtils.StandaloneQuit();
    }
    #endregion

    #region loading
    /// <summary>
    /// The single switch for the loading overlay used by every sub-window opener.
    /// </summary>
    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
    #endregion

    #endregion

    /// <summary>
    /// Ignores the window it receives and only hides the overlay.
    /// </summary>
    void OnWindowDownloaded(AJPWWindow inWindow)
    {
        Loading(false);
    }

    public void BtnClicked_PrivacyPolicy()
    {
        string messageString = null;
        messageString = LocalizationChartData.GetString("34875");
        // Opens the same parent challenge as ManageAccount, but in PRIVACY mode with its own
        // message.
        UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.PRIVACY, this, messageString);
    }

    public void BtnClicked_ParentEmail()
    {
        // Opens with no callback and without showing the loading overlay.
        AJPWWindowManager.OpenWindow<UI_Window_ParentPermission>("UI_Window_ParentPermission", null);
    }
}
