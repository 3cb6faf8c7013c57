/*
 * Shows the chat moderation popup at a given severity, hides the local avatar's chat bubble, and,
 * for severe or high cases, locks the player out with a timed coroutine. Setup resets every
 * severity object, then shows the one for the given severity. Severe clears saved login info,
 * marks the disconnect as disciplinary and resets the game after a delay set in global chart data.
 * High shows tag-specific text and closes after highLockOutTime seconds. Medium shows none of the
 * severity objects.
 */
using UnityEngine;
using System.Collections;
using FENSANOR.NGUI;

public class UI_Window_ProtectiveChat : AJPWWindow
{
    #region Class Vars
    public static UI_Window_ProtectiveChat instance = null;

    public GameObject maxSeverityObject;
    public GameObject highSeverityObject;
    public GameObject mediumSeverityObject;
    public GameObject scrimObject;
    public GameObject prettyStuff;

    public UILabel maxSeverityLabel;
    public UILabel maxSeverityTitleLabel;

    public UILabel highSeverityLabel;
    public UILabel highSeverityTitleLabel;

    public UILabel mediumSeverityLabel;

    public GameObject backgroundTexture;
    public GameObject foregroundTexture;

    /// <summary>
    /// Holds the running lockout timer so a new Setup can stop it before starting another; this
    /// keeps only one timer pending.
    /// </summary>
    private Coroutine _currentLockOutRoutine;

    /// <summary>
    /// Seconds the High popup stays open before closing itself.
    /// </summary>
    public float highLockOutTime = 10.0f;
    #endregion

    #region Virtual Functions
    public override void MOnEnable()
    {
        base.MOnEnable();
        instance = this;
    }

    public override void MOnDisable()
    {
        // The scrim is left active when the window is disabled.
        CoreSharedUtils.SetActive(scrimObject, true);
        base.MOnDisable();
        instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    public void Setup(ChatSeverity chatSeverity, ChatTag chatTag, string naughtyWord)
    {
        // Hide the chat bubble that was being shown before this pops back up.
        if (Avatar_Local.instance != null)
        {
            Avatar_Local.instance.ActorUI.HideChatBubble();
        }

        // Set object's visibility based on severity.
        CoreSharedUtils.SetActive(scrimObject, true);
        CoreSharedUtils.SetActive(maxSeverityObject, false);
        CoreSharedUtils.SetActive(highSeverityObject, false);
        CoreSharedUtils.SetActive(mediumSeverityObject, false);
        CoreSharedUtils.SetActive(backgroundTexture, true);
        CoreSharedUtils.SetActive(foregroundTexture, true);
        SharedUtils.SetActiveUI(prettyStuff, true);
        switch (chatSeverity)
        {
            case ChatSeverity.Severe:
                if (Avatar_Local.instance != null)
                {
                    Avatar_Local.instance.ActorUI.HideChatBubble();
                }
                CoreSharedUtils.SetActive(scrimObject, true);
                CoreSharedUtils.SetActive(maxSeverityObject, true);
                maxSeverityTitleLabel.text = LocalizationChartData.GetString("17424");
                maxSeverityLabel.text = LocalizationChartData.GetString("17426");

                // Clears saved login info and records the disconnect reason before the lockout
                // timer starts.
                NetworkManager.ClearSavedLoginInfo();
                NetworkManager.DisconnectReason = DisconnectReason.Disciplined;

                if (_currentLockOutRoutine != null)
                {
                    GCR.instance.StopCoroutine(_currentLockOutRoutine);
                }
                // The lockout runs on GCR.instance rather than on this window.
                _currentLockOutRoutine = GCR.instance.StartCoroutine(SevereLockout());
                break;
            case ChatSeverity.High:
                if (Avatar_Local.instance != null)
                {
                    Avatar_Local.instance.ActorUI.HideChatBubble();
                }
                CoreSharedUtils.SetActive(highSeverityObject, true);
                SetLabelTextAndTitleFromChatTagVIALocalizationChart(chatTag, highSeverityLabel, highSeverityTitleLabel);

                if (_currentLockOutRoutine != null)
                {
                    GCR.instance.StopCoroutine(_currentLockOutRoutine);
                }
                _currentLockOutRoutine = GCR.instance.StartCoroutine(HighLockout());
                break;
            case ChatSeverity.Medium:
                // Medium chat popup lockout is currently DISABLED
                break;
        }
    }

    /// <summary>
    /// Bullying, PersonalInfo and Scamming each get their own title and text; any other tag gets
    /// the default pair.
    /// </summary>
    private void SetLabelTextAndTitleFromChatTagVIALocalizationChart(ChatTag chatTag, UILabel text, UILabel title)
    {
        string localizedTitle = string.Empty;
        string localizedText = string.Empty;
        switch (chatTag)
        {
            case ChatTag.Bullying:
                localizedTitle = LocalizationChartData.GetString("17422");
                localizedText = LocalizationChartData.GetString("17427");
                break;
            case ChatTag.PersonalInfo:
                localizedTitle = LocalizationChartData.GetString("17423");
                localizedText = LocalizationChartData.GetString("17429");
                break;
            case ChatTag.Scamming:
                localizedTitle = LocalizationChartData.GetString("17428");
                localizedText = LocalizationChartData.GetString("17425");
                break;
            default:
                localizedTitle = LocalizationChartData.GetString("17421");
                localizedText = LocalizationChartData.GetString("17430");
                break;
        }
        title.text = localizedTitle;
        text.text = localizedText;
    }

    private IEnumerator SevereLockout()
    {
        // The global value is divided by 1000 with integer division before being used as seconds,
        // so 2500 waits 2 seconds.
        yield return new WaitForSeconds(ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("34469").intValue / 1000);
        Destroy();
        // After the window closes, the game is reset.
        CoreSharedUtils.CoreReset(SplashError.NONE, string.Empty);
    }

    private IEnumerator HighLockout()
    {
        yield return new WaitForSeconds(highLockOutTime);
        Destroy();
    }

    private void Destroy()
    {
        // Despite the method name, this only closes the window.
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Hides the severity objects on close so the next Setup starts from hidden objects.
        CoreSharedUtils.SetActive(maxSeverityObject, false);
        CoreSharedUtils.SetActive(highSeverityObject, false);
        CoreSharedUtils.SetActive(mediumSeverityObject, false);
    }
    #endregion
}
