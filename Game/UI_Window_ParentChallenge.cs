/*
 * Puts an action behind a multiplication question: two random factors are shown and the user picks
 * their product from five numbered choices. The static Open loads the window bundle and calls
 * Setup with the challenge type and the window that asked for it. MOnEnable builds a new question
 * each time the window is enabled. A right answer runs the action for the type (purchase
 * callbacks, privacy page, or age-gate or app link) and closes the window. A wrong answer shows a
 * popup whose close handler may reopen the rating popup and then closes this window.
 */
using FENSANOR.NGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_Window_ParentChallenge : AJPWWindow
{
    public enum EChallengeType
    {
        URL = 0, ACCESS = 1, PRIVACY = 2
    };

    public UILabel labelNum1;
    public UILabel labelNum2;
    public UILabel labelAnswer;
    public UILabel labelChallengeReason;
    private int _rnd1;
    private int _rnd2;
    private int _answer;
    public UI_ParentChallengeItem choicePrefab;
    public UIGrid gridChoices;

    private List<int> _choiceList = new List<int>();
    private EChallengeType _challengeType;
    /// <summary>
    /// The window reference is closed on dismissal for ACCESS. Its name is stored separately
    /// because the name is still checked after Open has closed the rating popup.
    /// </summary>
    private AJPWWindow _accessWindow;

    private string _accessWindowName;

    private static UI_Window_ParentChallenge _instance = null;
    /// <summary>
    /// Non-null only from OnOpen until OnClose or MOnDestroy.
    /// </summary>
    public static UI_Window_ParentChallenge instance { get { return _instance; } }

    public GameObject groupDisclaimer;
    public GameObject groupLoading;

    #region properties
    /// <summary>
    /// Reads and writes the label text directly; BtnClicked_SubmitAnswer parses this value.
    /// </summary>
    public string Answer
    {
        get
        {
            return labelAnswer.text;
        }
        set
        {
            labelAnswer.text = value;
        }

    }

    public List<int> ChoiceList
    {
        get
        {
            return _choiceList;
        }
    }
    #endregion

    #region AJPW window overrides
    protected override void OnOpen()
    {
        base.OnOpen();
        _instance = this;
    }
    protected override void OnClose()
    {
        base.OnClose();
        if (UI_Window_Feedback.instance != null)
            UI_Window_Feedback.instance.SetKeyboardFocus();
        _instance = null;
    }
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        _instance = null;
    }
    #endregion
    /// <summary>
    /// inWindow must be non-null, since its name is read. The callback looks the window up by name
    /// instead of using its argument, and closes UI_Popup_RatePlayWild after Setup when that popup
    /// was the caller.
    /// </summary>
    public static void Open(EChallengeType inChallengeType, AJPWWindow inWindow, string inChallengeReason = null)
    {
        Action<AJPWWindow> OnWindowBundleLoaded = delegate(AJPWWindow window)
        {   
            UI_Window_ParentChallenge pc = AJPWWindowManager.GetWindow("UI_Window_ParentChallenge") as UI_Window_ParentChallenge;

            // Open Parent Challenge window
            pc.Setup(inChallengeType, inWindow, inChallengeReason);

            // If UI_Popup_RatePlayWild - need to close that window so we don't count the survey if the parent gets the challenge wrong
            if (inWindow.name == "UI_Popup_RatePlayWild")
            {
                AJPWWindowManager.CloseWindow("UI_Popup_RatePlayWild");
            }

            return;
        };

        // Started on GCR.instance because this static method has no window instance to run a
        // coroutine on.
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_ParentChallenge", OnWindowBundleLoaded));
    }
    #region private methods
    private void Setup(EChallengeType inChallengeType, AJPWWindow inWindow, string inChallengeReason)
    {
        _challengeType = inChallengeType;
        _accessWindow = inWindow;
        _accessWindowName = inWindow.name;

        // A null or empty reason leaves the label's existing text.
        if (!String.IsNullOrEmpty(inChallengeReason))
            labelChallengeReason.text = inChallengeReason;
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Example: factors 4 and 7 give an answer of 28; the answer label goes back to "?" each
        // time.
        labelAnswer.text = "?";

        _rnd1 = SharedUtils.Randomize(3, 9);
        labelNum1.text = _rnd1.ToString();
        _rnd2 = SharedUtils.Randomize(3, 9);
        labelNum2.text = _rnd2.ToString();

        _answer = _rnd1 * _rnd2;

        SpawnChoices();
    }

    /// <summary>
    /// Spawns the answer first, then four more values from Random.Range(10, 99), which gives 10 to
    /// 98. SpawnChoiceItem retries duplicates, so the grid always ends with five distinct values.
    /// </summary>
    void SpawnChoices()
    {
        _choiceList.Clear();
        SharedUtils.DestroyChildren(gridChoices.transform);

        SpawnChoiceItem(_answer);

        int choiceCount = 5;
        for (int i = 0; i < choiceCount - 1; i++)
        {
            int choice = UnityEngine.Random.Range(10, 99);
            SpawnChoiceItem(choice);
        }

        gridChoices.Reposition();
    }

    public void SpawnChoiceItem(int inChoice)
    {
        // A value that is already listed is not spawned; a new value is drawn and the method calls
        // itself until it finds an unused one.
        if (!_choiceList.Contains(inChoice))
        {
            UI_ParentChallengeItem clone = SharedUtils.Instantiate(choicePrefab);
            clone.transform.parent = gridChoices.transform;
            clone.transform.localPosition = CoreSharedUtils.Zero;
            clone.transform.localRotation = CoreSharedUtils.Identity;
            clone.transform.localScale = CoreSharedUtils.One;
            // The object name is a random number from 0 to 19, unrelated to the choice value.
            int testrandom = UnityEngine.Random.Range(0, 20);
            clone.name = testrandom.ToString();
            clone.Setup(this, inChoice.ToString());
            _choiceList.Add(inChoice);
        }
        else
        {
            int choice = UnityEngine.Random.Range(10, 99);
            SpawnChoiceItem(choice);
        }
    }

    public void BtnClicked_SubmitAnswer()
    {
        bool isAnswerCorrect = false;
        int myAnswerInt;

        // Text that is not a number, such as the "?" placeholder, fails TryParse and counts as a
        // wrong answer.
        if (Int32.TryParse(this.Answer, out myAnswerInt) && myAnswerInt == _answer)
        {
            isAnswerCorrect = true;

            // Append "?lang=" to URLs here for proper localization
            string localizeTag = "?lang=";
            // Example: abbreviation "en" gives "?lang=en", which is added to the end of the
            // charted URL.
            string abbreviation = LocalizationChartData.GetCurrentLanguageAbbreviation();
            string localizedURL = localizeTag + abbreviation;

            switch (_challengeType)
            {
                // Notifies whichever of the IAP and subscription detail windows is open, or both
                // if both are found.
                case EChallengeType.ACCESS:
                    UI_Window_IAP_Details iapWindow = AJPWWindowManager.GetWindow("UI_Window_IAP_Details") as UI_Window_IAP_Details;
                    if (iapWindow != null)
                    {
                        iapWindow.ParentChallengeSuccess_Purchase();
                    }

                    UI_Window_Subscription_Details subWindow = AJPWWindowManager.GetWindow("UI_Window_Subscription_Details") as UI_Window_Subscription_Details;
                    if (subWindow != null)
                    {
                        subWindow.ParentChallengeSuccess_Purchase();
                    }
                    break;

                case EChallengeType.PRIVACY:
                    string privatePolicyURL = URLChartData.GetUrlForCurrTierWithDefID("34874");
                    privatePolicyURL += localizedURL;
                    Application.OpenURL(privatePolicyURL);
                    break;

                default:
                    string ageGateUrl = URLChartData.GetUrlForCurrTierWithDefID("20302");
                    ageGateUrl += localizedURL;

                    //5017: For Play Wild -  We did the subsurvey as a 'one-off' - inside the rate us for play wild.
                    if (_accessWindowName == "UI_Popup_RatePlayWild")
                    {
                        // Set UserPref - Age Gate Check
                        UserInfo.Me.SetUserVar("28308", DateUtils.DateToInt());

                        string appUrl = null;

                        // Android uses its own chart entry; every other platform, the editor
                        // included, uses the iOS entry.
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            appUrl = URLChartData.GetUrlForCurrTierWithDefID("28262"); // iOS app URL
                        }
                        else if (Application.platform == RuntimePlatform.Android)
                        {
                            appUrl = URLChartData.GetUrlForCurrTierWithDefID("28277"); // Android app URL
                        }
                        else
                        {
                            appUrl = URLChartData.GetUrlForCurrTierWithDefID("28262"); // iOS app URL
                        }
                        
                        // The survey popup is closed only when an app URL was found and opened.
                        if (!string.IsNullOrEmpty(appUrl))
                        {
                            Application.OpenURL(appUrl);

                            // 5017: Now close the Survey too
                            AJPWWindowManager.CloseWindow("UI_Popup_RatePlayWild");
                        }
                    }
                    else
                    {
                        // For the rating popup, ageGateUrl is built but not opened.
                        Application.OpenURL(ageGateUrl);
                    }
                    break;
            }

            // Show the loading spinner
            Loading(true);

            // Reached only after a correct answer, with the loading group already shown.
            Close();
        }

        if (!isAnswerCorrect)
        {
            string msg = LocalizationChartData.GetString("20930");
            string item = LocalizationChartData.GetString("20931");

            // When the popup closes, OnWrongClose runs; this window stays open until then.
            AJPWWindowManager.QueuePopupOK(
                item, msg,
                OnWrongClose);
        }
    }

    public void BtnClicked_Close()
    {
        // URL and PRIVACY close only this window; ACCESS also closes the requesting window.
        switch (_challengeType)
        {
            case EChallengeType.URL:
                break;

            case EChallengeType.ACCESS:
                if (_accessWindow != null)
                    _accessWindow.Close(true, false);
                break;
        }

        Close(); // close PC window
    }

    /// <summary>
    /// Sets the label and then runs the same check as the submit button.
    /// </summary>
    public void SubmitAnswer(string inAnswer)
    {
        labelAnswer.text = inAnswer;
        this.Answer = inAnswer;
        this.BtnClicked_SubmitAnswer();
    }

    void OnWrongClose(string inMessage)
    {
        // The rating popup was closed in Open, so a wrong answer reopens it, with the HUD loading
        // indicator shown until it downloads.
        if (_accessWindowName == "UI_Popup_RatePlayWild")
        {
            UI_HUD.instance.Loading(true);
            AJPWWindowManager.OpenWindow<UI_Popup_RatePlayWild>("UI_Popup_RatePlayWild", OnRatePlayWildWindowDownloaded);
        }

        BtnClicked_Close();
    }

    // Called after download sub-survey windows/bundle
    void OnRatePlayWildWindowDownloaded(AJPWWindow inWindow)
    {
        // The popup mode follows the challenge type: URL asks for a rating, ACCESS asks for
        // feedback, and any other type leaves the mode unchanged.
        UI_HUD.instance.Loading(false);

        UI_Popup_RatePlayWild popup = inWindow as UI_Popup_RatePlayWild;
        if (popup != null)
        {
            if (_challengeType == EChallengeType.URL)
            {
                popup.SetMode(UI_Popup_RatePlayWild.Mode.RequestRate);                            
            }
            else if(_challengeType == EChallengeType.ACCESS)
            {
                popup.SetMode(UI_Popup_RatePlayWild.Mode.RequestFeedback);
            }            
        }
    }
    /// <summary>
    /// Shown after a correct answer, just before Close.
    /// </summary>
    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
    #endregion
