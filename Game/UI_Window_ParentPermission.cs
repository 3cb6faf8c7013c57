/*
 * Shows the user their parent-permission status, either expired or disabled, and lets them resend
 * the parent confirmation email or send a changed parent address. The static Open loads the
 * bundled window and passes the mode to Setup in its load callback. OnOpen reads _mode to choose
 * which mode group is shown and fills the labels from UserInfo.Me. Two email values are kept:
 * _parentEmail is the baseline address read on open, while email mirrors the input field. MUpdate
 * checks the field's validity every frame, and BtnClicked_ResendEmail compares the field with the
 * baseline to decide between a resend request and an update request.
 */
using System;
using UnityEngine;

public class UI_Window_ParentPermission : FENSANOR.NGUI.UIPopup
{
    public UI_UserInput userinputEmail;
    /// <summary>
    /// Setup overwrites this value, and OnOpen reads it both to toggle the two mode groups and to
    /// choose the message text.
    /// </summary>
    private Mode _mode = Mode.Expired;

    /// <summary>
    /// Reads and writes the input field directly, so assigning email changes what the user sees in
    /// the field.
    /// </summary>
    public string email
    {
        get { return userinputEmail.Text; }
        set { userinputEmail.Text = value; }
    }

    public UILabel labelTitle;
    public UILabel labelDaysLeft;
    public UILabel labelMessage;
    public UILabel labelCurrentEmail;
    public GameObject groupCloseButton;

    [Header("ResendWindow")]
    public GameObject groupEmailUpdateResend;
    /// <summary>
    /// Filled in MStart from chart data and used by IsValidEmail as its case-insensitive match
    /// pattern.
    /// </summary>
    private string parentEmailRegexString;
    public UISprite spriteBG;
    public GameObject groupLoading;
    public GameObject groupModeExpired;
    public GameObject groupModeDisabled;

    private string _userName;
    /// <summary>
    /// Baseline address: loaded from UserInfo in OnOpen and replaced only after a 200 update
    /// response. ToggleEmailResendWindow restores the field to it, and the resend-or-update
    /// decision compares against it.
    /// </summary>
    private string _parentEmail;
    /// <summary>
    /// Set from inside DomainMapper, because a Regex.Replace evaluator can only return a string and
    /// cannot report failure; IsValidEmail clears it at the start of each call and checks it after
    /// the Replace.
    /// </summary>
    private bool invalid = false;

    public enum Mode
    {
        Expired,
        Disabled
    }

    public override void MStart()
    {
        base.MStart();
        string regexString = GlobalChartData.GetStringWithDefID("18138", string.Empty);
        parentEmailRegexString = regexString;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        ToggleEmailResendWindow(false);

        SharedUtils.SetActiveUI(groupModeDisabled, _mode == Mode.Disabled);
        SharedUtils.SetActiveUI(groupModeExpired, _mode == Mode.Expired);

        labelTitle.text = SharedUtils.GetParentPermissionPopupTitle();
        labelMessage.text = SharedUtils.GetParentPermissionPopupMessage(_mode);

        // The field and the baseline start out equal, so if the user leaves the field unedited,
        // pressing resend sends a resend request.
        email = _parentEmail = UserInfo.Me.ParentEmail;
        labelDaysLeft.text = UserInfo.Me.AccountExpirationDaysLeft.ToString();
        // The days-left label is shown only when the count is zero or more; a negative count hides
        // it.
        SharedUtils.SetActiveUI(labelDaysLeft.gameObject, UserInfo.Me.AccountExpirationDaysLeft >= 0);
        labelCurrentEmail.text = _parentEmail;        
    }

    protected override void OnClose()
    {
        base.OnClose();
        ToggleEmailResendWindow(false);
    }

    public static void Open(Mode inMode = Mode.Expired)
    {
        // GetWindow is called only inside the callback, after OpenBundledWindow has loaded the
        // window, and the captured inMode is then handed to Setup.
        System.Action<FENSANOR.NGUI.AJPWWindow> openCallback =
                        (window) =>
                        {
                            UI_Window_ParentPermission instance = AJPWWindowManager.GetWindow("UI_Window_ParentPermission") as UI_Window_ParentPermission;
                            instance.Setup(inMode);
                        };
        GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_ParentPermission", openCallback));
    }

    public void Setup(Mode inMode)
    {
        _mode = inMode;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // No validation runs while the input field is inactive or disabled.
        if (!userinputEmail.isActiveAndEnabled)
        {
            return;
        }

        // Three outcomes: a valid address gives YES, non-empty invalid text gives NO, and an empty
        // field gives NONE. SetState is called only when the state actually changes, so it is not
        // called again on every frame.
        if (IsValidEmail(email))
        {
            if (userinputEmail.CurrentState != UI_UserInput.STATE.YES)
            {
                userinputEmail.SetState(UI_UserInput.STATE.YES);
            }
        }
        else if (!string.IsNullOrEmpty(email))
        {
            if (userinputEmail.CurrentState != UI_UserInput.STATE.NO)
            {
                userinputEmail.SetState(UI_UserInput.STATE.NO);
            }
        }
        else
        {
            if (userinputEmail.CurrentState != UI_UserInput.STATE.NONE)
            {
                userinputEmail.SetState(UI_UserInput.STATE.NONE);
            }
        }
    }

    public void BtnClicked_ResendEmail()
    {        
        if (string.IsNullOrEmpty(_parentEmail) || email.Equals(_parentEmail, StringComparison.CurrentCultureIgnoreCase))
        {
            //resend request                                
            NetworkManager.ResendParentEmail();
            // Closing the confirmation popup also closes this window.
            AJPWWindowManager.ShowPopupNowOK(LocalizationChartData.GetString("21175"), string.Empty, (string button) => { Close(); });
        }
        else
        {
            //update parent email request
            LoadingResendWindow(true);
            NetworkManager.UpdateParentEmail(email, OnUpdateParentEmailResponse);
        }
        
    }

    public void BtnClicked_OpenResendPanel()
    {
        //some users set emails incorrectly when joining, just send the request again
        if (string.IsNullOrEmpty(_parentEmail))
        {
            // When _parentEmail is empty, BtnClicked_ResendEmail always takes its resend branch,
            // so the panel is never shown in that case.
            BtnClicked_ResendEmail();
        }
        else
        {
            ToggleEmailResendWindow(true);            
        }
    }

    public void BtnClicked_CloseResendPanel()
    {
        ToggleEmailResendWindow(false);
    }   

    void OnUpdateParentEmailResponse(int inStatusCode, string inBody)
    {
        LoadingResendWindow(false);
        // Only status 200 counts as success. On success the field text becomes the new baseline.
        // Any other status shows an error popup and leaves the window open so the user can try
        // again.
        if (inStatusCode == 200)
        {
            _parentEmail = email;
            AJPWWindowManager.ShowPopupNowOK(LocalizationChartData.GetString("21175"), string.Empty, (string button) => { Close(); });
        }
        else
        {
            AJPWWindowManager.ShowPopupNowOK(LocalizationChartData.GetString("21551"), string.Empty, null);
        }
    }

    void ToggleEmailResendWindow(bool inBool)
    {       
        // Only opening the panel plays tween group 22. Both opening and closing reset the field to
        // _parentEmail, so any unsent edits are discarded.
        if (inBool)
        {
            const int TWEEN_LABEL_GROUP = 22;
            UIUtils.PlayTweenGroup(gameObject, TWEEN_LABEL_GROUP, true);            
        }
        
        SharedUtils.SetActiveUI(groupEmailUpdateResend, inBool);
        //return original email
        email = _parentEmail;
    }

    /// <summary>
    /// Returns false for null or empty input, for a domain that IdnMapping rejects, or for an
    /// exception from either regex call, which includes a malformed pattern. Otherwise it returns
    /// the case-insensitive match against the chart pattern.
    /// </summary>
    public bool IsValidEmail(string strIn)
    {
        invalid = false;
        if (string.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        try
        {
            strIn = System.Text.RegularExpressions.Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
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
            return System.Text.RegularExpressions.Regex.IsMatch(strIn,
                  parentEmailRegexString,
                  System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private string DomainMapper(System.Text.RegularExpressions.Match match)
    {
        // IdnMapping class with default property values.
        System.Globalization.IdnMapping idn = new System.Globalization.IdnMapping();

        // If GetAscii throws, domainName keeps its original text, and the invalid flag makes
        // IsValidEmail reject the address.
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

    void LoadingResendWindow(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }

    public void BtnClicked_GotoParentAccount()
    {
        // Opens the parent challenge gate with a URL taken from localization; the window passes
        // itself as the challenge's owner.
        string url = LocalizationChartData.GetString("28251");
        UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.URL, this, url);
    }    
}
