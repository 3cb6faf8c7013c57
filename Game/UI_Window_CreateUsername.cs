/*
 * Runs a three-step sign-up form (birthday and gender, then username, then password), showing one
 * group at a time from sections.currentSection and moving between steps through the Next and Back
 * handlers. Each frame MUpdate derives the birthday month, day and year from the dropdowns and
 * limits the day list to the month's length. It also counts down a two-second timer that triggers
 * CheckUserName. Availability requests go out through RequestAvailability, and replies reach
 * OnUserNameAvailable, which is registered in OnOpen and removed in OnClose and MOnDestroy.
 * Passwords are checked locally, and on the last step the collected values are copied into the
 * register window's RegisterInfo.
 */
using System;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_CreateUsername : AJPWWindow
{
	/// <summary>
	/// Length has no entry in SetPasswordState's message switch, so it marks the field as failed
	/// without showing an error text.
	/// </summary>
	public enum PasswordError
	{
		None,
		Length,
		ContainsUserName,
		UserNameContainsPassword,
		Invalid
	}

	public enum State
	{
		No,
		Yes,
		Loading,
		None
	}

	[Serializable]
	public struct SuggestionButton
	{
		public UILabel label;

		public GameObject gameObject;
	}

	[Serializable]
	public struct DataInput
	{
		public GameObject groupSelectBirthday;

		public UISprite spriteSelectedBirthdayBG;

		public UILabel labelSelectedBirthday;

        public GameObject groupBirthdayUnselected;

        public GameObject groupBirthdaySelected;

		public UI_DropDownList dropDownBirthdayMonth;

		public UI_DropDownList dropDownBirthdayDay;

		public UI_DropDownList dropDownAge;

        public UI_RadioButtons radioButtonGender;

		public int birthdayMonth;

		public int birthdayDay;

		public int birthdayYear;

        public int gender;
	}

	[Serializable]
	public struct Sections
	{
		public enum ESections
		{
			BirthdayGender,
			Username,
			Password
		}

		/// <summary>
		/// MUpdate reads this every frame to decide which of the three groups below is active, so
		/// changing it through SetSection is enough to switch steps.
		/// </summary>
		public ESections currentSection;

		public GameObject groupBirthdayGender;

		public GameObject groupUsername;

		public GameObject groupPassword;
	}

	/// <summary>
	/// Set in OnOpen and cleared in OnClose and MOnDestroy, so it is non-null only while a window
	/// is open.
	/// </summary>
	public static UI_Window_CreateUsername instance = null;

	public UI_Window_Account_Register registerWindow;

	public AJPWWindow nextWindow;

	public Sections sections;

	public DataInput dataInput;

	public UI_UserInput userinputUsername;

	public UI_UserInput userinputPassword;
	public UI_UserInput userinputPasswordConfirm;

	public UIWidget groupSuggestions;

    public UILabel labelTitle;

	public SuggestionButton[] suggestionButtons;

	/// <summary>
	/// Seconds left before the next automatic CheckUserName. MUpdate counts it down and fires once
	/// when it crosses zero. OnOpen, HideSuggestions, OnUserNameChanged and a non-empty
	/// CheckUserName all reset it to 2.
	/// </summary>
	private float _sendLaTimer;

	/// <summary>
	/// When true, the next availability reply is dropped and the flag is cleared.
	/// </summary>
	private bool _ignoreNextResponse;

	/// <summary>
	/// True between sending a request in RequestAvailability and handling its reply.
	/// OnUserNameChanged copies it into _ignoreNextResponse so a reply for the old text is
	/// discarded.
	/// </summary>
	private bool _waitingForResponse;

	private const float _sendLaInterval = 2f;

	private UserNameAvailableStatus _userNameError;

	[RootSelectorAttribute("PeekabooHeadL",  "ImageChartData")]
	public string peekabooHeadL;

	[RootSelectorAttribute("PeekabooHeadR",  "ImageChartData")]
	public string peekabooHeadR;

	public GameObject groupBackButton;

	public UITexture textureHeadL;

	public UITexture textureHeadR;

	private int monthSelected = 1;

	/// <summary>
	/// Compared with monthSelected each frame; a difference makes MUpdate run CheckDaysOfMonth,
	/// which then stores the new value here.
	/// </summary>
	private int lastMonthSelected = 1;

	private int yearSelected;

	/// <summary>
	/// Starts at -1 so the first MUpdate after load differs from yearSelected and runs
	/// CheckDaysOfMonth at least once.
	/// </summary>
	private int lastYearSelected = -1;

	public UI_Btn_Master buttonMasterGender;

    private bool radioButtonHidden = false;

	/// <summary>
	/// Blocklist loaded lazily by CheckBadPassword and kept for the life of the component.
	/// </summary>
	private string[] _invalidPasswords;

	/// <summary>
	/// Used by CheckUserName to skip a request for a name already sent. OnUserNameChanged clears it
	/// so edited text is always rechecked.
	/// </summary>
	private string _lastCheckedUserName = string.Empty;

	/// <summary>
	/// Used by RequestAvailability. Unlike _lastCheckedUserName it is not cleared on edits, so an
	/// unchanged name is re-sent only while the loading indicator is showing.
	/// </summary>
	private string lastUsernameChecked = string.Empty;

	public string UserName
	{
		get
		{
			return userinputUsername.Text;
		}
		set
		{
			userinputUsername.Text = value;
		}
	}

	public string Password
	{
		get
		{
			return userinputPassword.Text;
		}
		set
		{
			userinputPassword.Text = value;
		}
	}

	public string PasswordConfirm
	{
		get
		{
			return userinputPasswordConfirm.Text;
		}
		set
		{
			userinputPasswordConfirm.Text = value;
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		// The birthday label shows the chosen month and day only when both dropdowns have a
		// selection; otherwise it shows a localized placeholder.
		if (sections.currentSection == Sections.ESections.BirthdayGender)
		{
			SetTitleLabel(LocalizationChartData.GetString("17493"));
			if (dataInput.labelSelectedBirthday != null)
			{
				if (dataInput.dropDownBirthdayMonth.selectionMade && dataInput.dropDownBirthdayDay.selectionMade)
				{
					UpdateSelectedBirthdayUI(dataInput.dropDownBirthdayMonth.currentSelectedString, dataInput.dropDownBirthdayDay.currentSelectedString, dataInput.birthdayYear.ToString());
				}
				else
				{
					dataInput.labelSelectedBirthday.text = LocalizationChartData.GetString("18108");
				}
			}
		}
    }
	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
		// Resets both inputs' indicators so a reopened window starts with no leftover result.
		SetPasswordState(State.None, PasswordError.None);
		SetUserNameState(State.None, UserNameAvailableStatus.Unknown);
		sections.currentSection = Sections.ESections.BirthdayGender;
		SharedUtils.SetActiveUI(groupBackButton, sections.currentSection != Sections.ESections.BirthdayGender);
		SharedUtils.SetActiveUI(dataInput.groupSelectBirthday, false);
		// Syncing both month trackers avoids a month-change trigger here, but lastYearSelected
		// still differs, so the first MUpdate runs CheckDaysOfMonth anyway.
		lastMonthSelected = (monthSelected = dataInput.dropDownBirthdayMonth.currentSelection);
		if (dataInput.birthdayMonth != 0 && dataInput.birthdayDay != 0)
		{
			UpdateSelectedBirthdayUI(dataInput.dropDownBirthdayMonth.currentSelectedString, dataInput.dropDownBirthdayDay.currentSelectedString, dataInput.birthdayYear.ToString());
		}
		HideSuggestions();
		// Sets the first automatic username check to two seconds after opening. HideSuggestions
		// above already sets the same value.
		_sendLaTimer = 2f;
		CoreMessageManager.AddListener<UserNameAvailableMessage>("Network.uua", OnUserNameAvailable);

    }
	protected override void OnClose()
	{
		base.OnClose();
		instance = null;
		CoreMessageManager.RemoveListener<UserNameAvailableMessage>("Network.uua", OnUserNameAvailable);
		OnCloseComplete();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
		CoreMessageManager.RemoveListener<UserNameAvailableMessage>("Network.uua", OnUserNameAvailable);
	}

    private void HideRadioButton()
    {
        // Hides the radio option whose index is 1 and shows the rest. The flag is set only if such
        // an option exists, so without one this runs every frame.
        UI_Btn_Radio[] radioButtons = dataInput.radioButtonGender.transform.GetComponentsInChildren<UI_Btn_Radio>();
        foreach (UI_Btn_Radio radio in radioButtons)
        {
            if (radio.index == 1)
            {
                radioButtonHidden = true;
                radio.gameObject.SetActive(false);
            }
            else
            {
                radio.gameObject.SetActive(true);
            }
        }
    }

	private bool CheckUsernameSection()
	{
		// A section counts as complete when its inputs show the YES indicator, so these checks
		// reflect whatever the validators last set.
		return userinputUsername.groupYes.activeSelf;
	}

	private bool CheckPasswordSection()
	{
		return userinputPassword.groupYes.activeSelf && userinputPasswordConfirm.groupYes.activeSelf;
	}

	private bool CheckBirthdayGenderSection()
	{
		// Needs a gender choice (a selectedRadioButton of 0 means none) and both month and day;
		// the age dropdown is not part of this check.
		return dataInput.radioButtonGender.selectedRadioButton != 0 && dataInput.dropDownBirthdayDay.selectionMade && dataInput.dropDownBirthdayMonth.selectionMade;
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// Runs first so the year and month read just below are derived from this frame's
		// dropdowns.
		UpdateInputData();
		monthSelected = dataInput.dropDownBirthdayMonth.currentSelection;
		yearSelected = dataInput.birthdayYear;
		if (lastMonthSelected != monthSelected || lastYearSelected != yearSelected)
		{
			CheckDaysOfMonth();
		}
		SharedUtils.SetActiveUI(sections.groupBirthdayGender, sections.currentSection == Sections.ESections.BirthdayGender);
		SharedUtils.SetActiveUI(sections.groupUsername, sections.currentSection == Sections.ESections.Username);
		SharedUtils.SetActiveUI(sections.groupPassword, sections.currentSection == Sections.ESections.Password);
        if (!radioButtonHidden)
        {
            HideRadioButton();
        }
		SharedUtils.SetActiveUI(dataInput.groupBirthdaySelected, dataInput.dropDownBirthdayDay.selectionMade && dataInput.dropDownBirthdayMonth.selectionMade);

        // Debounce: CheckUserName runs once when the timer crosses zero. For a non-empty name it
        // restarts the timer, so checks repeat every two seconds but send nothing while the name
        // matches _lastCheckedUserName. An empty name leaves the timer at or below zero until
        // something resets it.
        if (_sendLaTimer > 0f)
		{
			_sendLaTimer -= Time.deltaTime;
			if (_sendLaTimer <= 0f)
			{
				CheckUserName();
			}
		}
		if (string.IsNullOrEmpty(UserName))
		{
			userinputUsername.SetAllOff();
		}
		if (string.IsNullOrEmpty(Password))
		{
			userinputPassword.SetAllOff();
		}
		if (string.IsNullOrEmpty(PasswordConfirm))
		{
			userinputPasswordConfirm.SetAllOff();
		}
		if (sections.currentSection == Sections.ESections.BirthdayGender && buttonMasterGender != null)
		{
			// The label comparison keeps SetType and the text assignment from running every frame;
			// they run only when section completeness flips between incomplete (GREEN) and
			// complete (BLUE).
			if (CheckBirthdayGenderSection() == false && buttonMasterGender.labelButton.text != LocalizationChartData.GetString("2576"))
			{
				buttonMasterGender.SetType(UI_Btn_Master.EType.GREEN);
				buttonMasterGender.labelButton.text = LocalizationChartData.GetString("2576");
			}
			else if (CheckBirthdayGenderSection() == true && buttonMasterGender.labelButton.text != LocalizationChartData.GetString("2558"))
			{
				buttonMasterGender.SetType(UI_Btn_Master.EType.BLUE);
				buttonMasterGender.labelButton.text = LocalizationChartData.GetString("2558");
			}
		}
	}

	private void CheckDaysOfMonth()
	{
		// A month or year of 0 means nothing is set yet, so it defaults to month 1, day 1 and a
		// year five years before today.
		if (monthSelected == 0 || dataInput.birthdayYear == 0)
		{
			monthSelected = 1;
			dataInput.dropDownBirthdayMonth.currentSelection = 1;
			dataInput.dropDownBirthdayDay.currentSelection = 1;
			dataInput.birthdayYear = DateTime.Today.Year - 5;
		}
		lastMonthSelected = monthSelected;
		lastYearSelected = yearSelected;
		// Example: a 30-day month keeps buttons at indices 0 to 29 active and hides index 30
		// onward. Every button's isSelected is cleared regardless.
		int daysInMonth = DateTime.DaysInMonth(dataInput.birthdayYear, monthSelected);
		for (int i = 0; i < dataInput.dropDownBirthdayDay.spawnedButtons.Count; i++)
		{
			dataInput.dropDownBirthdayDay.spawnedButtons[i].isSelected = false;
			if (i < daysInMonth)
			{
				CoreSharedUtils.SetActive(dataInput.dropDownBirthdayDay.spawnedButtons[i].gameObject, true);
			}
			else
			{
				CoreSharedUtils.SetActive(dataInput.dropDownBirthdayDay.spawnedButtons[i].gameObject, false);
			}
		}
		// Unlike the loop above, this block guards against an empty button list; a stored day
		// below 1 centers on the first button.
		if (dataInput.dropDownBirthdayDay.spawnedButtons != null && dataInput.dropDownBirthdayDay.spawnedButtons.Count > 0)
		{
			// If the stored day is too large for the month, for example 31 in a 30-day month, the
			// view centers on index daysInMonth - 1, which is 29, the last valid day.
			if (daysInMonth < dataInput.birthdayDay)
			{
				dataInput.dropDownBirthdayDay.centerOnChild.CenterOn(dataInput.dropDownBirthdayDay.spawnedButtons[daysInMonth - 1].transform);
			}
			else
			{
				dataInput.dropDownBirthdayDay.centerOnChild.CenterOn(dataInput.dropDownBirthdayDay.spawnedButtons[Mathf.Max(dataInput.birthdayDay - 1, 0)].transform);
			}
		}
	}

	public void BtnClicked_Back()
	{
		if (sections.currentSection == Sections.ESections.BirthdayGender)
		{
			// On the first step Back leaves the flow by closing the register window instead of
			// changing section.
			UI_Window_Account_Register.instance.Close(true, true);
		}
		else if (sections.currentSection == Sections.ESections.Password)
		{
			SetSection(Sections.ESections.Username);
		}
		else if (sections.currentSection == Sections.ESections.Username)
		{
			SetSection(Sections.ESections.BirthdayGender);
		}
		// Runs on every branch, so any Back also clears suggestions and the username error and
		// restarts the check timer.
		HideSuggestions();
		userinputUsername.ToggleError(false);
	}

	public void BtnClicked_Suggestion(int inIndex)
	{
		// Writing UserName sets the input text; any further validation depends on how the input
		// reacts to that change.
		UserName = suggestionButtons[inIndex].label.text;
		HideSuggestions();
	}
	public void BtnClicked_Next()
	{
		if (sections.currentSection == Sections.ESections.BirthdayGender)
		{
			// Each step ends the same timed analytics event, tagged with the step just finished,
			// before advancing.
			if (SingletonManagerBase<AnalyticsManager>.instance != null)
			{
				var def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465");
				SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(def, "age/gender");
			}
			SetSection(Sections.ESections.Username);
		}
		else if (sections.currentSection == Sections.ESections.Username)
		{
			if (SingletonManagerBase<AnalyticsManager>.instance != null)
			{
				var def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465");
				SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(def, "username");
			}
			SetSection(Sections.ESections.Password);
		}
		else if (sections.currentSection == Sections.ESections.Password)
		{

			if (SingletonManagerBase<AnalyticsManager>.instance != null)
			{
				var def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465");
				SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(def, "password");
			}

			if (registerWindow)
			{
				int birthdayMonth = dataInput.birthdayMonth;
				int birthdayDay = dataInput.birthdayDay;
				int birthdayYear = dataInput.birthdayYear;
                int gender = dataInput.gender;
                // Gender is copied only if a radio option is chosen, and the birthday only if
                // month, day and age dropdowns all have selections; otherwise RegisterInfo keeps
                // its previous values.
                if (dataInput.radioButtonGender.selectedRadioButton != 0)
                {
                    registerWindow.RegisterInfo.gender = (RegisterAccountInfo.Gender)gender;
                }
                if (dataInput.dropDownBirthdayDay.selectionMade && dataInput.dropDownBirthdayMonth.selectionMade && dataInput.dropDownAge.selectionMade)
				{
					registerWindow.RegisterInfo.birthdayMonth = birthdayMonth;
					registerWindow.RegisterInfo.birthdayDay = birthdayDay;
					registerWindow.RegisterInfo.birthdayYear = birthdayYear;
				}
				registerWindow.RegisterInfo.password = Password;
				registerWindow.RegisterInfo.userName = UserName;
			}
			// Opening the parent email window before Close keeps the flow on screen; Close then
			// runs OnClose, which removes the listener and clears instance.
			AJPWWindowManager.OpenWindow<UI_Window_ParentEmail>("UI_Window_ParentEmail");
			Close();
		}
	}

	public void SetSection(Sections.ESections inSection)
	{
		sections.currentSection = inSection;
		if (inSection == Sections.ESections.BirthdayGender)
		{
			SetTitleLabel(LocalizationChartData.GetString("17493"));
			// The first step has no text entry, so the keyboard's stay-open flag is cleared before
			// closing it. The text steps set it and open a Qwerty keyboard.
			KeyboardManager.instance.alwaysStayOpen = false;
			KeyboardManager.instance.Close();
		}
		else if (inSection == Sections.ESections.Username)
		{
			KeyboardManager.instance.alwaysStayOpen = true;
			KeyboardManager.instance.Open(KeyboardType.Qwerty);
			SetTitleLabel(LocalizationChartData.GetString("33122"));
			userinputUsername.SetFocus();
			// Re-entering the username step restarts the loading state and debounce, so the name
			// is checked again.
			OnUserNameChanged();
		}
		else if (inSection == Sections.ESections.Password)
		{
			KeyboardManager.instance.alwaysStayOpen = true;
			KeyboardManager.instance.Open(KeyboardType.Qwerty);
			SetTitleLabel(LocalizationChartData.GetString("33123"));
			userinputPassword.SetFocus();
		}
		SharedUtils.SetActiveUI(groupBackButton, inSection != Sections.ESections.BirthdayGender);
	}

	private void SetTitleLabel(string inString)
	{
		if (labelTitle != null)
		{
			labelTitle.text = inString;
		}
	}

	public void BtnClicked_OpenSelectBirthday()
	{
		SharedUtils.SetActiveUI(dataInput.groupSelectBirthday, true);
	}

	public void BtnClicked_CloseSelectBirthday()
	{
		SharedUtils.SetActiveUI(dataInput.groupSelectBirthday, false);
		UpdateSelectedBirthdayUI(dataInput.dropDownBirthdayMonth.currentSelectedString, dataInput.dropDownBirthdayDay.currentSelectedString, dataInput.birthdayYear.ToString());
	}

	public void UpdateSelectedBirthdayUI(string InMonth, string InDay, string InYear)
	{
		// Only month and day are shown; the year argument does not appear in the label.
		dataInput.labelSelectedBirthday.text = InMonth + " " + InDay;
	}

	private string getRandEmail()
	{
		string text = string.Empty;
		for (int i = 0; i < 10; i++)
		{
			// Builds ten random lowercase characters with the int overload of Random.Range and
			// appends a fixed domain suffix.
			text += (char)UnityEngine.Random.Range(97, 122);
		}
		return text + "@melvalor.example";
	}

    public void SetUserNameState(State inState, UserNameAvailableStatus error)
	{
		switch (inState)
		{
		case State.Loading:
			userinputUsername.SetState(UI_UserInput.STATE.LOADING);
			HideSuggestions();
			break;
		case State.Yes:
			userinputUsername.SetState(UI_UserInput.STATE.YES);
			break;
		case State.No:
			userinputUsername.SetState(UI_UserInput.STATE.NO);
			break;
		case State.None:
			userinputUsername.SetState(UI_UserInput.STATE.NONE);
			break;
		}
		_userNameError = error;
		// A No state or any nonzero status sets _ignoreNextResponse, so the next availability
		// reply is dropped, and then shows the matching error text.
		if (inState == State.No || error != 0)
		{
			_ignoreNextResponse = true;
			UpdateUserNameError();
		}
	}

	private void UpdateUserNameError()
	{
		string errorLocDefId = null;
		switch (_userNameError)
		{
		// Unknown maps to no message, which clears the error. Taken has its own text, and
		// Inappropriate and every other status share one.
		case UserNameAvailableStatus.Unknown:
			break;
		case UserNameAvailableStatus.Taken:
			errorLocDefId = "3183";
			break;
		case UserNameAvailableStatus.Inappropriate:
			errorLocDefId = "3181";
			break;
		default:
			errorLocDefId = "3181";
			break;
		}
		if (errorLocDefId != null)
		{
			userinputUsername.SetState(UI_UserInput.STATE.NO, errorLocDefId);
		}
		else
		{
			userinputUsername.ToggleError(false);
		}
	}

	private void SetPasswordState(State inStatus, PasswordError error)
	{
		string errorLocDefId = null;
		switch (error)
		{
		case PasswordError.ContainsUserName:
		{
			errorLocDefId = "3180";
			break;
		}
		case PasswordError.UserNameContainsPassword:
		{
			errorLocDefId = "19923";
			break;
		}
		case PasswordError.Invalid:
		{
			errorLocDefId = "3568";
			break;
		}
		}
		// Errors without a message id (None and Length) hide the error display before the state is
		// applied.
		if (errorLocDefId == null)
		{
			userinputPassword.ToggleError(false);
		}
		if (inStatus == State.Yes)
		{
			userinputPassword.SetState(UI_UserInput.STATE.YES);
			// A password that becomes valid rechecks a non-empty confirmation, so a confirmation
			// typed earlier turns YES or NO.
			if (userinputPasswordConfirm.Text.Length > 0)
			{
				CheckPasswordConfirm();
			}
		}
		else if (inStatus == State.No)
		{
			if (string.IsNullOrEmpty(errorLocDefId))
			{
				userinputPassword.SetState(UI_UserInput.STATE.NO);
			}
			else
			{
				userinputPassword.SetState(UI_UserInput.STATE.NO, errorLocDefId);
			}
		}
		else
		{
			userinputPassword.SetState(UI_UserInput.STATE.NONE);
		}
	}

	public void UpdateInputData()
	{
		// The month and day birthday fields are the dropdown indices, and the age dropdown index
		// is used directly as the age in years.
		dataInput.birthdayMonth = dataInput.dropDownBirthdayMonth.currentSelection;
		dataInput.birthdayDay = dataInput.dropDownBirthdayDay.currentSelection;
		int currentSelection = dataInput.dropDownAge.currentSelection;
		int todayMonthHundreds = DateTime.Today.Month * 100;
		int day = DateTime.Today.Day;
		int todayMonthDay = todayMonthHundreds + day;
		int birthdayMonthHundreds = dataInput.birthdayMonth * 100;
		int birthdayDay = dataInput.birthdayDay;
		int birthdayMonthDay = birthdayMonthHundreds + birthdayDay;
		int age = currentSelection;
		// Month and day are packed as month*100+day so one comparison orders them. Example: today
		// 6/15 gives 615; a birthday of 12/3 gives 1203 > 615, so that birthday is still ahead
		// this year. With age 10 the year becomes the current year minus 11.
		if (birthdayMonthDay > todayMonthDay)
		{
			age++;
		}
		dataInput.birthdayYear = DateTime.Today.Year - age;

        // Gender
        if (dataInput.radioButtonGender.selectedRadioButton == 2)
        {
            dataInput.gender = 0;
        }
        else if (dataInput.radioButtonGender.selectedRadioButton == 3)
        {
            dataInput.gender = 1;
        }
	}

	public void OnUserNameServerError()
	{
		SetUserNameState(State.No, UserNameAvailableStatus.MiscError);
	}

	public void HideSuggestions()
	{
		UIUtils.PlayTweenGroup(base.gameObject, 50, false, false);
		SharedUtils.SetActiveUI(groupSuggestions.gameObject, false);
		// Moves the username input back to its resting height; ShowSuggestions lifts it by 60 to
		// make room for the list.
		userinputUsername.transform.DOLocalMoveY(0f, 0.35f);
		// Resetting here means any hide, including Back, delays the next automatic username check
		// by two seconds.
		_sendLaTimer = 2f;
	}

	private void ShowSuggestions(string[] inSuggestions)
	{
		if (inSuggestions == null || inSuggestions.Length == 0)
		{
			HideSuggestions();
			return;
		}
		SharedUtils.SetActiveUI(groupSuggestions.gameObject, true);
		userinputUsername.transform.DOLocalMoveY(60f, 0.35f);
		int i = 0;
		if (inSuggestions != null && inSuggestions.Length > 0)
		{
			// Each suggestion fills the button at the same index, so the array needs at least as
			// many buttons as suggestions. The second loop hides the buttons left over.
			for (; i < inSuggestions.Length; i++)
			{
				suggestionButtons[i].gameObject.SetActive(true);
				suggestionButtons[i].label.text = inSuggestions[i];
			}
		}
		for (; i < suggestionButtons.Length; i++)
		{
			suggestionButtons[i].gameObject.SetActive(false);
		}
		UITable table = groupSuggestions.GetComponent<UITable>();
		if ((bool)table)
		{
			table.Reposition();
		}
	}

	public void BtnClicked_Suggestion1()
	{
		BtnClicked_Suggestion(0);
	}

	public void BtnClicked_Suggestion2()
	{
		BtnClicked_Suggestion(1);
	}

	public void BtnClicked_Suggestion3()
	{
		BtnClicked_Suggestion(2);
	}

	public void BtnClicked_Suggestion4()
	{
		BtnClicked_Suggestion(3);
	}

	public void OnSubmit_Username()
	{
	}

	public void OnSubmit_password()
	{
		// Moves input to the confirmation field when the password field is submitted.
		userinputPasswordConfirm.IsSelectedOrFocused = true;
	}

	public void OnSubmit_PasswordConfirm()
	{
	}

	public void ToggleHidePassword()
	{
		userinputPassword.ToggleHideInput();
		userinputPasswordConfirm.ToggleHideInput();
	}

	public void OnUserNameChanged()
	{
		// Order matters: the assignment on the next lines overrides the ignore flag that
		// SetUserNameState may have set, so only a reply already in flight is ignored.
		SetUserNameState(State.Loading, UserNameAvailableStatus.Unknown);
		_sendLaTimer = 2f;
		_lastCheckedUserName = string.Empty;
		_ignoreNextResponse = _waitingForResponse;
		_waitingForResponse = false;
	}

	public void OnPasswordChanged()
	{
		CheckPassword();
	}

	public void OnPasswordConfirmChanged()
	{
		CheckPasswordConfirm();
	}

	/// <summary>
	/// An empty name clears the state without contacting the server. A name shorter than the
	/// minimum is marked NO locally. Otherwise a request is sent only when checkServer is true and
	/// the name differs from the last one sent.
	/// </summary>
	public void CheckUserName(bool checkServer = true)
	{
		string userName = UserName;
		if (string.IsNullOrEmpty(userName))
		{
			SetUserNameState(State.None, UserNameAvailableStatus.Unknown);
			return;
		}
		_sendLaTimer = 2f;
		if (userName.Length < SharedUtils.UserNameLengthMin && userName.Length > 0)
		{
			userinputUsername.SetState(UI_UserInput.STATE.NO);
		}
		else if (checkServer && !(userName == _lastCheckedUserName))
		{
			SetUserNameState(State.Loading, UserNameAvailableStatus.Unknown);
			_lastCheckedUserName = userName;
			RequestAvailability();
		}
	}

	public void CheckPassword()
	{
		string password = Password;
		// If the password is already valid and the confirmation matches exactly, only the
		// confirmation is updated and the rules below are skipped.
		if (userinputPassword.CurrentState == UI_UserInput.STATE.YES && userinputPasswordConfirm.Text == userinputPassword.Text)
		{
			userinputPasswordConfirm.SetState(UI_UserInput.STATE.YES);
		}
		else
		{
			// Rules run in this order and the first failure wins: empty, length out of range,
			// contains the username, contained in the username, on the blocklist.
			if (string.IsNullOrEmpty(password) || password.Length <= 0)
			{
				SetPasswordState(State.None, PasswordError.None);
			}
			else if (password.Length < SharedUtils.PasswordLengthMin || password.Length > SharedUtils.PasswordLengthMax)
			{
				SetPasswordState(State.No, PasswordError.Length);
			}
			else if (UserName != string.Empty && CoreSharedUtils.CaseInsensitiveContains(password, UserName))
			{
				SetPasswordState(State.No, PasswordError.ContainsUserName);
			}
			else if (UserName != string.Empty && CoreSharedUtils.CaseInsensitiveContains(UserName, password))
			{
				SetPasswordState(State.No, PasswordError.UserNameContainsPassword);
			}
			else if (CheckBadPassword())
			{
				SetPasswordState(State.No, PasswordError.Invalid);
			}
			else
			{
				SetPasswordState(State.Yes, PasswordError.None);
				// A valid password also triggers a username check, which sends nothing if the name
				// was already sent.
				CheckUserName();
			}
			// This comparison lowercases both strings, unlike CheckPasswordConfirm, which compares
			// them exactly.
			if (PasswordConfirm.ToLower() != Password.ToLower() && userinputPassword.CurrentState == UI_UserInput.STATE.YES)
			{
				userinputPasswordConfirm.SetState(UI_UserInput.STATE.NO);
			}
			else if (PasswordConfirm.ToLower() == Password.ToLower() && userinputPasswordConfirm.CurrentState == UI_UserInput.STATE.YES)
			{
				userinputPasswordConfirm.SetState(UI_UserInput.STATE.YES);
			}
		}
	}

	private void CheckPasswordConfirm()
	{
		if (PasswordConfirm == Password)
		{
			userinputPasswordConfirm.SetState(UI_UserInput.STATE.YES);
		}
		else if (string.IsNullOrEmpty(PasswordConfirm))
		{
			userinputPasswordConfirm.SetState(UI_UserInput.STATE.NONE);
		}
		else
		{
			userinputPasswordConfirm.SetState(UI_UserInput.STATE.NO);
		}
	}

	private bool CheckBadPassword()
	{
		if (_invalidPasswords == null)
		{
			// The global chart entry is one comma-separated string. Matching below is whole-string
			// and case-insensitive, so a password that only contains a listed word passes.
			_invalidPasswords = GlobalChartData.GetStringWithDefID("19936").Split(',');
		}
		string password = Password;
		for (int i = 0; i < _invalidPasswords.Length; i++)
		{
			if (password.Equals(_invalidPasswords[i], StringComparison.CurrentCultureIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	private void OnUserNameAvailable(UserNameAvailableMessage inMessage)
	{
		if (_ignoreNextResponse)
		{
			_ignoreNextResponse = false;
			return;
		}
		// Any reply that gets past the ignore flag ends the wait. A success shows YES; a failure
		// shows the error and any suggestions returned.
		_waitingForResponse = false;
		if (inMessage.Status == UserNameAvailableStatus.Success)
		{
			SetUserNameState(State.Yes, UserNameAvailableStatus.Unknown);
			HideSuggestions();
		}
		else
		{
			SetUserNameState(State.No, inMessage.Status);
			string[] suggestions = inMessage.Suggestions;
			if (suggestions == null || suggestions.Length == 0)
			{
				HideSuggestions();
			}
			else
			{
				ShowSuggestions(suggestions);
			}
		}
	}

	private void RequestAvailability()
	{
		// Sends when the name differs from the last one sent, or while the loading indicator is
		// still active; either way the name is recorded afterward.
		if (lastUsernameChecked != UserName || userinputUsername.groupLoading.activeInHierarchy)
		{
			_waitingForResponse = true;
			AccountXtHandler.RequestUserNameAvailableToRegister(UserName);
			SetUserNameState(State.Loading, UserNameAvailableStatus.Unknown);
		}
		lastUsernameChecked = UserName;
	}

	protected override void OnBackButton()
	{
		BtnClicked_Back();
	}
}
