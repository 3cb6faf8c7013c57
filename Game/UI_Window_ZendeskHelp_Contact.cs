using System.Collections;
using System.Text;
using System.Globalization;
using System;
using UnityEngine;

/* using declarations */
using FENSANOR.NGUI;
using System.Text.RegularExpressions;
/* member declarations */

public class UI_Window_ZendeskHelp_Contact : AJPWWindow
{
	// Email stuffs
	public UILabel			labelSubject;
	public UI_UserInput		inputMessage;
	public UI_UserInput		inputEmail;
	// misc
	private string			_name;
	private string			_subject;

	
	public GameObject		groupOffIfEmailWindowOn;
	public GameObject		groupLoading;
	public UIPanel		panelEmailRequired;
	// used to determine email
	private bool			_emailRequired;
	private bool			_invalid					= false;
	private bool			_cameFromZendeskHelp;
	private bool			_helpSent;
	
	// regex used for parent email validation
	string parentEmailRegexString					= @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
	private string Email { get { return inputEmail.Text; } }

#region UI_Window_ZendeskHelp_Contact

	/// <summary>
	/// Open the specified creationType.
	/// </summary>
	public static void Open(string inName, string inSubject, bool inArticleFound)
	{
		// First close the other window
		AJPWWindowManager.CloseWindow("UI_Window_ZendeskHelp", true);

		System.Action <AJPWWindow> callback = (AJPWWindow window) => {

			// The window is looked up by name rather than taken from the callback argument.
			UI_Window_ZendeskHelp_Contact thisWindow = AJPWWindowManager.GetWindow("UI_Window_ZendeskHelp_Contact") as UI_Window_ZendeskHelp_Contact;
			thisWindow.Setup(inName, inSubject, inArticleFound);

		};
		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_ZendeskHelp_Contact", callback));
	}

	/// <summary>
	/// Setup
	/// </summary>
	public void Setup(string inName, string inSubject, bool inArticleFound)
	{
		// Close out the other windows
		if(UI_Window_Help.instance != null)	// This check is because we could come from pin screen
		{
			UI_Window_Help.instance.Loading(false);	// Make sure the help loading is off
		}

		string body = LocalizationChartData.GetString("28270");
		// Opens a parent challenge (ACCESS) over this window before the form is filled in.
		UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.ACCESS, this, body);

		_name		= inName;
		_subject	= inSubject;
		// The argument named inArticleFound decides where Back goes: true re-runs the search,
		// false returns to the help window.
		_cameFromZendeskHelp	= inArticleFound;

		labelSubject.text	= inSubject;

		inputMessage.SetState(UI_UserInput.STATE.NONE);

		// See if they already have an email
		_emailRequired = string.IsNullOrEmpty(UserInfo.Me.ParentEmail);
		inputEmail.SetState(UI_UserInput.STATE.NONE);
	}

	IEnumerator ResetHelpSent()
	{
		yield return new WaitForSeconds(1.0f);
		_helpSent = false;
	}

#endregion

#region Email Stuffs

	/// <summary>
	/// Buttons the clicked_ send.
	/// </summary>
	public void BtnClicked_Send()
	{
		// Taps closer than one second apart are ignored; the flag is cleared by ResetHelpSent.
		if(_helpSent)
		{
			return;
		}
		_helpSent = true;
		GCR.instance.StartCoroutine(ResetHelpSent());

		GCR.instance.StartCoroutine(NetworkManager.CanReachInternet((bool connected) => 
	    {
	        if (connected)
	        {
	            SendHelp();
	        }
	        else
	        {
                AJPWWindowManager.QueuePopupOK(	
					LocalizationChartData.GetString("18154"),	// Serverless
					LocalizationChartData.GetString("3571"),	// Sorry
					null
				);
	        }
		}));
	}

	public void BtnClicked_Back()
	{
		// Either goto search, or send the ticket
		// If they came from ZendeskHelp ,then we go back there -- otherwise, we are sending the ticket

		if(_cameFromZendeskHelp)
		{
			string name = "Unknown";
			if(UserInfo.Me.User != null)
			{
				name = UserInfo.Me.UserName;
			}

			// REvert back to the old search string
			Loading(true);
			// This sends the original subject as the query but keeps this window open; Loading
			// only shows the spinner.
			ZenDeskHelper.SendZendeskHelpQuery(_subject, name);
		}
		else
		{
			// Open up the old the old window
			GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Help", (AJPWWindow window) =>
			{

			}));	

			// Close out this window
			Close();
		}
	}
	

	private void Loading(bool inValue)
	{
		string str = LocalizationChartData.GetString("18978");
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	private void ShowHelpSuccess()
	{
		// In dev mode the ticket is not sent and the popup text says so.
		bool isSending = !GlobalSettingsManager.instance.IsDevMode;
		string message = LocalizationChartData.GetString("18978");
		if(!isSending) {
			message += " (Just kidding you are on Dev, message not sent)";
		}
		
		AJPWWindowManager.QueuePopupOK(
			message,	// Thanks for your feedback
			string.Empty
		);
	}

	/// <summary>
	/// Submits the article.
	/// </summary>
	private void SendHelp()
	{
		// && binds tighter than ||: it passes when no email is needed, or when the email panel is
		// showing and holds a valid address; otherwise the panel is opened.
		if(panelEmailRequired.gameObject.activeSelf && IsValidEmail(Email) || !_emailRequired)
		{
			string userName = "Unknown";
			if(UserInfo.Me.User != null)
			{
				userName = UserInfo.Me.UserName;
			}

			//Ok, first let's load up an email string we can use.
			string zendeskEmailString;
			
			//If the person has a registered email, that's the one we want to use.
			if(!string.IsNullOrEmpty(UserInfo.Me.ParentEmail))
			{
				zendeskEmailString = UserInfo.Me.ParentEmail;
			}
			//If they're anonymous or haven't validated their email, they gave us the email string that needs validated.
			else
			{
				zendeskEmailString = Email;
			}

			ShowHelpSuccess();
			bool isSending = !GlobalSettingsManager.instance.IsDevMode;
			if(isSending)
			{

				//This is the email subject that we're going to send along to zendesk.
				string zendeskEmailSubject = LocalizationChartData.GetString("39783");

				ZenDeskHelper.SendZendeskTicket(zendeskEmailSubject,
				                                _name,
				                                zendeskEmailString,
				                                _subject + "\\n\\n" + inputMessage.Text + GetSystemInfo(userName, zendeskEmailString));
			}
			Close();
		}
		else
		{
			ToggleEmailWindow(true);
		}
	}

	public void OnMessageChanged()
	{
		// More than 6 characters marks the message as OK; 6 or fewer resets it to the neutral
		// state.
		if(inputMessage.Text.Length > 6 && inputMessage.CurrentState != UI_UserInput.STATE.YES)
		{
			inputMessage.SetState(UI_UserInput.STATE.YES);
		}
		else if(inputMessage.Text.Length <= 6 && inputMessage.CurrentState != UI_UserInput.STATE.NONE)
		{
			inputMessage.SetState(UI_UserInput.STATE.NONE);
		}
	}
	
	private string GetSystemInfo(string inUserName, string inEmail) {
		return "\\n\\n\\n" +
			"------------------------------------" + 
			"\\nusername= " + inUserName +
			"\\nemail= " + inEmail +
			"\\nos= " + SystemInfo.operatingSystem +
			"\\ntype= " + SystemInfo.deviceType +
			"\\nmodel= " + SystemInfo.deviceModel +
			"\\ndevice language= " + Application.systemLanguage +
			"\\nmemory= " + SystemInfo.systemMemorySize +
			"\\nversion= " + GlobalSettingsManager.instance.version +
			"\\ncurrentBuild= " + GlobalSettingsManager.instance.currentBuild +
			"\\nscreenRes= " + Screen.currentResolution.width + "x" + Screen.currentResolution.height +
			"\\nscreenDPI= " + (int)Screen.dpi
			;
	}


#endregion

#region Email Entry

	/// <summary>
	/// Called when the email text changes.
	/// </summary>
	public void OnEmailChanged()
	{
		CheckEmail();
	}

	/// <summary>
	/// Toggles the email window.
	/// </summary>
	/// <param name="inValue">If set to <c>true</c> in value.</param>
	private void ToggleEmailWindow(bool inValue)
	{
		SharedUtils.SetActiveUI(panelEmailRequired.gameObject, inValue);
		SharedUtils.SetActiveUI(groupOffIfEmailWindowOn, !inValue);
	}

	/// <summary>
	/// Buttons the clicked_ close email.
	/// </summary>
	public void BtnClicked_CloseEmail()
	{
		ToggleEmailWindow(false);
	}

	/// <summary>
	/// Determines whether the given string is valid as an email address.
	/// </summary>
	/// <returns>Returns true if the supplied string is in a valid email format, otherwise returns false.</returns>
	public bool IsValidEmail(string strIn) {
		// Reset on each call because DomainMapper sets it as a side effect.
		_invalid = false;
		if (string.IsNullOrEmpty(strIn))
			return false;

		// Use IdnMapping class to convert Unicode domain names.
		try {
			// Converts the part after @ to its ASCII (punycode) form so the pattern, which only
			// allows ASCII hostnames, can match international domains.
			strIn = Regex.Replace(strIn, @"(@)(.+)$", new MatchEvaluator(DomainMapper), 
			                      RegexOptions.None);
		} catch (Exception) {
			
			return false;
		}

		if (_invalid)
			return false;

		// Return true if strIn is in valid email format.
		try {
			// Any regex exception, such as a timeout, is treated as invalid.
			return Regex.IsMatch(strIn, parentEmailRegexString, 
			                     RegexOptions.IgnoreCase);
		} catch (Exception) {
			return false;
		}
	}
	
	/// <summary> Maps domains to idn. </summary>
	/// <param name="match"> The match. </param>
	/// <returns> . </returns>
	private string DomainMapper(Match match) {
		IdnMapping idn = new IdnMapping();

		// Group 1 is the @ sign and group 2 is everything after it.
		string domainName = match.Groups[2].Value;

		try {
			domainName = idn.GetAscii(domainName);
		}
		catch (ArgumentException) {
			// An invalid domain cannot stop Regex.Replace, so it is flagged here and checked once
			// the replace returns.
			_invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}

	private void CheckEmail()
	{
		if(IsValidEmail(Email))
		{
			inputEmail.SetState(UI_UserInput.STATE.YES);
		}
		else
		{
			inputEmail.SetState(UI_UserInput.STATE.NO);
		}
	}

#endregion
}
