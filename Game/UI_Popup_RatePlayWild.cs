/*
 * Asks whether the player enjoys the game, then branches to a rate-the-app page or a feedback
 * page. The three content groups share one window, and SetMode shows only the one matching the
 * mode. Awake starts in Main. Declining to rate records the current date in a user variable.
 * Rating goes through the parent-challenge window with a store URL picked per platform.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_RatePlayWild : AJPWWindow
{
    private Mode _mode;

    public GameObject groupDoYouLikePW;

    public GameObject groupPleaseRate;

    public GameObject groupFeedback;

    public override void Awake()
    {
        base.Awake();
        SetMode(Mode.Main);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    public void BtnCicked_Main_Yes()
    {
        SetMode(Mode.RequestRate);
    }

    public void BtnClicked_Main_No()
    {
        SetMode(Mode.RequestFeedback);
    }

    public void BtnClicked_NoThanks()
    {
        SetAppRateDate();
        Close();
    }

    public void BtnClicked_Feedback_Yes()
    {
        // Closes every window and shows the HUD loading indicator before opening the message-board
        // feedback window.
        AJPWWindowManager.CloseAll(false);
        UI_HUD.instance.Loading(true);
        UI_Window_Feedback.Open(UI_Window_Feedback.FeedbackType.MessageBoard);
    }

    public void BtnClicked_Close()
    {
        Close();
    }

    public void BtnClicked_Rate_GotoAppStore()
    {

        string appURL = null;
        // Android reads string 28272; iPhone and every other platform read 28271.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            appURL = LocalizationChartData.GetString("28271");
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            appURL = LocalizationChartData.GetString("28272");
        }
        else
        {
            appURL = LocalizationChartData.GetString("28271");
        }

        // The URL is passed to the parent challenge rather than opened here.
        UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.URL, this, appURL);
    }

    public void SetMode(Mode inMode)
    {
        // Each group is active only for its own mode, so Mode.None hides all three.
        SharedUtils.SetActiveUI(groupDoYouLikePW, inMode == Mode.Main);
        SharedUtils.SetActiveUI(groupPleaseRate, inMode == Mode.RequestRate);
        SharedUtils.SetActiveUI(groupFeedback, inMode == Mode.RequestFeedback);
    }

    private void SetAppRateDate()
    {
        // The integer from DateUtils.DateToInt is stored under user variable 28308.
        int intDate = DateUtils.DateToInt();

        UserInfo.Me.SetUserVar("28308", intDate);
    }

    public enum Mode
    {
        None,
        Main,
        RequestRate,
        RequestFeedback
    }
}
