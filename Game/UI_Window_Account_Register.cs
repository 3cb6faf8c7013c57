/*
 * Drives account registration through two sub-windows: username creation, then the parent email.
 * MUpdate lights the step indicator for the active section. Submitting the parent email stores it,
 * and Register sends the request and listens for the "Network.uar" reply. On success, the new
 * username and token are saved and the window waits for the connection to drop. The drop starts
 * AutoLogin, which sets JustRegistered and resets the core. On failure, the status is mapped to a
 * localized error, and the popup reopens the parent email step.
 */
using UnityEngine;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

using FENSANOR.NGUI;

public class UI_Window_Account_Register : AJPWWindow
{
	public static UI_Window_Account_Register instance;

	public UI_Window_ParentEmail parentEmail;
	public UI_Window_CreateUsername createUserName;

	public GameObject groupLoading;

	/// <summary>
	/// Indexes 0 to 3 stand for birthday/gender, username, password and parent email, so the array
	/// needs at least four entries.
	/// </summary>
	public GameObject [] steps;
	
	private RegisterAccountInfo _registerInfo;
	public RegisterAccountInfo RegisterInfo
	{
		get { return _registerInfo; }
	}
	
	public override void MStart()
	{
		base.MStart();
		
		// Created here; OnParentEmail later writes the email into it before Register sends it.
		_registerInfo = new RegisterAccountInfo();
	}
	
	#region update / open / close
	public override void MUpdate()
	{
		base.MUpdate();

		SharedUtils.SetActiveUI(steps[0], createUserName.sections.currentSection == UI_Window_CreateUsername.Sections.ESections.BirthdayGender && createUserName.IsOpen);
		SharedUtils.SetActiveUI(steps[1], createUserName.sections.currentSection == UI_Window_CreateUsername.Sections.ESections.Username && createUserName.IsOpen);
		SharedUtils.SetActiveUI(steps[2], createUserName.sections.currentSection == UI_Window_CreateUsername.Sections.ESections.Password && createUserName.IsOpen);
		SharedUtils.SetActiveUI(steps[3], parentEmail.sections.currentSection == UI_Window_ParentEmail.Sections.ESections.ParentEmail && !createUserName.IsOpen);
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(false);
		}

		// Keeps the keyboard open during the flow; OnClose releases and closes it.
		SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen = true;
		// Subscribed on open and removed in OnClose, so reopening does not add a second handler.
		parentEmail.OnParentEmailSubmit += OnParentEmail;
	}
	
	protected override void OnClose()
	{
		base.OnClose();
		instance = null;
		SingletonManagerBase<KeyboardManager>.instance.alwaysStayOpen = false;
		SingletonManagerBase<KeyboardManager>.instance.Close();
		parentEmail.OnParentEmailSubmit -= OnParentEmail;
	}

	protected override void OnBackButton()
	{
		// Back on the first section closes the window. Otherwise it steps back inside whichever
		// sub-window is open.
		if (createUserName.sections.currentSection == UI_Window_CreateUsername.Sections.ESections.BirthdayGender && createUserName.IsOpen)
		{
			Close();
		}
		else
		{
			if (createUserName.IsOpen)
			{
				createUserName.BtnClicked_Back();
			}
			else
			{
				parentEmail.BtnClicked_Back();
			}
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;

		// Destroying this window always queues the gift popup.
		AJPWWindowManager.OpenWindow<UI_Popup_Gift>("UI_Popup_Gift");
	}
	#endregion

	//Send all the register information
	public void OnParentEmail(string inEmail)
	{
		_registerInfo.email = inEmail;
		Register();
	}

	public void Register()
	{
		CoreLoadingManager.FadeToLoadScreen();
		AccountXtHandler.RequestRegisterAccount(_registerInfo);
		// The listener is removed in the handler, so each request is handled once.
		CoreMessageManager.AddListener<RegisterAccountMessage>("Network.uar", OnRegisterAccountResponse);
	}

	void OnRegisterAccountResponse(RegisterAccountMessage inMessage)
	{
		CoreMessageManager.RemoveListener<RegisterAccountMessage>("Network.uar", OnRegisterAccountResponse);
		
		// Any status at or above Success counts as success, so the enum's order decides which
		// codes those are.
		if (inMessage.Status >= RegisterAccountStatus.Success)
		{
			AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465", true);
			SingletonManagerBase<AnalyticsManager>.instance.AJEventTimedEnd(def, "account registration server response");

			// After success, the flow waits for the connection loss and continues in
			// OnConnectionLost.
			CoreMessageManager.AddListener("Network.OnSfsConnectionLost", OnConnectionLost);
			
			NetworkManager.DisconnectReason = DisconnectReason.RegisterAccount;

			// Removes the current user's entry before saving the new username and token.
			SingletonManagerBase<AccountListManager>.instance.RemoveAccountFromList(UserInfo.Me.UserName);
			NetworkManager.SetAndSaveLoginInfo(RegisterInfo.userName, inMessage.AuthToken);

			return;
		}
		else
		{
			string errorLocDefId = null;
			switch (inMessage.Status)
			{
			case RegisterAccountStatus.TooManyEmails:
				errorLocDefId = "3573";
				break;
			case RegisterAccountStatus.EmailInvalid:
				errorLocDefId = "3577";
				break;
			case RegisterAccountStatus.EmailBanned:
				errorLocDefId = "29285";
				break;
			case RegisterAccountStatus.PasswordInvalid:
				errorLocDefId = "3568";
				break;
			case RegisterAccountStatus.UserNameInvalid:
				errorLocDefId = "3181";
				break;
			case RegisterAccountStatus.ServerError:
				errorLocDefId = "3579";
				break;
			// Unknown statuses share the server error message.
			default:
				errorLocDefId = "3579";
				break;
			}

			ErrorLoading(errorLocDefId);
		}
	}

	void ErrorLoading(string inErrorLocDefId)
	{
		CoreLoadingManager.FadeOutFromLoadScreen();
		
		AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString(inErrorLocDefId), String.Empty, delegate (string button)
		{
			// After OK, the parent email window reopens so the details can be sent again.
			parentEmail.Open();
		});
	}

	void OnConnectionLost(Message inMessage)
	{
		CoreMessageManager.RemoveListener("Network.OnSfsConnectionLost", OnConnectionLost);

		// Runs on GCR.instance rather than this window, so the coroutine does not depend on this
		// window staying active through the reset.
		GCR.instance.StartCoroutine(AutoLogin());
	}

	/// <summary>
	/// Every step runs in the first frame; the yield break only ends the coroutine.
	/// </summary>
	IEnumerator AutoLogin()
	{
		CoreLocalSaveManager.instance.SetBool("JustRegistered", (ObscuredBool)true, true, true);
		
		NetworkManager.AutoLogin = true;

		CoreSharedUtils.CoreReset();
		
		yield break;
	}

	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
}
