using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENSANOR.NGUI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;
using System.Linq;
using System;

///////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////////////////////////////////////////
public class GameUIManager : SingletonManagerBase<GameUIManager>
{
    /// <summary>
    /// Reset to JOURNAL for guests before the upsell window loads, and read once that window has
    /// downloaded.
    /// </summary>
    private UI_Window_Upsell.ECreateAccountFocus _createAccountfocus = UI_Window_Upsell.ECreateAccountFocus.JOURNAL;

    public AnimationCurve squiggle;
    public AnimationCurve bounce;
    #region Properties

    public bool SeenLatestJournal
    {
        get
        {
            JamaaJournalDef jamaaJournal = UI_Window_JamaaJournal.GetAvailableJamaaJournal();
            string jamaaJournalId = string.Empty;
            if (jamaaJournal != null)
            {
                jamaaJournalId = jamaaJournal.defName;
            }

            // Also true when no journal is available and the stored value is empty, so nothing is
            // shown then.
            string lastDefNameViewed = CoreLocalSaveManager.instance.GetString("JamaaJournalVersion", true);
            return jamaaJournalId == lastDefNameViewed;
        }
    }
    #endregion

    #region Initialization

    public override bool HasInitCoroutine()
    {
        return true;
    }

    public override IEnumerator InitCoroutine()
    {
        CoreMessageManager.AddListener("FirstLevelInit", OnFirstLevelInit, string.Empty);
        CoreMessageManager.AddListener("FirstWorldInit", OnFirstWorldInit, string.Empty);
        CoreMessageManager.AddListener<PackPointUpdateMessage>("Network.#pp", OnPackPointUpdate, string.Empty);
 


        // input blocker
        yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_InputBlocker", null));
        UI_Window_InputBlocker inputBlocker = AJPWWindowManager.GetWindow("UI_Window_InputBlocker") as UI_Window_InputBlocker;
        // Kept alive across closes so later opens reuse the same blocker instance.
        inputBlocker.DestroyOnClose = false;
        // hud
        yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_HUD", null));
        UI_HUD.instance.DestroyOnClose = false;
    }



    private void OnFirstLevelInit(Message inMessage)
    {
    }

    void OnFirstWorldInit(Message inMessage)
    {
        // Registered once, on the first world init; the back button opens Settings.
        BackButtonHandler.Push(() => {
            Debug.Log("GameUIManager.OnBackButton");
            AJPWWindowManager.OpenWindow<UI_Settings>("UI_Window_Settings", null);
        });
        // Run on GCR so the flow is not tied to this manager's lifetime.
        GCR.instance.StartCoroutine(FirstInitFlow());
    }
    #endregion

    #region Update
    /// <summary>
    /// First check to open popups, based on what the server sends
    /// </summary>
    /// <returns></returns>
    IEnumerator FirstInitFlow()
    {
        // Wait for the loading bar to be hidden
        while (CoreLoadingManager.IsLoading)
        {
            yield return null;
        }

        // Short pause after loading so the first popup does not show while the loading screen is
        // hiding.
        yield return new WaitForSeconds(0.5f);

        // Wait while the user is null
        while (UserInfo.Me.User == null)
        {
            yield return null;
        }
        
        // For Guest user show register window
        if (UserInfo.Me.IsGuest)
        {
            _createAccountfocus = UI_Window_Upsell.ECreateAccountFocus.JOURNAL;
            GCR.instance.StartCoroutine(AJPWWindowManager.LoadBundledWindow("UI_Window_Upsell", OnUpsellWindowDownloaded));
        }
        else // Otherwise for non-guest users, check if a membership related popup should pop
        {
            if (SharedUtils.MembershipAvailable)
            {
                /* If the user is a new member or was
                   previously a member but became a guest,
                   show the new member/guest dialog
                   depending on the user's membership status.
                   This will be handled by popup like any other popup,
                   and it will postpone any further popups.
                */
                if (UserInfo.Me.User.accountTypeChanged)
                {
                    if (UserInfo.Me.User.isMember)
                    {
                        AJPWWindowManager.QueuePopup("UI_Popup_Member_New");
                    }
                    else
                    {
                        AJPWWindowManager.QueuePopup("UI_Popup_Member_Expired");
                    }
                }

                /* For current members, check if their membership is going
                 * to expire soon. If it is within a global value defined number of days, 
                 * show the "subscription will expire soon" popup, otherwise do nothing.
                 */
                if (UserInfo.Me.User.isMember)
                {
                    // The warning shows only for 1 to N days left; for example, with N=7, 3 days
                    // gives a warning and 0 days does not.
                    int ExpiringSoonThresholdDays = GlobalChartData.GetIntWithDefID("38294");
                    if (UserInfo.Me.DaysLeftOnSubscription > 0
                        && UserInfo.Me.DaysLeftOnSubscription <= ExpiringSoonThresholdDays)
                    {
                        AJPWWindowManager.QueuePopup("UI_Popup_Member_Expiring");
                    }
                }
            }

            ShowJamaaJournalIfNewVersion();

			/* Check account expiration */
            if (CoreLocalSaveManager.instance.HasKey("ExpirationPopupDate", true))
            {
                var expirationPopupDay = (int)CoreLocalSaveManager.instance.GetInt("ExpirationPopupDate", true);
                var DaysBeforeAccountExpirationToNotifyParent = GlobalChartData.GetIntWithDefID("33252");
                // The parent popup shows at most once per day of the month and never once the
                // account has expired.
                bool accountIsExpired = UserInfo.Me.AccountExpirationDaysLeft == 0;

                if (UserInfo.Me.AccountExpirationDaysLeft <= DaysBeforeAccountExpirationToNotifyParent)
                {
                    // Only the day of the month is compared, so the same day in a later month
                    // counts as already shown.
                    if (expirationPopupDay != DateTime.Today.Day && !accountIsExpired)
                    {
                        QueueWindow("UI_Window_ParentPermission");
                    }
                }

                // The stamp is written whether or not the popup showed, so the check runs again
                // only on another day.
                CoreLocalSaveManager.instance.SetInt("ExpirationPopupDate", DateTime.Today.Day, true, true);
            }
            else
            {
                CoreLocalSaveManager.instance.SetInt("ExpirationPopupDate", DateTime.Today.Day, true, true);
            }

            bool justRegisteredAccount = CoreLocalSaveManager.instance.GetBool("JustRegistered", false, true);
            if (justRegisteredAccount)
            {
                QueueWindow("UI_Window_Account_Register_Reward");
                // Deleted after queueing so the reward window shows once per registration.
                CoreLocalSaveManager.instance.DeleteKey("JustRegistered", true);
            }
        }

        // Check if the user has any un-viewed gifts, if there are gifts then show gifts
        if (UserInfo.Me.gifts.Count > 0)
        {
            // Gifts go into the gift popup's own queue first; one queued window then shows them
            // all.
            foreach (var _currentGift in UserInfo.Me.gifts.Values)
            {
                // Enqueue the each gift pending to be viewed by the user
                UI_Popup_Gift.Enqueue(_currentGift);
            }

            // Open the gift popup
            QueueWindow("UI_Popup_Gift");
        }
        // Gifts pushed from here on are shown as they come; one pushed before is among the gifts
        // above, so it is shown (and taken) once. The event name is matched exactly as it is spelled here.
        CoreMessageManager.AddListener<GiftListMessage>("Nework.gp", OnGiftPush, string.Empty);

        // Check if we should show new page, if so then show new page
        ShowWhatNextWindowIfNeverSeen();

        // Check if user has daily gift
        ShowDailyGiftIfAvailable();
        UI_Window_DailySpin.OpenIfCanSpin();
        // Skipped in fake-server mode.
        if (!NetworkManager.IsFakeServerMode)
        {
            ShowBirthdayGiftPopupIfAvailable();
        }
        // Check if we should ask for a rating
        ShowRatePlayWildPopup();
        // Check if we should update the user
        CheckNotifyIfNewVersion();
        // Check if there are any IAP promos to show
        CheckIAPPromos();
        // Notify the inventory menus
        CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", new object[] { "message", "den" });
        // Each inventory category is announced in a separate message.
        CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", new object[] { "message", "denItem" });
        CoreMessageManager.SendMessageOld("OnInventoryMenuOpened", new object[] { "message", "avatarAccessory" });
        GCR.instance.StartCoroutine(SharedUtils.CheckNewDay());

    }

    void ShowLoreIntroIfNeverSeen()
    {
        if (!NetworkManager.IsFakeServerMode && !UserInfo.Me.GetUserVarBit("20515", 3))
        {
            QueueWindow("UI_Popup_Lore_Introduction");
        }
    }

    public void CheckIAPPromos()
    {
        var validIAPs = SingletonManagerBase<IAPManager>.instance.GetAvailableToBuyNowIAPDefs();
        foreach (var iap in validIAPs)
        {
            if (iap.isPromotion)
            {
                // One promotion popup at most, however many promotions are valid.
                QueueWindow(UI_Popup_IAP_Promotion.windowId);
                break;
            }
        }
    }

    void ShowIAPNotificationIfNeverSeen()
	{
		// Check if user has seen this popup or not
		if (!NetworkManager.IsFakeServerMode && !UserInfo.Me.GetUserVarBit ("20515", 5)) {
			QueueWindow ("UI_Popup_IAPNotification");
		}
    }

    void ShowJamaaJournalIfNewVersion()
    {
        if (GlobalSettingsManager.instance.showNewsPageInEditor)
        {
            // The editor setting clears the stored version so the journal shows again.
            CoreLocalSaveManager.instance.SetString("JamaaJournalVersion", string.Empty, true, true);
        }

        if (!SeenLatestJournal)
        {
            // Cleared before showing so the editor override only applies once per session.
            GlobalSettingsManager.instance.showNewsPageInEditor = false;

            JamaaJournalDef jamaaJournal = UI_Window_JamaaJournal.GetAvailableJamaaJournal();
            string jamaaJournalId = string.Empty;
            if (jamaaJournal != null)
            {
                jamaaJournalId = jamaaJournal.defName;
            }
            // The version is saved before the journal is queued, so it counts as seen even if the
            // window never opens.
            CoreLocalSaveManager.instance.SetString("JamaaJournalVersion", jamaaJournalId, true, true);

            ShowJamaaJournal();
        }
    }

    public void ShowJamaaJournal()
    {
        QueueWindow("UI_Window_JamaaJournal");
    }

    void OnUpsellWindowDownloaded(AJPWWindow inWindow)
    {
        UI_Window_Upsell uiWindow = inWindow as UI_Window_Upsell;
        if (uiWindow != null)
        {
            GCR.instance.StartCoroutine(uiWindow.Setup(UI_Window_Upsell.ETYPE.CREATEACCOUNT, _createAccountfocus));
        }
        // uiWindow.name is read even when the cast returns null.
        QueueWindow(uiWindow.name);
    }

    /// <summary>
    /// Check if Player is eligible for daily gift popup
    /// </summary>
    void ShowDailyGiftIfAvailable()
    {
        // Get whether to show popups or not
        bool showPopups = UserInfo.Me.GetUserVarBit("20515", 6);
        if (showPopups)
        {
            CalendarDef calendarDef = CalendarChartData.GetDefWithDefID("27684", true);
            ListDef dailyGiftListDef = ListChartData.GetDefWithDefID("27651", true);
            DailyGiftDef dailyGiftDef = null;
            // When several gifts are for today, the last one in the list wins.
            for (int i = 0; i < dailyGiftListDef.refs.Count; i++)
            {
                DailyGiftDef dailyGiftChallengeDefLoop = DailyGiftChartData.GetDefWithDefID(dailyGiftListDef.refs[i], true);
                if (dailyGiftChallengeDefLoop.IsToday)
                {
                    dailyGiftDef = dailyGiftChallengeDefLoop;
                }
            }
            // Missing chart defs throw here, because GetDefWithDefID is called with true.
            if (calendarDef.IsAvailable && dailyGiftDef != null && !UserInfo.Me.HasRedeemedDailyGift(dailyGiftDef))
            {
                QueueWindow("UI_Window_DailyGifts");
            }
        }
    }

    /// <summary>
    /// Show the popup for birthday gift if player is eligible for it.
    /// </summary>
    void ShowBirthdayGiftPopupIfAvailable()
    {
        DailyGiftDef dailyGiftDef = DailyGiftChartData.GetDefWithDefID("33815", true);
        if (dailyGiftDef.IsToday && !UserInfo.Me.HasRedeemedDailyGift(dailyGiftDef))
        {
            QueueWindow("UI_Popup_Birthday");
        }
    }

    void ShowRatePlayWildPopup()
    {
        int numlastClient = UserInfo.Me.GetUserVar("28308");
        // A stored value of 0 counts as an update, so users with no record qualify.
        bool appUpdated = (numlastClient == 0 || numlastClient < GlobalChartData.GetIntWithDefID("28307"));

        if (appUpdated)
        {
            int loginsBeforeShow = GlobalChartData.GetIntWithDefID("28305");
            int loginRate = GlobalChartData.GetIntWithDefID("28287");

            bool showOnLoginNum = (UserInfo.Me.NumLogins == loginsBeforeShow);
            if (showOnLoginNum)
            {
                QueueWindow("UI_Popup_RatePlayWild");
            }
            else
            {
                // Shows every loginRate logins after the first one; for example, with before=5 and
                // rate=3 it shows on logins 5, 8, 11 and so on. A rate of 0 throws a divide by
                // zero.
                bool showOnLoginRate = (UserInfo.Me.NumLogins > loginsBeforeShow) && ((UserInfo.Me.NumLogins - loginsBeforeShow) % loginRate == 0);
                if (showOnLoginRate)
                {
                    QueueWindow("UI_Popup_RatePlayWild");
                }
            }
        }
    }

    void ShowWhatNextWindowIfNeverSeen()
    {
        if (!UserInfo.Me.GetUserVarBit("20515", 6))
        {
            int nextWindowVersion = UserInfo.Me.GetUserVar("27872");
            if (nextWindowVersion != 0) // Not sure if this check is needed, but better safe than sorry
            {
                QueueWindow("UI_Popup_WhatNext");
                // Clears the version so the window shows once per version.
                UserVarXtHandler.SetUserVar("27872", 0, true);
            }
            else
            {
                UserInfo.Me.SetUserVar("20515", 6, true, false);
            }
        }
    }

    void CheckNotifyIfNewVersion()
    {
        bool showOnNewClient = GlobalChartData.GetBoolWithDefID("42107", false);
        if (showOnNewClient)
        {
            AJPWWindowManager.QueuePopupOK(SharedUtils.GetNewVersionNotificationString(), LocalizationChartData.GetString("42124"));
        }
    }

    void OnGiftPush(GiftListMessage inMessage)
    {
        StartCoroutine(OnGiftPushDelay(inMessage));
    }

    IEnumerator OnGiftPushDelay(GiftListMessage inMessage)
    {
        List<GiftInfo> cTempGiftInfo = new List<GiftInfo>();
        List<GiftInfo> cTempGiftInfoLevelUp = new List<GiftInfo>();
        foreach (GiftInfo cGiftInfo in inMessage.Gifts)
        {
            if (cGiftInfo.fromType == GiftFromType.LevelUp)
            {
                cTempGiftInfoLevelUp.Add(cGiftInfo);
            }
            else
            {
                cTempGiftInfo.Add(cGiftInfo);
            }
        }
        if (cTempGiftInfo.Count > 0)
        {
            for (int i = 0; i < cTempGiftInfo.Count; ++i)
            {
                UI_Popup_Gift.Enqueue(cTempGiftInfo[i]);
            }
            // While the daily gift window is open, the gift popup opens right away and skips the
            // queue.
            if (AJPWWindowManager.GetWindow("UI_Window_DailyGifts") != null)
            {
                AJPWWindowManager.OpenWindow<UI_Popup_Gift>("UI_Popup_Gift", null);
            }
            else
            {
                QueueWindow("UI_Popup_Gift");
            }
        }
        if (cTempGiftInfoLevelUp.Count > 0)
        {
            // let xp window open first, then add these gifts
            yield return new WaitForSeconds(2.0f);
            if (UI_Popup_XPNotify.instance != null)
            {
                if (UI_Popup_XPNotify.instance.IsOpenOrOpening)
                {
                    // This waits a single frame and does not wait for the XP popup to close.
                    yield return null;
                }
            }
            // added some delay before opening gift popups, after xp popup
            yield return new WaitForSeconds(1.0f);
            for (int i = 0; i < cTempGiftInfoLevelUp.Count; ++i)
            {
                UI_Popup_Gift.Enqueue(cTempGiftInfoLevelUp[i]);
            }

            if (AJPWWindowManager.GetWindow("UI_Window_DailyGifts") != null)
            {
                AJPWWindowManager.OpenWindow<UI_Popup_Gift>("UI_Popup_Gift", null);
            }
            else
            {
                QueueWindow("UI_Popup_Gift");
            }
        }
    }

    void OnPackPointUpdate(PackPointUpdateMessage inMessage)
    {
        // Delayed so the XP popup opens after the same network update has been handled.
        MonoBehaviorExt.DoAfterSeconds(this, 0.25f, () =>
        {
            UI_Popup_XPNotify.OpenWindow(inMessage);
        });
    }

    void OnPackFeedInfo(PackFeedInfoMessage msg)
    {
        switch (msg.feed.feedType)
        {
            case "packInviteAccept":
                {
                    break;
                }
            case "packInviteReject":
                {
                    break;
                }
            case "packInviteCancel":
                {
                    break;
                }
            case "packKick":
                {
                    break;
                }
            case "packRoleChange":
                {
                    break;
                }
        }
    }
    #endregion



    #region Logic
   
    Queue<string> _queuedWindowIds = new Queue<string>();

    public void QueueWindow(string id)
    {
        // The queue keeps the id until its window opens, so a count of 1 means only this id is
        // waiting.
        _queuedWindowIds.Enqueue(id);

        // If no window is showing and we are only going to show one right now, then open it
        if (_currentWindow == null && _queuedWindowIds.Count <= 1)
        {
            OpenQueuedWindow();
        }
    }

    AJPWWindow _currentWindow;

    void OnQueuedWindowClosed(AJPWWindow window)
    {
		// Remove an event Listener
		window.OnCloseCompleteEvent.RemoveListener(OnQueuedWindowClosed);

        // If there are more windows in the queue, open it
        if (_queuedWindowIds.Count > 0)
        {
            GCR.instance.StartCoroutine(WaitToOpenQueuedWindow());
        }
        else
        {
            // Cleared only when the queue is empty, so a window queued during the 0.1s wait is
            // itself queued and shown after.
            _currentWindow = null;
        }
    }

    IEnumerator WaitToOpenQueuedWindow()
    {
        // Short gap between windows so one can finish closing before the next opens.
        yield return new WaitForSeconds(0.1f);
        OpenQueuedWindow();
    }

    void OpenQueuedWindow()
    {
        // Peek and not Dequeue, so that a QueueWindow call made while this one is opening sees a
        // count above 1 and does not open a second window.
        var id = _queuedWindowIds.Peek();

        System.Action<AJPWWindow> postOpenAction = delegate (AJPWWindow window)
        {
            // Found we need to dequeue it after its open, otherwise the dequeue might happen before
            // the window is actually closed if you end up closing it before it opens
            _queuedWindowIds.Dequeue();

            // Attach event
            _currentWindow = window;
            window.OnCloseCompleteEvent.AddListener(OnQueuedWindowClosed);
        };

        AJPWWindowManager.OpenWindow<AJPWWindow>(id, postOpenAction);
    }

    #endregion

}
