/*
 * Shown after a PvP match, this popup offers two toggles, add the opponent as a buddy and request
 * a rematch, plus a submit button that performs whichever are on. Setup records the opponent and
 * minigame, picks a rematch-only layout or the full layout, and subscribes to buddy-add requests;
 * OnClose unsubscribes. The popup closes itself when this opponent sends a buddy request, when the
 * current level is a minigame, or while loading. A rematch may first have to cancel the local
 * player's hosted PvP and wait for a confirmation message before the invite is sent.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_PostPVP : UIPopup
{
    public UI_Btn_Master submitBtn;

    public GameObject isBuddyGroup;
    public GameObject notBuddyGroup;
    public GameObject addBuddyOn;
    private bool _addBuddy = false;

	public GameObject rematchOn;
    private bool _rematch = false;

    private UserInfo _opponentInfo;
    private string _miniGameID;

    public void Setup(UserInfo inOpponentInfo, string inMiniGameID)
    {
        _opponentInfo = inOpponentInfo;
        _miniGameID = inMiniGameID;

        bool isGuestJammer = inOpponentInfo.userNameStatus == UserNameStatus.GuestJammer;
        bool isAlreadyBuddy = SingletonManagerBase<BuddyManager>.instance.GetBuddyByUserName(inOpponentInfo.GetUserName(false)) != null;

        // A guest opponent, an existing buddy or a guest local user rules out adding a buddy, so
        // only rematch is offered and it is preset to on.
        if (isGuestJammer || isAlreadyBuddy || UserInfo.Me.IsGuest)
        {
            _addBuddy = false;
            _rematch = true;

            isBuddyGroup.SetActive(true);
            notBuddyGroup.SetActive(false);
        }
        else
        {
            // Both flags start false, so each toggle flips to true. The full layout therefore
            // opens with both options on and a green submit button.
            BtnClicked_ToggleAddBuddy();
            BtnClicked_ToggleRematch();

            isBuddyGroup.SetActive(false);
            notBuddyGroup.SetActive(true);
        }

        CoreMessageManager.AddListener("Network.OnBuddyAddRequest", OnBuddyAddRequest);
    }

    public void BtnClicked_ToggleAddBuddy()
    {
        _addBuddy = !_addBuddy;
        if (_addBuddy)
        {
            SharedUtils.SetActiveUI(addBuddyOn, true);
        }
        else
        {
            SharedUtils.SetActiveUI(addBuddyOn, false);
        }
        UpdateSubmitBtn();
    }

	public void BtnClicked_ToggleRematch()
    {
        _rematch = !_rematch;
        if (_rematch)
        {
            SharedUtils.SetActiveUI(rematchOn, true);
        }
        else
        {
            SharedUtils.SetActiveUI(rematchOn, false);
        }
        UpdateSubmitBtn();
    }

    private void UpdateSubmitBtn()
    {
        // The button is reconfigured only if it is not already green. For example, turning rematch
        // off while buddy stays on leaves the button as it is.
        if (_addBuddy || _rematch)
        {
            if (submitBtn.type != UI_Btn_Master.EType.GREEN)
            {
                submitBtn.SetType(UI_Btn_Master.EType.GREEN);
                submitBtn.button.enabled = true;
            }
        }
        else if (!_addBuddy && !_rematch)
        {
            submitBtn.SetType(UI_Btn_Master.EType.DISABLED);
            submitBtn.button.enabled = false;
        }
    }

	public void BtnClicked_Submit()
    {
        // Both actions can run from one submit, and the popup closes right after starting them.
        if (_addBuddy)
        {
            SendBuddyRequest();
        }
		if (_rematch)
        {
            SendGameInvite();
        }
        Close();
    }

    private void SendGameInvite()
    {
		// When an invite cannot be sent now, a localized notice popup is queued instead.
		if (MinigameXtHandler.canSendPvpInvite())
		{
			// A local player who is already hosting PvP must cancel it first. The waiting window
			// and the invite follow only after OnHostPVPCanceled sees the confirmation.
			if (Avatar_Local.instance.info.hostPvpDef != null)
			{
				Avatar_Local.instance.ActorUI.CloseHostPVP();
				CoreMessageManager.AddListener("Network.ucpvp", OnHostPVPCanceled);
			}
			else
			{
				GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_WaitingForPlayer", OnWaitingForPlayerLoaded));
			}
		 }
		 else
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("19731"), string.Empty);
		}
	}

	// The host is willing to cancel to accept our new pvp invite.
    private void OnHostPVPCanceled(Message inMessage)
	{
		// Only the message for the local user's sfsUserId with defID "0" counts. Any other ucpvp
		// message is ignored, and the listener stays registered until the matching one arrives.
		int fromUserID = inMessage.GetParam<int>("sfsUserId");
		string defID = inMessage.GetParam<string>("defID");
		if (fromUserID == Avatar_Local.instance.userInfo.sfsUserId && defID == "0")
        {
			GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_WaitingForPlayer", OnWaitingForPlayerLoaded));
            CoreMessageManager.RemoveListener("Network.ucpvp", OnHostPVPCanceled);
        }
	}

    private void OnWaitingForPlayerLoaded(AJPWWindow inWindow)
    {
        UI_Window_WaitingForPlayer window = AJPWWindowManager.GetWindow("UI_Window_WaitingForPlayer") as UI_Window_WaitingForPlayer;
        if (window != null)
        {
            // The invite goes out only after the waiting window exists and has been set up with
            // this minigame and opponent.
            window.Setup(_miniGameID.GetFromChartData<MiniGameChartData>(), _opponentInfo);
            MinigameXtHandler.sendMinigamePvpInvite(_miniGameID, _opponentInfo.GetUserName(false));
        }
    }

    private void SendBuddyRequest()
    {
        // A guest local user gets the account-creation upsell instead, and the popup closes.
        if (UserInfo.Me.IsGuest)
        {
            AJPWWindowManager.OpenWindow<UI_Window_Upsell>("UI_Window_Upsell", delegate(UI_Window_Upsell inWindow)
            {
                GCR.instance.StartCoroutine(inWindow.Setup(UI_Window_Upsell.ETYPE.CREATEACCOUNT, UI_Window_Upsell.ECreateAccountFocus.BUDDIES_TREASUREHUNTS));
                AJPWWindowManager.QueuePopup(inWindow.name);
            });

            Close();
        }
        else
        {
            // The buddy cap comes from global chart data. At or above the cap, a notice is shown
            // and no request is sent.
            if (SingletonManagerBase<BuddyManager>.instance.Buddies.Count >= GlobalChartData.GetIntWithDefID("17901"))
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17902"), string.Empty);
            }
            else
            {
                if (_opponentInfo.userNameStatus == UserNameStatus.GuestJammer)
                {
                    AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21026"), string.Empty);
                    return;
                }

                // The send-animation popup shows the opponent's name before the network request
                // below.
                AJPWWindowManager.QueuePopupSendAnim(string.Format(LocalizationChartData.GetString("2531"), _opponentInfo.GetUserName(true), null, null, null, "buddyRequest"), null, null, null, null, null);

                if (SingletonManagerBase<AnalyticsManager>.instance != null)
                {
                    AnalyticsDef analyticsDef = "17474".GetFromChartData<AnalyticsChartData>();
                    SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef);
                }

                BuddyXtHandler.RequestBuddyAdd(_opponentInfo.GetUserName(false));
            }
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Removes the listener added in Setup so that a closed popup stops reacting to buddy
        // messages.
        CoreMessageManager.RemoveListener("Network.OnBuddyAddRequest", OnBuddyAddRequest);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    public void OnBuddyAddRequest(Message inMessage)
    {
        string userName = inMessage.GetParam<string>("userName");
        // A buddy request from this same opponent closes the popup.
        if (userName == _opponentInfo.GetUserName(false))
        {
            Close();
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // Checked every frame: entering a minigame level, or any loading in progress, closes the
        // popup.
        if (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.levelType == ELevelType.MINIGAME || CoreLoadingManager.IsLoading)
        {
            Close();
        }
    }
}
