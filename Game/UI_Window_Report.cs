/*
 * Lets the player report another player, or a pack through its owner, for one reason from a fixed
 * set, and optionally block them. The static Open overloads reuse the window if it is already open
 * or load it from its bundle. They then pass the target to SetUserInfo or SetPackInfo, which fill
 * the labels through SetLabels. OnOpen builds the reason buttons once, and each button reports the
 * player's choice back through SetReason. BtnClicked_Report needs a chosen reason, sends at most
 * one report per name for as long as the static list lives, and then closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Report : AJPWWindow
{
    public UI_Btn_ReportReason buttonPrefab;
    public UIScrollView scrollView;
    public UIGrid grid;
    public UILabel labelReview;
    public UILabel labelReason;
    public GameObject groupBottomButtons;
    public UIToggle blockCheckbox;

    /// <summary>
    /// Set by SetReason and cleared by SetLabels, so each new target starts with no reason chosen.
    /// </summary>
    private UI_Btn_ReportReason selectedReason;
    /// <summary>
    /// The account the report and block are sent for; after SetPackInfo returns it holds the pack
    /// owner, not null.
    /// </summary>
    private UserInfo userInfo;
    private PackInfo packInfo;
    /// <summary>
    /// Guards BuildList so that reopening the same window instance does not add a second set of
    /// buttons.
    /// </summary>
    private bool hasBuiltReasonList;

    /// <summary>
    /// Static, so the buttons built by any instance collect here; ClearContents destroys them and
    /// empties the list.
    /// </summary>
    private static List<UI_Btn_ReportReason> reportReasons = new List<UI_Btn_ReportReason>();
    /// <summary>
    /// Names already reported. Being static, it outlives any one window, so closing and reopening
    /// does not allow a second report of the same name. Matching is an exact string compare on
    /// GetUserName(false).
    /// </summary>
    private static List<string> _reportedPlayers = new List<string>();

    /// <summary>
    /// True only when the checkbox exists, is ticked, and the user is not already blocked, so an
    /// existing block is not requested again.
    /// </summary>
    private bool _blockPlayer
    {
        get
        {
            if (blockCheckbox != null && blockCheckbox.value && !SingletonManagerBase<BuddyManager>.instance.IsBlocked(userInfo.GetUserName(false)))
            {
                return true;
            }
            return false;
        }
    }

    public static void Open(UserInfo inUserInfo)
    {
        GCR.instance.StartCoroutine(OpenBundled(inUserInfo));
    }

    private static IEnumerator OpenBundled(UserInfo inUserInfo)
    {
        // Reuse an open window; otherwise the yield waits for the bundle to load, and the callback
        // captures the loaded instance. If loading gives nothing, window stays null and the target
        // is dropped.
        UI_Window_Report window = AJPWWindowManager.GetWindow("UI_Window_Report") as UI_Window_Report;
        if (window == null)
        {
            yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Report", (AJPWWindow loadedWindow) =>
            {
                window = loadedWindow as UI_Window_Report;
            }));
        }
        if (window != null)
        {
            window.SetUserInfo(inUserInfo);
        }
    }

    public static void Open(PackInfo inPackInfo)
    {
        GCR.instance.StartCoroutine(OpenBundled(inPackInfo));
    }

    private static IEnumerator OpenBundled(PackInfo inPackInfo)
    {
        // Same lookup-or-load sequence as the user overload, ending in SetPackInfo instead.
        UI_Window_Report window = AJPWWindowManager.GetWindow("UI_Window_Report") as UI_Window_Report;
        if (window == null)
        {
            yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Report", (AJPWWindow loadedWindow) =>
            {
                window = loadedWindow as UI_Window_Report;
            }));
        }
        if (window != null)
        {
            window.SetPackInfo(inPackInfo);
        }
    }

    private void SetLabels()
    {
        // Resets the reason label to its prompt text, so a reason picked for an earlier target
        // does not carry over.
        labelReason.text = LocalizationChartData.GetString("2544");
        selectedReason = null;
        // userInfo decides which name fills the review text; SetPackInfo nulls it first so that
        // the pack's display name is used here.
        if (userInfo != null)
        {
            labelReview.text = LocalizationChartData.Format("2685", new object[] { userInfo.GetUserName(true) });
        }
        else
        {
            labelReview.text = LocalizationChartData.Format("2685", new object[] { packInfo.NameForDisplay });
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        if (!hasBuiltReasonList)
        {
            BuildList();
        }
    }

    private void BuildList()
    {
        // Walks every ReportPlayerRule value. A value with no case keeps the empty text and gets
        // no button, so a new enum member shows nothing until it is mapped here.
        foreach (ReportPlayerRule rule in Enum.GetValues(typeof(ReportPlayerRule)))
        {
            string reasonText = string.Empty;
            switch (rule)
            {
                case ReportPlayerRule.Bully:
                    reasonText = LocalizationChartData.GetString("2687");
                    break;
                case ReportPlayerRule.Language:
                    reasonText = LocalizationChartData.GetString("2688");
                    break;
                case ReportPlayerRule.PersonalInfo:
                    reasonText = LocalizationChartData.GetString("2690");
                    break;
                case ReportPlayerRule.Security:
                    reasonText = LocalizationChartData.GetString("2691");
                    break;
                case ReportPlayerRule.BadDen:
                    reasonText = LocalizationChartData.GetString("2689");
                    break;
                case ReportPlayerRule.Scamming:
                    reasonText = LocalizationChartData.GetString("2692");
                    break;
                case ReportPlayerRule.Relationship:
                    reasonText = LocalizationChartData.GetString("2693");
                    break;
                case ReportPlayerRule.Username:
                    reasonText = LocalizationChartData.GetString("2694");
                    break;
                case ReportPlayerRule.JamAGram:
                    reasonText = LocalizationChartData.GetString("20494");
                    break;
                case ReportPlayerRule.PackName:
                    reasonText = LocalizationChartData.GetString("46676");
                    break;
                default:
                    break;
            }
            if (reasonText == string.Empty)
            {
                continue;
            }
            // Parent the button under the grid and reset its position, scale and rotation so that
            // the grid's layout alone places it.
            UI_Btn_ReportReason reasonButton = SharedUtils.Instance(buttonPrefab) as UI_Btn_ReportReason;
            reasonButton.transform.parent = grid.transform;
            reasonButton.transform.localPosition = CoreSharedUtils.Zero;
            reasonButton.transform.localScale = CoreSharedUtils.One;
            reasonButton.transform.localRotation = CoreSharedUtils.Identity;
            // Passing this lets the button call back into SetReason when it is picked.
            reasonButton.Setup(reasonText, rule, this);
            reportReasons.Add(reasonButton);
        }
        hasBuiltReasonList = true;
    }

    private void ClearContents()
    {
        foreach (UI_Btn_ReportReason reasonButton in reportReasons)
        {
            Destroy(reasonButton.gameObject);
        }
        reportReasons.Clear();
    }

    public void Reposition()
    {
        scrollView.ResetPosition();
    }

    public void SetReason(UI_Btn_ReportReason inReason)
    {
        // Called by a reason button; the text shown is copied from that button's own label.
        selectedReason = inReason;
        labelReason.text = inReason.labelReason.text;
    }

    public void BtnClicked_Report()
    {
        // Without a reason, a popup asks for one and the window stays open.
        if (selectedReason != null)
        {
            // A name already in the list only shows a popup and sends nothing, though the block
            // and close below still run. For example, reporting the same player twice in a session
            // sends one report.
            if (_reportedPlayers.Contains(userInfo.GetUserName(false)))
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2524"), string.Empty, null, null);
            }
            else
            {
                // The name is recorded before sending, so any later click for this name is caught
                // above.
                _reportedPlayers.Add(userInfo.GetUserName(false));
                FacilitatorXtHandler.ReportPlayer(userInfo.GetUserName(false), selectedReason.Rule);
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("2523"), string.Empty, null, null);
            }
            // Blocking does not depend on whether a report was sent this time.
            if (_blockPlayer)
            {
                BuddyXtHandler.RequestBuddyBlock(userInfo.GetUserName(false));
            }
            Close(true, false);
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("17931"), string.Empty, null, null);
        }
    }

    public void TurnOffBottomButtons()
    {
        SharedUtils.SetActiveUI(groupBottomButtons, false);
    }

    public void TurnOnBottomButtons()
    {
        SharedUtils.SetActiveUI(groupBottomButtons, true);
    }

    private void SetUserInfo(UserInfo inUserInfo)
    {
        userInfo = inUserInfo;
        SetLabels();
    }

    private void SetPackInfo(PackInfo inPackInfo)
    {
        packInfo = inPackInfo;
        // Clearing userInfo before SetLabels forces the pack branch; a user left from an earlier
        // SetUserInfo call would otherwise be named.
        userInfo = null;
        SetLabels();
        // The labels name the pack; the report ("fr" names a player) and the block go to its owner.
        userInfo = UserInfo.Create(inPackInfo.ownerUsername, inPackInfo.ownerUsernameStatus);
    }

    public void BtnClicked_SelectReason()
    {
        AJPWWindowManager.OpenWindow<AJPWWindow>("window_selectReportReason", null);
        // Returns the scroll view to its reset position after opening the reason picker.
        Reposition();
    }
}
