/*
 * Collects a username and a parent email and sends a password reset request. MUpdate validates the
 * email every frame: it switches the OK and not-OK markers and enables the button only for a valid
 * email together with a username. The username is filled in from the login window when that window
 * has one, and the email field is cleared on each open.
 */
using UnityEngine;
using FENSANOR;
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using FENSANOR.NGUI;

public class UI_Window_ForgotPassword : AJPWWindow
{
    //---------------------------------------------------------
    [SerializeField]
    private UIInputAJ UserNameInputAJ;
    [SerializeField]
    private UIInputAJ ParentEmailInputAJ;
    [SerializeField]
    private UIInput UserNameInput;
    [SerializeField]
    private UIInput ParentEmailInput;
    public GameObject parentEmailOK;
    public GameObject parentEmailNotOK;
    public UIButton buttonForgot;

    private bool invalid = false;
    /// <summary>
    /// Same pattern as the feedback form's default, but no chart value can replace it here.
    /// </summary>
    private string parentEmailRegexString = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$"; // .NET String is '.NET compatible' (ish)
    //---------------------------------------------------------
    // ACCESSORS
    public string UserName
    {
        get { return UserNameInput.value; }
        set { UserNameInput.value = value; }
    }

    public string ParentEmail
    {
        get { return ParentEmailInput.value; }
        set { ParentEmailInput.value = value; }
    }

    //---------------------------------------------------------
    protected override void OnOpen()
    {
        base.OnOpen();

        ParentEmail = string.Empty;
        UserNameInput.defaultTextDefID = "17496";


        if (UI_Window_Account_Login.instance != null && !string.IsNullOrEmpty(UI_Window_Account_Login.instance.UserName))
        {
            UserName = UI_Window_Account_Login.instance.UserName;
        }
    }

    //---------------------------------------------------------
    public void BtnClicked_Submit()
    {
        // Only checks that both fields are non-empty. The email format is enforced only through
        // buttonForgot.isEnabled, which MUpdate sets.
        if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(ParentEmail))
        {
            NetworkManager.SendPasswordReset(UserName, ParentEmail);
            Close();
        }
    }

    public void OnSubmit_Username()
    {
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // There are three states. A valid email shows the OK marker, a non-empty invalid one shows
        // the not-OK marker, and an empty field shows neither.
        bool emailOK = IsValidEmail(ParentEmail);

        if (emailOK == true)
        {
            SharedUtils.SetActiveUI(parentEmailOK, true);
            SharedUtils.SetActiveUI(parentEmailNotOK, false);
        }
        else if(string.IsNullOrEmpty(ParentEmail) == false)// if text is grey dont show bad email
        {
            SharedUtils.SetActiveUI(parentEmailOK, false);
            SharedUtils.SetActiveUI(parentEmailNotOK, true);
        }
        else//there is no email
        {
            SharedUtils.SetActiveUI(parentEmailOK, false);
            SharedUtils.SetActiveUI(parentEmailNotOK, false);
        }
        
        buttonForgot.isEnabled = ((emailOK) && (!string.IsNullOrEmpty(UserName)));

    }

    public bool IsValidEmail(string strIn)
    {
        // The flag is reset before each check so that an earlier rejected domain cannot fail a
        // later address. DomainMapper sets it when IdnMapping rejects the part after the '@'.
        invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;

        try
        {
            strIn = Regex.Replace(strIn,
                                  @"(@)(.+)$", this.DomainMapper,
                                  RegexOptions.None);
        }
        catch(Exception)
        {
        return false;
        }

        if (invalid)
            return false;

        try
        {
            return Regex.IsMatch(strIn,
                              parentEmailRegexString,
                              RegexOptions.IgnoreCase);
        }
        catch(Exception) {
        return false;
        }
    }

    /// <summary>
    /// Group 2 holds everything after the first '@'. It is converted to ASCII with IdnMapping, and
    /// group 1, the '@', is put back in front.
    /// </summary>
    private string DomainMapper(Match match)
    {
        IdnMapping idn = new IdnMapping();

        string domain = match.Groups[2].Value;
        try
        {
            domain = idn.GetAscii(domain);
        }
        catch (ArgumentException)
        {
            invalid = true;
        }
        return match.Groups[1].Value + domain;
    }
}
