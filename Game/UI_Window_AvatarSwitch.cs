using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Window that handles user's avatar collection display and allows users to switch to any avatar. It contains a pagination system with 2 buttons per page.
/// This window also serves as the Avatar Inventory window when not in the game.
/// </summary>
public class UI_Window_AvatarSwitch : FENSANOR.NGUI.AJPWWindow
{
    public UI_PageSystem.PageSystemInfo pageSystemInfo;
    public static UI_Window_AvatarSwitch instance;

    //Prefab of button for 2-button pagination system which this window contains
    public UI_Btn_AvatarSelect buttonPrefab;

    //Displays the number of animals the user has given the overall number they are allowed
    public UILabel labelInventoryCount;

    //Recycle button
    public UIButton buttonRecycle;
    public GameObject groupHide;
    public GameObject groupRecycleButton;
    public GameObject groupLoading;

    /// <summary>
    /// Returns null when there is no current level or its allowed list is empty, which callers
    /// treat as every avatar being allowed.
    /// </summary>
    private System.Collections.Generic.List<string> _allowedAvatarDefIDs
    {
        get
        {
            if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null
                && SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.allowedAvatars.Count > 0)
            {
                return SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.allowedAvatars;
            }
            return null;
        }
    }
    #region MBase Functions

    protected override void OnOpen()
    {
        base.OnOpen();

        // Set on open and cleared on close and destroy, so instance is non-null only while this
        // window is open.
        instance = this;

        BuildButtons();

        //Add the message listeners
        CoreMessageManager.AddListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch);
        // Every listener added here must be removed in OnClose with the same key and handler, or a
        // closed window keeps receiving switch and recycle messages.
        CoreMessageManager.AddListener<AvatarKillMessage>("Network.ak", OnRecycle);

        // Recycling is only offered with at least two avatars, so the user can never recycle their
        // last one.
        SharedUtils.SetActiveUI(groupRecycleButton, UserInfo.Me.User.AvatarList.Count > 1);

        if (UI_Window_Map3D.instance != null)
        {
            SharedUtils.SetActiveUI(UI_Window_Map3D.instance.groupOnOff, false);
        }
    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
        // The player camera is off while the window is fully open and turned back on in OnClose.
        if (PlayerCamera.instance != null)
        {
            PlayerCamera.instance.CachedCamera.enabled = false;
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        instance = null;
        if (PlayerCamera.instance != null)
        {
            PlayerCamera.instance.CachedCamera.enabled = true;
        }


        //Remove the message listeners
        CoreMessageManager.RemoveListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch);
        CoreMessageManager.RemoveListener<AvatarKillMessage>("Network.ak", OnRecycle);

        //Clears the PageSystemInfo
        pageSystemInfo.ClearAccessories();

        //Show the UI HUD
        if (UI_Window_Map3D.instance != null)
        {
            SharedUtils.SetActiveUI(UI_Window_Map3D.instance.groupOnOff, true);
        }
    }

    /// <summary>
    /// MOnDestroy is called when the MBase (Monobehavior of the window) is being destroyed. This is the OnDestroy at the Window Level
    /// </summary>
    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;
    }

    /// <summary>
    /// MUpdate is called at the Update at the Window Level
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        //Update the strings to user's AvatarInventory with the allow Number of animals
        labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.AVATAR);
    }

    /// <summary>
    /// Any recycle message rebuilds the list, so a recycled avatar drops out of the pages.
    /// </summary>
    void OnRecycle(AvatarKillMessage inMessage)
    {
        SharedUtils.SetActiveUI(groupRecycleButton, UserInfo.Me.User.AvatarList.Count > 1);
        BuildButtons();
    }

    public void BuildButtons()
    {
        StartCoroutine(BuildButtonsCoroutine());
    }

    void ClearButtons()
    {
        pageSystemInfo.ClearAccessories();
    }

    /// <summary>
    /// Recycle stays disabled while the buttons rebuild, so the list can't be changed halfway
    /// through.
    /// </summary>
    IEnumerator BuildButtonsCoroutine()
    {
        buttonRecycle.isEnabled = false;

        UI_HUD.instance.Loading(true);

        ClearButtons();

        // Waiting for end of frame lets the cleared buttons go away before the new ones are made.
        yield return new WaitForEndOfFrame();

        int animalCount = 0;
        if (NetworkManager.IsLoggedIn)
        {
            List<ActorInfo> avatarInfoList = new List<ActorInfo>();
            // The allowed list is read again on each pass, so a level change during the loop is
            // picked up.
            for (int i = 0; i < UserInfo.Me.User.AvatarList.Count; i++)
            {
                ActorInfo avInfo = UserInfo.Me.User.AvatarList[i];

                //Check if the animal is allowed
                if (_allowedAvatarDefIDs == null
                    || _allowedAvatarDefIDs.Count == 0
                    || _allowedAvatarDefIDs.Contains(avInfo.defID))
                {
                    //Check to see if the member is already out in the levels
                    if (UI_Window_AJAR.instance != null
                        && UI_Window_AJAR.instance.spawnedAvatarsList.Contains(avInfo.invId))
                    {
                        //Skip this animal, since duplicates are not allowed
                        continue;
                    }

                    avatarInfoList.Add(avInfo);
                    animalCount++;
                }
            }

            //Create the PageSystem with the avatarInfos
            if (avatarInfoList.Count > 0)
            {
                UI_PageSystem.PageSystemInfo.CreatePageSystem(pageSystemInfo, avatarInfoList, buttonPrefab.gameObject);
            }
        }

        yield return null;

        UI_HUD.instance.Loading(false);
        buttonRecycle.isEnabled = true;
    }

    public void BtnClicked_AddAvatar()
    {
        // Example: with MaxAvatars 5 and five avatars owned, the popup shows in place of the
        // create window.
        if (UserInfo.Me.User.AvatarList.Count >= UserInfo.Me.MaxAvatars)
        {
            //Poplate the popup with translated strings
            string inBody = LocalizationChartData.GetString("20927"); // {0} are allowed in your inventory. You may need to recycle - Pop Up - Max Avatar -Body
            string inTitle = LocalizationChartData.GetString("17386"); // Sorry - Pop Up - Max Avatar -Title

            //Concatenate the MaxAvatar allowed with the body
            string totalBody = string.Format(inBody, UserInfo.Me.MaxAvatars);

            AJPWWindowManager.QueuePopupOK(totalBody, inTitle, null, null);
        }
        else
        {
            AJPWWindowManager.OpenWindow<UI_Window_AvatarCreate>("UI_Window_AvatarCreate", inWindow =>
            {
                inWindow.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
                inWindow.ApplyModeBasedSettings();
                inWindow.BuildButtons();

                SharedUtils.SetActiveUI(groupHide, false);
            });
        }
    }

    #endregion

    #region public api

    /// <summary>
    /// Button click event function for the avatar buttons on this window.
    /// </summary>
    /// <param name="avInfo">ActorInfo object whose data will be read.</param>
    public void Switch(ActorInfo avInfo)
    {
        //If attempting to switch to the current avatar, close the window and return.
        if (avInfo.avatarInfo == UserInfo.Me.User.CurrentAvInfo)
        {
            Close();
            return;
        }
        else if ((SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null && !SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.IsAvatarAllowed(avInfo.defID)) ||
                 (Avatar_Local.instance.isInNoSwitchTrigger && avInfo.defID != Avatar_Local.instance.Mesh.AvatarDef.defID))
        {
            bool _isAvatarNotAllowed = SingletonManagerBase<RoomManager>.instance.CurrentLevelDef != null && !SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.IsAvatarAllowed(avInfo.defID);
            bool _isInNoSwitchTrigger = (Avatar_Local.instance.isInNoSwitchTrigger && avInfo.defID != Avatar_Local.instance.Mesh.AvatarDef.defID);

            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("18824"), string.Empty, null, null);
            Close();
            return;
        }

        Avatar_Local.instance.ActorUI.CloseHostPVP();
        
        //Attempt to change the Avatar directly
        SingletonManagerBase<AvatarManager>.instance.AvatarSwitch(avInfo.avatarInfo);
    }

    void OnLoadScreen()
    {
        RoomXtHandler.RequestJoinRoom(ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446", true), false);
    }

    void OnAvatarSwitch(AvatarSwitchMessage inMessage)
    {
        if (inMessage.Success)
        {
            // Switch messages for other users are ignored, so only our own switch closes the
            // window.
            if (inMessage.AvatarInfo.userName == UserInfo.Me.UserName)
            {
                Close();
            }
        }
    }
    #endregion

    #region Recycle
    public void BtnClicked_RecycleAvatar()
    {
        SharedUtils.SetActiveUI(groupLoading, true);
        // This runs on GCR rather than the window, so the coroutine keeps going if this window
        // goes inactive.
        GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.AVATAR));
    }

    IEnumerator OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType inType)
    {
        yield return GCR.instance.StartCoroutine(UpdateServer());

        AJPWWindowManager.OpenWindow<UI_Window_RecycleItem>("UI_Window_RecycleItem", null);
        // OpenWindow takes no callback here, so we poll each frame until the recycle window sets
        // its instance.
        while (UI_Window_RecycleItem.instance == null)
        {
            yield return null;
        }
        UI_Window_RecycleItem.instance.Setup(inType);

        // The loading group only hides after Setup, so it stays visible until the recycle window
        // is ready.
        SharedUtils.SetActiveUI(groupLoading, false);
    }

    IEnumerator UpdateServer()
    {
        yield return new WaitForSeconds(Time.deltaTime);
    }

    #endregion

}
