/*
 * Shows a feedback form that posts the player's message to a URL read from chart data. Open sets
 * the title, a per-category prompt and a length limit, and raises a parent ACCESS challenge over
 * the window. OnFeedbackChanged and OnEmailChanged call each other to keep the YES/NO states of
 * the message and email inputs in step. IsValidEmail and DomainMapper share the _emailInvalid
 * flag. Sending first checks that the servers can be reached; then a coroutine posts the form
 * while the window closes.
 */
using UnityEngine;
using System.Collections;
using FENSANOR;
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using FENSANOR.NGUI;

public class UI_Window_Feedback : AJPWWindow
{
    /// <summary>
    /// SendFeedback posts these integer values as the "type" form field, so changing a value
    /// changes what the server receives for that category.
    /// </summary>
    [System.Serializable]
    public enum FeedbackType
    {
        MessageBoard = 2,
        WildExplorer = 3,
        Theater = 4,
        Parties = 5,
        Games = 6,
        Map = 7,
        Chat = 8,
        JamMart = 9,
        SapphireShop = 10,
        ClawsnPaws = 11,
        EpicWonders = 12,
        DenShop = 13,
        CreateAvatar = 14,
        Packs = 16
    }

    //---------------------------------------------------------
    public static UI_Window_Feedback instance;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UI_UserInput inputMessage;
    [SerializeField]
    private UI_UserInput inputSubject; // not used in this version
    [SerializeField]
    private UI_UserInput inputEmail;
    /// <summary>
    /// Open sets this to false for every category. OnEmailChanged then returns at once, and the
    /// email checks in OnFeedbackChanged and OnOpen stay off.
    /// </summary>
    [SerializeField]
    private bool emailRequired;
    public GameObject groupIfEmailRequired;
    public FeedbackType feedbackType;
    public UIButton buttonSend;
    public UIButton buttonSendwEmail;
	public GameObject groupVersionNumber;
	public UILabel labelVersionNumber;

    /// <summary>
    /// MStart fills this from the URL chart for the current tier. While it is null, SendFeedback
    /// sends nothing.
    /// </summary>
    private string _feedbackUrl;
    private bool _emailInvalid = false;
    /// <summary>
    /// The default pattern accepts a local part that is either quoted or dot-separated, starts and
    /// ends with a letter or digit, and has no "..". After the '@' comes either a bracketed
    /// dotted-quad literal or dot-separated labels ending in a top-level label of 2 to 24
    /// characters.
    /// </summary>
    private string emailRegexString = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

    //---------------------------------------------------------
    // ACCESSORS
    public string Message
    {
        get { return (inputMessage.Text); }
        set { inputMessage.Text = value; }
    }

    public string Email
    {
        get { return (inputEmail.Text); }
        set { inputEmail.Text = value; }
    }

    //---------------------------------------------------------
    // ENGINE METHODS
    public override void MStart()
    {
        base.MStart();

        // A non-empty string in this global def replaces the built-in email pattern. Null or empty
        // keeps the default.
        string feedbackEmailRegexString = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("18138").stringValue;

        if(feedbackEmailRegexString != null && feedbackEmailRegexString != string.Empty)
        {
            emailRegexString = feedbackEmailRegexString;
        }

        _feedbackUrl = URLChartData.GetUrlForCurrTierWithDefID("18159");
    }

    //---------------------------------------------------------
    public override void OnEnable()
    {
        base.OnEnable();

        // The static instance is set on enable and cleared again on both disable and destroy.
        instance = this;
    } // End OnEnable()

    //---------------------------------------------------------
    public override void MOnDisable()
    {
        base.MOnDisable();

        instance = null;
    } // End OnDisable()

    public override void MOnDestroy()
    {
        base.MOnDestroy(); 
        
        instance = null;
    }

    //---------------------------------------------------------
    public static void Open(FeedbackType feedbackType)
    {
        // The callback receives the opened window. It first raises the parent challenge over it,
        // then configures the inputs for the chosen category.
        AJPWWindowManager.OpenWindow<UI_Window_Feedback>("UI_Window_Feedback", (window) =>
        {
            UI_Window_Feedback instanceWindow = window;
            instanceWindow.feedbackType = feedbackType;

            string parentChallengeBody = LocalizationChartData.GetString("28270");
            UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.ACCESS, instanceWindow, parentChallengeBody);

            string titleStringDefID = "17587"; // Standard feedback
            string inputStringDefID = "17586"; // Standard feedback
            // The limit defaults to 100 characters. Only MessageBoard (300) and WildExplorer (150)
            // change it, and the title def is the same for every category.
            int characterLimit = 100;
            instanceWindow.emailRequired = false;

			SharedUtils.SetActiveUI(instanceWindow.groupVersionNumber, false);

            switch(feedbackType)
            {
                case FeedbackType.MessageBoard:
                    inputStringDefID = "17586"; // Standard feedback
                    characterLimit = 300;
                    break;
                case FeedbackType.WildExplorer:
                    inputStringDefID = "33788"; // Suggestions Query
                    characterLimit = 150;
                    break;
                case FeedbackType.Theater:
                    inputStringDefID = "33790"; // Suggestions Theater
                    break;
                case FeedbackType.Parties:
                    inputStringDefID = "33783"; // Suggestions Parties
                    break;
                case FeedbackType.Games:
                    inputStringDefID = "33782"; // Suggestions Games
                    break;
                case FeedbackType.Map:
                    inputStringDefID = "33792"; // Suggestions Map
                    break;
                case FeedbackType.Chat:
                    inputStringDefID = "33786"; // Suggestions Chat
                    break;
                case FeedbackType.JamMart:
                    inputStringDefID = "33785"; // Suggestions Jam Market
                    break;
                case FeedbackType.SapphireShop:
                    inputStringDefID = "33787"; // Suggestions Sapphire
                    break;
                case FeedbackType.ClawsnPaws:
                    inputStringDefID = "33784"; // Suggestions Claws
                    break;
                case FeedbackType.EpicWonders:
                    inputStringDefID = "33793"; // Suggestions Epic Wonders
                    break;
                case FeedbackType.DenShop:
                    inputStringDefID = "33791"; // Suggestions Den Shop
                    break;
                case FeedbackType.CreateAvatar:
                    inputStringDefID = "33789"; // Suggestions Create Avatar
                    break;
                case FeedbackType.Packs:
                    inputStringDefID = "47466"; // Suggestions for dev on packs
                    break;
            }

            instanceWindow.titleLabel.text = LocalizationChartData.GetString(titleStringDefID);
            // DefaultID is set before UpdateLabel refreshes the input. OnFeedbackChanged later
            // compares the message with the localized string of this same ID, so unchanged prompt
            // text never counts as a message.
            instanceWindow.inputMessage.DefaultID = inputStringDefID;
            instanceWindow.inputMessage.UpdateLabel();
            instanceWindow.inputMessage.CharacterLimit = characterLimit;
            instanceWindow.inputMessage.SetState(UI_UserInput.STATE.NONE);

        });
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        // Reset Values
        _emailInvalid = false;
        // The message is cleared on every open. The email text is kept and checked again below
        // when an address is required.
        this.Message = string.Empty;

        if(inputEmail && Email != string.Empty && emailRequired)
        {
            OnEmailChanged(); // Send an update through
        }

		// Setting app version number
		if(labelVersionNumber != null)
		{
			labelVersionNumber.text = LocalizationChartData.GetString("17916") + " " + GlobalSettingsManager.instance.version;
		}

		UI_HUD.instance.Loading(false);

		if (UI_Window_Currency.instance != null)
			SharedUtils.SetActiveUI(UI_Window_Currency.instance.groupOnOff, false);
    }

    protected override void OnClose()
    {
        base.OnClose();

        SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen = false;

		if (UI_Window_Currency.instance != null)
			SharedUtils.SetActiveUI(UI_Window_Currency.instance.groupOnOff, true);
    }

    //---------------------------------------------------------
    public void SetKeyboardFocus()
    {
    }

    //---------------------------------------------------------
    public void BtnClicked_Send()
    {
        // The message needs at least three characters. "ab" (length 2) shows the OK popup instead,
        // while "abc" (length 3) goes on to send.
        if(this.Message.Length > 2)
        {
            // Both send buttons are disabled before the asynchronous reachability check, so
            // repeated taps cannot start more sends.
            this.buttonSend.isEnabled = false;
            this.buttonSendwEmail.isEnabled = false;

            // The coroutines run on GCR.instance rather than on this window, so SendFeedback keeps
            // running after it closes the window. If the servers cannot be reached, the window is
            // just closed here.
            GCR.instance.StartCoroutine(NetworkManager.CanReachAJPWServers(
                (connected) =>
                {
                    if (connected)
                    {
                        GCR.instance.StartCoroutine(SendFeedback());
                    }
                    else
                    {
                        this.Close();
                    }
                }, false));
        }
        else
        {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20625"), LocalizationChartData.GetString("18154"));
        }
    }

    //---------------------------------------------------------
    string GetSystemInfo(string inUserName, string inEmail)
    {
        // Builds a block of device and build details. Each "\\n" literal puts a backslash followed
        // by n into the string, not a real line break.
        return "\\n\\n\\n------------------------------------" +
        "\\nusername= " + inUserName +
        "\\nemail= " + inEmail +
        "\\nos= " + SystemInfo.operatingSystem +
        "\\ntype= " + SystemInfo.deviceType.ToString() +
        "\\nmodel= " + SystemInfo.deviceModel +
        "\\nlanguage= " + Application.systemLanguage.ToString() +
        "\\nmemory= " + SystemInfo.systemMemorySize.ToString() +
        "\\nvibration= " + (SystemInfo.supportsVibration ? "1" : "0") +
        "\\nversion= " + GlobalSettingsManager.instance.version +
        "\\ncurrentBuild= " + GlobalSettingsManager.instance.currentBuild +
        "\\nscreenRes= " + Screen.currentResolution.width + "x" + Screen.currentResolution.height +
        "\\nscreenDPI= " + ((int)Screen.dpi).ToString();
    }

    //---------------------------------------------------------
    private IEnumerator SendFeedback()
    {
        // With no URL from chart data, nothing is sent and the window stays open.
        if (_feedbackUrl != null)
        {
            string message = this.Message;
            WWWForm form = new WWWForm();
            if (UserInfo.Me.User != null)
            {
                form.AddField("userName", UserInfo.Me.User.GetUserName(false));
            }
            else
            {
                form.AddField("userName", "_na");
            }
            // secondaryType is always 0. languageId is converted from the language setting in
            // GlobalSettingsManager, not taken from the device.
            form.AddField("type", (int)feedbackType);
            form.AddField("secondaryType", 0);
            form.AddField("message", message);
            form.AddField("languageId", (int)LanguageIDUtil.SystemLanguageToLanguageId(GlobalSettingsManager.instance.language));
            
            // Creating the WWW starts the POST. The success popup is queued and the window closed
            // before the yield, so what the player sees does not depend on the response.
            WWW www = new WWW(_feedbackUrl, form);

            string successMessage = null;
            
            successMessage = LocalizationChartData.GetString("17394");
            
            AJPWWindowManager.QueuePopupSendAnim(successMessage, LocalizationChartData.GetString("17395"));
                                
            this.Close();

            yield return www;

            if (www.error != null)
            {
                if (AJPWWindowManager.instance.DebugVerbose)
                {
                    string headersMessage = "Headers: \n";
                    foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in www.responseHeaders)
                    {
                        headersMessage = headersMessage + kvp.Key + ": " + kvp.Value + "\n";
                    }
                }
            }         
        }
    }

    //---------------------------------------------------------

    private string DomainMapper(Match match)
    {
        // Runs once per match of "(@)(.+)$" from IsValidEmail: group 1 is the '@' and group 2 is
        // everything after it. The domain is converted to ASCII, so "@bücher.example" becomes
        // "@xn--bcher-kva.example". If IdnMapping throws ArgumentException, _emailInvalid is set
        // and the text is left as it was.
        _emailInvalid = false;
        IdnMapping idn = new IdnMapping();
        string domain = match.Groups[2].Value;
        try
        {
            domain = idn.GetAscii(domain);
        }
        catch (ArgumentException)
        {
            _emailInvalid = true;
        }
        return match.Groups[1].Value + domain;
    }

    //---------------------------------------------------------
    public bool IsValidEmail(string inEmailAddress)
    {
        // Null or empty input fails at once. Otherwise the domain goes through DomainMapper, and
        // any exception or rejected domain returns false. Only then is the pattern matched,
        // ignoring case; a pattern that throws also gives false.
        if (string.IsNullOrEmpty(inEmailAddress))
        {
            return false;
        }
           
        try
        {
            inEmailAddress = Regex.Replace(inEmailAddress, @"(@)(.+)$", this.DomainMapper, RegexOptions.None);
        }
        catch (Exception)
        {
            return false;
        }

        if (_emailInvalid)
        {
            return false;
        }

        try
        {
            return Regex.IsMatch(inEmailAddress, emailRegexString, RegexOptions.IgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    //---------------------------------------------------------
    public void OnFeedbackChanged()
    {
        // A message is valid when it has more than two characters and differs from the localized
        // prompt. The email check runs only on the change into YES. When OnEmailChanged calls back
        // here the state is already YES, so the two methods do not loop.
        if(this.Message.Length > 2 && this.Message != LocalizationChartData.GetString(inputMessage.DefaultID))
        {
            if(inputMessage.CurrentState != UI_UserInput.STATE.YES)
            {
                inputMessage.SetState(UI_UserInput.STATE.YES);

                if(emailRequired)
                {
                    this.OnEmailChanged(); // Send an update through
                } 
            }
        }
        else
        {
            if(inputMessage.CurrentState != UI_UserInput.STATE.NO)
            {
                inputMessage.SetState(UI_UserInput.STATE.NO);
            }

            // An invalid message also drops a YES email back to NO, so the email shows YES only
            // next to a valid message.
            if (emailRequired && inputEmail.CurrentState == UI_UserInput.STATE.YES && inputEmail.CurrentState != UI_UserInput.STATE.NO)
            {
                inputEmail.SetState(UI_UserInput.STATE.NO);
            }
        }
    }

    //---------------------------------------------------------
    public void OnEmailChanged()
    {
        if(emailRequired == false)
        {
            return;
        }

        // Email YES needs both a valid address and a message already in YES. A valid address
        // beside a message that is not YES sets both inputs to NO. The closing OnFeedbackChanged
        // call then re-checks the message; if it is valid, it becomes YES and calls back here, and
        // this time the email becomes YES.
        if(this.IsValidEmail(this.Email))
        {
            if(inputMessage.CurrentState == UI_UserInput.STATE.YES)
            {
                if(inputEmail.CurrentState != UI_UserInput.STATE.YES)
                {
                    inputEmail.SetState(UI_UserInput.STATE.YES);
                }
            }
            else
            {
                if(inputMessage.CurrentState != UI_UserInput.STATE.NO)
                {
                    inputMessage.SetState(UI_UserInput.STATE.NO);
                }

                if(inputEmail.CurrentState != UI_UserInput.STATE.NO)
                {
                    inputEmail.SetState(UI_UserInput.STATE.NO);
                }
            }
        }
        else if(inputEmail.CurrentState != UI_UserInput.STATE.NO)
        {
            inputEmail.SetState(UI_UserInput.STATE.NO);
        }

        this.OnFeedbackChanged();
    }

    //---------------------------------------------------------
    public void BtnClicked_Close()
    {		
        this.Close();
    }
}
