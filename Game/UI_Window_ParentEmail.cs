/*
 * Collects a parent email address, checking it and a confirm field as the user types and marking
 * each input YES, NO or NONE. Validation converts the domain to ASCII with IdnMapping and then
 * matches a regex, which MStart can replace with a value from the global chart.
 * BtnClicked_CreateAccount passes the typed address to OnParentEmailSubmit and closes the window;
 * Back returns to the register window's password section. The static instance is set on enable and
 * cleared on disable, close or destroy.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Text.RegularExpressions;

public class UI_Window_ParentEmail : FENSANOR.NGUI.AJPWWindow
{
    public UI_UserInput userinputParentEmail;
    public UI_UserInput userinputParentEmailConfirm;
    public Sections sections;
    public UILabel labelTitle;
    public static UI_Window_ParentEmail instance = null;

    //public Action when Submit button is pressed
    public Action<string> OnParentEmailSubmit;
    /// <summary>
    /// Set by DomainMapper during Regex.Replace and read right after it in IsValidEmail, which
    /// resets it on each call.
    /// </summary>
    private bool invalid = false;
    /// <summary>
    /// Default pattern, matched case-insensitively; MStart replaces it when the chart value is
    /// non-empty.
    /// </summary>
    private string parentEmailRegexString = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";
    public string ParentEmail
    {
        get { return userinputParentEmail.Text; }
        set { userinputParentEmail.Text = value; }
    }
    public string ParentEmailConfirm
    {
        get { return userinputParentEmailConfirm.Text; }
        set { userinputParentEmailConfirm.Text = value; }
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        SetSection(Sections.ESections.ParentEmail);
    }

    public override void MStart()
    {
        base.MStart();
        string s = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("18138", true).stringValue;
        if (s != null && s != string.Empty)
            parentEmailRegexString = s;
    }

    public override void MOnEnable()
    {
        base.MOnEnable();
        instance = this;
        // Re-applies each input's stored state on enable, skipping inputs in NONE.
        if (userinputParentEmail.CurrentState != UI_UserInput.STATE.NONE)
        {
            userinputParentEmail.SetState(userinputParentEmail.CurrentState);
        }
        if (userinputParentEmailConfirm.CurrentState != UI_UserInput.STATE.NONE)
        {
            userinputParentEmailConfirm.SetState(userinputParentEmailConfirm.CurrentState);
        }
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
        instance = null;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }

    public override void MUpdate()
    {
        base.MUpdate();
    }

    protected override void OnClose()
    {
        base.OnClose();
        instance = null;
    }

    public override void Close(bool inForceClose, bool inAnimate)
    {
        base.Close(inForceClose, inAnimate);
        instance = null;
    }

    #region ButtonEvents
    public void BtnClicked_Back()
    {
        // ParentEmail is the only section, so this always runs. It reopens the create-username
        // window at its password section with both password fields marked YES, and needs
        // UI_Window_Account_Register.instance to be set.
        if (sections.currentSection == UI_Window_ParentEmail.Sections.ESections.ParentEmail)
        {
            UI_Window_Account_Register.instance.createUserName.Open(false);
            UI_Window_Account_Register.instance.createUserName.SetSection(UI_Window_CreateUsername.Sections.ESections.Password);
            UI_Window_Account_Register.instance.createUserName.userinputPassword.SetState(UI_UserInput.STATE.YES);
            UI_Window_Account_Register.instance.createUserName.userinputPasswordConfirm.SetState(UI_UserInput.STATE.YES);
            Close();
        }
    }
    public void BtnClicked_Next()
    {
    }
    #endregion
    #region Section Functions
    public void SetSection(Sections.ESections inSection)
    {
        if (inSection == Sections.ESections.ParentEmail)
        {
            // Keeps the email keyboard open, hides the confirm field, and shows and focuses only
            // the main field.
            SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen = true;
            SingletonManagerBase<KeyboardManager>.instance.Open(KeyboardType.Email);
            this.SetTitleLabel(LocalizationChartData.GetString("17505"));
            SharedUtils.SetActiveUI(userinputParentEmail.gameObject, true);
            SharedUtils.SetActiveUI(userinputParentEmailConfirm.gameObject, false);
            userinputParentEmail.SetFocus();
        }
        sections.currentSection = inSection;
    }
    private void SetTitleLabel(string inString)
    {
        labelTitle.text = inString;
    }
    #endregion
    #region userinput checks
    public bool IsValidEmail(string strIn)
    {
        this.invalid = false;
        if (string.IsNullOrEmpty(strIn))
            return false;

        try
        {
            // Use IdnMapping class to convert Unicode domain names.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
                                  RegexOptions.None);
        }
        catch (Exception)
        {
            return false;
        }

        if (invalid)
            return false;

        // Return true if strIn is in valid e-mail format.
        try
        {
            return Regex.IsMatch(strIn,
                   parentEmailRegexString,
                   RegexOptions.IgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// On ArgumentException it keeps the original domain text but sets invalid, so IsValidEmail
    /// returns false after the replace.
    /// </summary>
    private string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        IdnMapping idn = new IdnMapping();

        string domainName = match.Groups[2].Value;
        try
        {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException)
        {
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }

    public void OnParentEmailChanged()
    {
        CheckEmail();
    }
    public void OnParentEmailConfirmChanged()
    {
        CheckEmailConfirm();
    }

    void CheckEmail()
    {
        // For a valid address, the confirm field becomes YES only on an exact text match. Texts
        // that differ only in case leave the confirm state unchanged, since the case-insensitive
        // check below also passes.
        if (IsValidEmail(ParentEmail))
        {
            userinputParentEmail.SetState(UI_UserInput.STATE.YES);
            if (userinputParentEmailConfirm.Text == userinputParentEmail.Text)
            {
                userinputParentEmailConfirm.SetState(UI_UserInput.STATE.YES);
            }
        }
        else if (!string.IsNullOrEmpty(ParentEmail))
        {
            userinputParentEmail.SetState(UI_UserInput.STATE.NO);
            return;
        }
        else
        {
            userinputParentEmail.SetState(UI_UserInput.STATE.NONE);
            return;
        }
        //if email is valid but email confirm isn't equal, set it to NO
        if (ParentEmailConfirm.ToLower() != ParentEmail.ToLower())
        {
            userinputParentEmailConfirm.SetState(UI_UserInput.STATE.NO);
        }
    }

    private void CheckEmailConfirm()
    {
        //if they're not the same
        if (ParentEmailConfirm.ToLower() != ParentEmail.ToLower())
        {
            if (string.IsNullOrEmpty(ParentEmailConfirm))
            {
                userinputParentEmailConfirm.SetState(UI_UserInput.STATE.NONE);
            }
            else if (userinputParentEmailConfirm.IsSelectedOrFocused)
            {
                // A mismatch at least as long as the address gets NO with message 33150; a shorter
                // one gets NO with no message.
                if (ParentEmailConfirm.Length >= ParentEmail.Length)
                {
                    userinputParentEmailConfirm.SetState(UI_UserInput.STATE.NO, "33150");
                }
                else
                {
                    userinputParentEmailConfirm.SetState(UI_UserInput.STATE.NO);
                }
            }
        }
        else
        {
            userinputParentEmailConfirm.SetState(UI_UserInput.STATE.YES);
        }
    }
    #endregion

    /// <summary>
    /// Passes ParentEmail as currently typed. The analytics event is sent only when a callback is
    /// set and the analytics manager exists.
    /// </summary>
    public void BtnClicked_CreateAccount()
    {
        //Invoke action every time the Submit button is pressed
        if (OnParentEmailSubmit != null)
        {
            if (null != SingletonManagerBase<AnalyticsManager>.instance)
            {
                AnalyticsDef _def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465", true);
                SingletonManagerBase<AnalyticsManager>.instance.AJEvent(_def, "parent email created");
            }

            OnParentEmailSubmit(ParentEmail);
            this.Close();
        }
        else
        {
            this.Close();
        }
    }

    /// <summary>
    /// Back input follows the same path as the Back button.
    /// </summary>
    protected override void OnBackButton()
    {
        BtnClicked_Back();
    }

    #region MiscStructures/Classes
    /// <summary>
    /// Serializable, so Unity can store currentSection with the component.
    /// </summary>
    [System.Serializable]
    public struct Sections
    {
        public enum ESections { ParentEmail }
        public ESections currentSection;
    }
    #endregion
}
