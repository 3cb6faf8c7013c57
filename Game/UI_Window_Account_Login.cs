/*
 * Runs the account login window, which switches between a saved-account view, a username and
 * password form, and a first-play view, and then starts a network login. On enable it takes the
 * first saved account from AccountListManager. If there is one, it selects that account and spawns
 * its avatar and pet on a 3D dais; if not, it shows first play. AttemptLogin sends either the
 * typed credentials or a saved token, listens for "OnLogin" and starts a 15-second Timeout.
 * OnLogin then closes the window and waits for the player's avatar data before joining the
 * tutorial or loading a level, or it passes the failure to ShowError. MUpdate works out the login
 * button state and the camera position again every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lifecycle runs through the base window's MStart, MOnEnable, MUpdate, MOnDisable and
/// MOnDestroy overrides, not through Unity's own message methods.
/// </summary>
public class UI_Window_Account_Login : FENSANOR.NGUI.AJPWWindow
{
	[SerializeField]
	private GameObject InputGroup;
	/// <summary>
	/// There are two pairs of input widgets. UserName and Password use the AJ widget when its
	/// GameObject is active in the hierarchy and the plain UIInput otherwise.
	/// </summary>
	[SerializeField]
	private UIInputAJ UserNameInputAJ;
	[SerializeField]
	private UIInputAJ PasswordInputAJ;
	[SerializeField]
	private UIInput UserNameInput;
	[SerializeField]
	private UIInput PasswordInput;
	/// <summary>
	/// Timeout checks WaitGroup.activeSelf to decide whether a login still counts as pending.
	/// </summary>
	[SerializeField]
	private GameObject WaitGroup;
	[SerializeField]
	private UILabel WaitLabel;
	public GameObject groupOnOff;
	public Camera camera3D;
	public GameObject groupLoggedIn;
	public GameObject groupLoggedInChild;
	public GameObject groupLoggedOut;
	public GameObject groupSavedData;
	public GameObject groupNoSavedData;
	public UILabel labelLoggedInAs;
	public UILabel labelLoggedInAs_NoSavedData;
	public GameObject groupCreateAccountButton;
	public Transform transformCurrentAvatar;
	public Transform transformCurrentPet;
	public UIButton buttonLogin;
	/// <summary>
	/// Fetched in MOnEnable; MonitorButton sets its colour type from buttonLogin.isEnabled.
	/// </summary>
	private UI_Btn_Master _buttonLoginMaster;
	public UIButton buttonNotMe;
	/// <summary>
	/// Read from chart data in MStart with a default of 0. MUpdate compares the password length
	/// against it.
	/// </summary>
	private int _passwordMinLength;
	public GameObject groupLoading;
	public GameObject groupNotLoading;
	public GameObject groupFirstPlay;
	public GameObject firstPlayBackBtn;
	public UI_Window_AccountList windowAccountList;
	public UIButton buttonHelp;
	public UIButton buttonPlay;
	private UI_Btn_Master _buttonPlayMaster;
	/// <summary>
	/// Stops CheckVersion from running twice at once. It is cleared only when the versions match.
	/// </summary>
	private bool _isCheckingVersion;
	/// <summary>
	/// Set when a saved account existed at enable. It decides whether closing the form returns to
	/// that account or to first play, and whether the first-play back button shows.
	/// </summary>
	private bool _lastAccountFound;
	public AccountListItem SelectedAccount;
	public Transform transform3DCamera;
	public Transform transformLoggedIn;
	public Transform transformLoggedOut;
	public UILabel labelVersionNumber;
	public GameObject groupVersion;
	/// <summary>
	/// Taken from the selected account only when no password is required, and null otherwise. A
	/// non-empty value together with a false _requirePassword selects token login.
	/// </summary>
	private string _savedToken;
	public string SavedUsername;
	/// <summary>
	/// Starts true, so the credential path is used until an account without a password requirement
	/// is selected.
	/// </summary>
	private bool _requirePassword = true;
	/// <summary>
	/// Lets MOnEnable tell the first enable apart from later ones.
	/// </summary>
	private bool _hasOpened;
	private ActorBase _spawnedAvatar;
	private ActorBase _spawnedPet;
	public static UI_Window_Account_Login instance;
	/// <summary>
	/// Handle for the Timeout coroutine, which runs on GCR.instance, so it has to be stopped
	/// through that same runner.
	/// </summary>
	private Coroutine _timeout;

	public UI_Window_Account_Login()
		: base()
	{
	}

	/// <summary>
	/// Reads and writes whichever username widget is active. If the AJ widget is inactive, the
	/// plain one is used even when it is hidden as well.
	/// </summary>
	public string UserName
	{
		get
		{
			if (this.UserNameInputAJ.gameObject.activeInHierarchy)
			{
				return this.UserNameInputAJ.value;
			}
			return this.UserNameInput.value;
		}
		set
		{
			if (this.UserNameInputAJ.gameObject.activeInHierarchy)
			{
				this.UserNameInputAJ.value = value;
			}
			else
			{
				this.UserNameInput.value = value;
			}
		}
	}

	public string Password
	{
		get
		{
			if (this.PasswordInputAJ.gameObject.activeInHierarchy)
			{
				return this.PasswordInputAJ.value;
			}
			return this.PasswordInput.value;
		}
		set
		{
			if (this.PasswordInputAJ.gameObject.activeInHierarchy)
			{
				this.PasswordInputAJ.value = value;
			}
			else
			{
				this.PasswordInput.value = value;
			}
		}
	}

	public override void MStart()
	{
		base.MStart();
		// The same limits go on both widget pairs, so which one is active does not change what can
		// be typed.
		this.PasswordInput.characterLimit = SharedUtils.PasswordLengthMax;
		this.UserNameInput.characterLimit = SharedUtils.UserNameLengthMax;
		this.PasswordInputAJ.characterLimit = SharedUtils.PasswordLengthMax;
		this.UserNameInputAJ.characterLimit = SharedUtils.UserNameLengthMax;
		this._passwordMinLength = GlobalChartData.GetIntWithDefID("3159", 0);
		if (GlobalSettingsManager.instance != null)
		{
			// The label takes the form "<localized text> <version> (<build number>)". It is set
			// only when the settings manager exists.
			this.labelVersionNumber.text = LocalizationChartData.GetString("17916") + " " + GlobalSettingsManager.instance.version.ToString() + " (" + GlobalSettingsManager.instance.currentBuildNumber + ")";
		}
	}

	/// <summary>
	/// Opens the window and shows the error from the open callback. The Unity bool test skips a
	/// window that is null or destroyed.
	/// </summary>
	public static void OpenWithError(LoginStatus inErrorStatus)
	{
		AJPWWindowManager.OpenWindow<UI_Window_Account_Login>("UI_Window_Account_Login", delegate(UI_Window_Account_Login windowAccountLogin)
		{
			if (windowAccountLogin)
			{
				windowAccountLogin.ShowError(inErrorStatus);
			}
		});
	}

	/// <summary>
	/// After the login window opens, the avatar-create window opens on top of it in create-account
	/// mode.
	/// </summary>
	public static void OpenToCreateAccount()
	{
		AJPWWindowManager.OpenWindow<UI_Window_Account_Login>("UI_Window_Account_Login", delegate(UI_Window_Account_Login windowAccountLogin)
		{
			if (windowAccountLogin)
			{
				OpenAvatarCreateWindow();
			}
		});
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		UI_Window_Account_Login.instance = this;
		this._buttonLoginMaster = this.buttonLogin.transform.GetComponent<UI_Btn_Master>();
		this._buttonPlayMaster = this.buttonPlay.transform.GetComponent<UI_Btn_Master>();
		// Captured before the flag is set, so on the first enable hasOpened is false.
		bool hasOpened = this._hasOpened;
		this._hasOpened = true;
		this.camera3D.enabled = true;
		NetworkManager.SetServerMode(ServerMode.RealServer);
		AccountListItem firstAccount = SingletonManagerBase<AccountListManager>.instance.GetFirstAccount();
		this._lastAccountFound = firstAccount != null;
		// With no saved account, the first enable goes to first play and returns early, which
		// skips the clearing and fade-out below. Later enables only switch to the logged-out form.
		if (!this._lastAccountFound)
		{
			if (hasOpened)
			{
				SharedUtils.SetActiveUI(this.groupLoggedIn, false);
				SharedUtils.SetActiveUI(this.groupLoggedOut, true);
			}
			else
			{
				this.StopWaiting();
				this.GotoFirstPlay();
				return;
			}
		}
		else
		{
			CoreNotificationManager.RegisterForNotifications();
			SharedUtils.SetActiveUI(this.groupLoggedIn, true);
			SharedUtils.SetActiveUI(this.groupLoggedOut, false);
			// AccountSelected does nothing when firstAccount is already SelectedAccount.
			this.AccountSelected(firstAccount);
		}
		UserInfo.Clear();
		CoreLoadingManager.FadeOutFromLoadScreen();
		this.StopWaiting();
		JagXtHandler.ResetMessagedPlayers();
		NetworkManager.AutoLogin = false;
	}

	/// <summary>
	/// Fills the saved-account view for accountItem, or clears it when the item is null. The token
	/// is kept only when requirePassword is false. An account with no avatar info shows
	/// groupNoSavedData instead of groupSavedData.
	/// </summary>
	private void SetLoggedInAs(AccountListItem accountItem, bool requirePassword = false)
	{
		this.SelectedAccount = accountItem;
		this._requirePassword = requirePassword;
		// The password is cleared on every selection, so a password typed for one account never
		// carries over to another.
		this.Password = string.Empty;
		List<ClothingInfo> overrideAccessories = null;
		AvatarInfo avatarInfo = null;
		List<ClothingInfo> petOverrideAccessories = null;
		PetInfo petInfo = null;
		if (accountItem != null)
		{
			this.UserName = accountItem.Username;
			this.SavedUsername = accountItem.Username;
			if (!requirePassword)
			{
				this._savedToken = accountItem.Token;
			}
			else
			{
				this._savedToken = null;
			}
			avatarInfo = accountItem.GetAvatarInfo(out overrideAccessories);
			petInfo = accountItem.GetPetInfo(out petOverrideAccessories);
			this.labelLoggedInAs.text = accountItem.GetUsernameForDisplay();
		}
		else
		{
			this.UserName = string.Empty;
			// Placeholder shown when no account is set.
			this.SavedUsername = "?";
			this._savedToken = null;
			this.labelLoggedInAs.text = string.Empty;
		}
		this.labelLoggedInAs_NoSavedData.text = this.labelLoggedInAs.text;
		bool hasAvatar = avatarInfo != null;
		if (hasAvatar)
		{
			this.SpawnAvatar(avatarInfo, overrideAccessories);
		}
		if (petInfo != null)
		{
			this.SpawnPet(petInfo, petOverrideAccessories);
		}
		else if (this._spawnedPet != null)
		{
			UnityEngine.Object.Destroy(this._spawnedPet.gameObject);
		}
		SharedUtils.SetActiveUI(this.groupSavedData, hasAvatar);
		SharedUtils.SetActiveUI(this.groupNoSavedData, !hasAvatar);
		if (accountItem != null)
		{
			this.MarketingEvent(accountItem.Username);
		}
	}

	/// <summary>
	/// Enabling the play button here means the next open does not start with it disabled. The
	/// spawned avatar is destroyed with the window.
	/// </summary>
	public override void MOnDisable()
	{
		base.MOnDisable();
		this.buttonPlay.isEnabled = true;
		UI_Window_Account_Login.instance = null;
		if (this._spawnedAvatar)
		{
			UnityEngine.Object.Destroy(this._spawnedAvatar.gameObject);
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		UI_Window_Account_Login.instance = null;
	}

	/// <summary>
	/// Replaces any current avatar. The new avatar is parented to the dais, reset to its origin and
	/// scale, and turned around Y by the def's uiDaisRotation.
	/// </summary>
	private void SpawnAvatar(AvatarInfo inAvInfo, List<ClothingInfo> inAccessories)
	{
		if (this._spawnedAvatar != null)
		{
			UnityEngine.Object.Destroy(this._spawnedAvatar.gameObject);
		}
		Vector3 euler = new Vector3(0f, inAvInfo.Def.uiDaisRotation, 0f);
		this._spawnedAvatar = AvatarManager.CreateAvatarNow("22087", inAvInfo, Vector3.zero, Quaternion.identity, delegate(ActorInfo actorInfo)
		{
			if (this.buttonPlay != null)
			{
				this.buttonPlay.isEnabled = true;
			}
		});
		// The avatar takes the dais layer so that the 3D camera renders it.
		this._spawnedAvatar.transform.SetLayer(this.transformCurrentAvatar.gameObject.layer);
		this._spawnedAvatar.transform.parent = this.transformCurrentAvatar;
		this._spawnedAvatar.transform.localPosition = CoreSharedUtils.Zero;
		this._spawnedAvatar.transform.localRotation = Quaternion.Euler(euler);
		this._spawnedAvatar.transform.localScale = CoreSharedUtils.One;
		this._spawnedAvatar.overrideAccessories = inAccessories;
	}

	/// <summary>
	/// Does the same as SpawnAvatar for the pet, except that SharedUtils.SetDaisRotation applies
	/// the rotation from the pet def and no callback is given.
	/// </summary>
	private void SpawnPet(PetInfo inPetInfo, List<ClothingInfo> inAccessories)
	{
		if (this._spawnedPet != null)
		{
			UnityEngine.Object.Destroy(this._spawnedPet.gameObject);
		}
		this._spawnedPet = AvatarManager.CreateAvatarNow("30212", inPetInfo, Vector3.zero, Quaternion.identity, null);
		this._spawnedPet.transform.SetLayer(this.transformCurrentPet.gameObject.layer);
		this._spawnedPet.transform.parent = this.transformCurrentPet;
		this._spawnedPet.transform.localPosition = CoreSharedUtils.Zero;
		this._spawnedPet.transform.localScale = CoreSharedUtils.One;
		this._spawnedPet.overrideAccessories = inAccessories;
		SharedUtils.SetDaisRotation(this._spawnedPet.transform, inPetInfo.def, false);
	}

	private static void OpenAvatarCreateWindow()
	{
		AJPWWindowManager.OpenWindow<UI_Window_AvatarCreate>("UI_Window_AvatarCreate", delegate(UI_Window_AvatarCreate window)
		{
			window.SetCreateAccountMode();
		});
	}

	/// <summary>
	/// Null or empty names are ignored. A name containing "eventjammer", matched case-sensitively,
	/// hides the "not me" button and the create-account group.
	/// </summary>
	private void MarketingEvent(string inUserName)
	{
		if (string.IsNullOrEmpty(inUserName))
		{
			return;
		}
		if (inUserName.Contains("eventjammer"))
		{
			SharedUtils.SetActiveUI(this.buttonNotMe.gameObject, false);
			SharedUtils.SetActiveUI(this.groupCreateAccountButton, false);
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// The "logged in as" label is hidden while the loading group is shown.
		SharedUtils.SetActiveUI(this.labelLoggedInAs.gameObject, !this.groupLoading.activeSelf);
		// Login needs a username of at least UserNameLengthMin and a password of at least
		// _passwordMinLength. The non-empty check still counts when the minimum is 0: with a
		// minimum of 0, a password of "" keeps the button disabled.
		this.buttonLogin.isEnabled = (this.UserName.Length >= SharedUtils.UserNameLengthMin && this.Password.Length >= this._passwordMinLength && !string.IsNullOrEmpty(this.Password));
		// Runs after isEnabled has been set, so the button colour matches this frame's state.
		this.MonitorButton();
		// The saved-account view moves the camera to transformLoggedIn, the no-avatar view to
		// transformLoggedOut, and the logged-out form to transformLoggedOut. The position is
		// written only when it differs.
		if (this.groupLoggedIn.activeSelf)
		{
			if (this.groupSavedData.activeSelf && this.transform3DCamera.localPosition != this.transformLoggedIn.localPosition)
			{
				this.transform3DCamera.localPosition = this.transformLoggedIn.localPosition;
			}
			if (this.groupNoSavedData.activeSelf && this.transform3DCamera.localPosition != this.transformLoggedOut.localPosition)
			{
				this.transform3DCamera.localPosition = this.transformLoggedOut.localPosition;
			}
		}
		else if (this.groupLoggedOut.activeSelf && this.transform3DCamera.localPosition != this.transformLoggedOut.localPosition)
		{
			this.transform3DCamera.localPosition = this.transformLoggedOut.localPosition;
		}
	}

	private void MonitorButton()
	{
		if (this.buttonLogin != null && this._buttonLoginMaster != null)
		{
			if (this.buttonLogin.isEnabled)
			{
				this._buttonLoginMaster.SetType(UI_Btn_Master.EType.GREEN);
			}
			else
			{
				this._buttonLoginMaster.SetType(UI_Btn_Master.EType.DISABLED);
			}
		}
	}

	/// <summary>
	/// Shows the loading group with the given message and hides the normal content.
	/// </summary>
	public void Wait(string inMessage)
	{
		this.Loading(true);
		this.WaitLabel.text = inMessage;
	}

	public void StopWaiting()
	{
		this.Loading(false);
	}

	private void OnNetworkLogin(Message inMessage)
	{
		// loginObj is read only on success, since other statuses carry no login object.
		LoginStatus status = inMessage.GetParam<LoginStatus>("status");
		LoginObj loginObj = null;
		if (status == LoginStatus.Success)
		{
			loginObj = inMessage.GetParam<LoginObj>("loginObj");
		}
		// The listener is removed after the first reply, so each attempt handles one "OnLogin"
		// message.
		CoreMessageManager.RemoveListener("OnLogin", new Action<Message>(this.OnNetworkLogin), string.Empty);
		this.OnLogin(status, loginObj, string.Empty);
	}

	private void OnLogin(LoginStatus status, LoginObj loginObj = null, string message = "")
	{
		// The timeout is stopped first, so its 15-second connection popup cannot appear after a
		// reply has arrived.
		if (this._timeout != null)
		{
			GCR.instance.StopCoroutine(this._timeout);
			this._timeout = null;
		}
		if (status == LoginStatus.Success)
		{
			this.Close();
			// The login info is saved unless the account still needs FastPass. Those accounts go
			// to avatar creation instead of waiting for avatar data.
			if (!UserInfo.Me.NeedsFastPass)
			{
				NetworkManager.SaveLoginInfo(false);
			}
			if (SingletonManagerBase<AnalyticsManager>.instance != null)
			{
				AnalyticsDef loginEventDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("27364", true);
				// Logs the login analytics event together with the device model name.
				SingletonManagerBase<AnalyticsManager>.instance.AJEvent(loginEventDef, CorePlatformUtils.ModelName);
			}
			if (UserInfo.Me.NeedsFastPass)
			{
				this.Close();
				UI_Window_Account_Login.OpenAvatarCreateWindow();
			}
			else
			{
				// Loading continues in OnAvatarData once the server sends this player's avatar
				// data.
				CoreMessageManager.AddListener<AvatarDataMessage>("Network.ad", new Action<AvatarDataMessage>(this.OnAvatarData), string.Empty);
			}
		}
		else
		{
			this.ShowError(status);
		}
	}

	/// <summary>
	/// Maps a failure status to a response. Token expiry, account expiry and account disablement
	/// get their own windows. The other statuses show a localized popup whose close calls
	/// StopWaiting.
	/// </summary>
	public void ShowError(LoginStatus inErrorStatus)
	{
		this.StopWaiting();
		string errorText = string.Empty;
		if (inErrorStatus == LoginStatus.Error_TokenExpired)
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32963"), string.Empty, delegate(string btn)
			{
				// After the popup, the saved token is dropped and the form is reset. The username
				// is kept unless the saved name contains "-". Focus moves to the password field.
				this.StopWaiting();
				NetworkManager.ClearSavedToken();
				if (NetworkManager.GetSavedUserName() != null && NetworkManager.GetSavedUserName().Contains("-"))
				{
					this.UserName = string.Empty;
				}
				this.Password = string.Empty;
				UICamera.selectedObject = this.PasswordInput.gameObject;
				this._savedToken = null;
				SharedUtils.SetActiveUI(this.groupLoggedIn, false);
				SharedUtils.SetActiveUI(this.groupLoggedOut, true);
			}, null);
		}
		else if (inErrorStatus == LoginStatus.Error_AccountExpired)
		{
			UI_Window_ParentPermission.Open(UI_Window_ParentPermission.Mode.Expired);
		}
		else if (inErrorStatus == LoginStatus.Error_AccountDisabled)
		{
			UI_Window_ParentPermission.Open(UI_Window_ParentPermission.Mode.Disabled);
		}
		else
		{
			switch (inErrorStatus)
			{
			case LoginStatus.Error_UserNameInvalid:
				errorText = LocalizationChartData.GetString("32957");
				break;
			case LoginStatus.Error_PasswordInvalid:
				errorText = LocalizationChartData.GetString("32959");
				break;
			case LoginStatus.Error_InUse:
				errorText = LocalizationChartData.GetString("32960");
				break;
			case LoginStatus.Error_AccountMaintenance:
				errorText = LocalizationChartData.GetString("32966");
				break;
			// Server maintenance shows its own popup and starts CheckVersion, and it skips the
			// generic popup below.
			case LoginStatus.Error_ServerMaintenance:
				AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32967"), string.Empty, null, null);
				GCR.instance.StartCoroutine(this.CheckVersion());
				break;
			case LoginStatus.Error_Suspended:
				errorText = LocalizationChartData.GetString("32936");
				break;
			case LoginStatus.Error_Connection:
				errorText = LocalizationChartData.GetString("32958");
				break;
			case LoginStatus.Error_Banned:
				errorText = LocalizationChartData.GetString("39651");
				break;
			case LoginStatus.Error_ClientVersionMismatch:
				errorText = LocalizationChartData.GetString("21017");
				break;
			case LoginStatus.Error_AccountDisabled:
				errorText = LocalizationChartData.GetString("32962");
				break;
			default:
				errorText = LocalizationChartData.GetString("32961");
				break;
			}
			if (inErrorStatus != LoginStatus.Error_ServerMaintenance)
			{
				AJPWWindowManager.QueuePopupOK(errorText, string.Empty, new Action<string>(this.OnPopupClosed_OpenLoginWindow), null);
			}
		}
	}

	/// <summary>
	/// Waits for the maintenance popup to close, then compares the installed version string with
	/// the chart value. A missing def resets with NO_INTERNET and any difference resets with
	/// WRONG_VERSION. The comparison is exact, so "1.0" and "1.0.0" count as different.
	/// </summary>
	private IEnumerator CheckVersion()
	{
		if (this._isCheckingVersion)
		{
			yield break;
		}
		this._isCheckingVersion = true;
		FENSANOR.NGUI.AJPWWindow maintenanceWindow = AJPWWindowManager.GetWindow("UI_Popup_MaintenanceMode");
		if (maintenanceWindow != null)
		{
			while (maintenanceWindow.IsOpen || maintenanceWindow.IsOpening)
			{
				yield return null;
			}
		}
		string currentVersion = GlobalSettingsManager.instance.version;
		GlobalDef def = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("17379", true);
		if (def == null)
		{
			CoreSharedUtils.CoreReset(SplashError.NO_INTERNET, string.Empty);
			yield break;
		}
		string storeVersion = def.stringValue;
		if (currentVersion != storeVersion)
		{
			CoreSharedUtils.CoreReset(SplashError.WRONG_VERSION, string.Empty);
			yield break;
		}
		this._isCheckingVersion = false;
		yield break;
	}

	public void AttemptLogin()
	{
		// The on-screen keyboard is dismissed before anything else.
		if (UIInput.mKeyboard != null)
		{
			UIInput.mKeyboard.active = false;
			UIInput.mKeyboard = null;
		}
		// The disabled button blocks submission only on the logged-out form. From the
		// saved-account view, login goes ahead and normally uses the token.
		if (!this.buttonLogin.isEnabled && this.groupLoggedOut.activeSelf)
		{
			return;
		}
		// When already logged in on the real server, the window skips a new login and fades
		// straight to the level load.
		if (NetworkManager.IsLoggedIn && NetworkManager.IsRealServerMode)
		{
			GCR.instance.StartCoroutine(this.FadeToLoadScreen(delegate
			{
				this.Close();
				this.OnLoadScreen();
			}));
		}
		else
		{
			// Login is refused for the chart-defined number of seconds after the last maintenance
			// mode. For example, if maintenance was 30 s ago and the limit is 60, then 30 <= 60
			// and the popup is shown.
			if ((int)(DateTime.Now - SingletonManagerBase<NetworkManager>.instance.LastMaintenanceMode).TotalSeconds <= GlobalChartData.GetIntWithDefID("20352", 0))
			{
				AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32967"), string.Empty, null, null);
			}
			else
			{
				this.Wait(LocalizationChartData.GetString("2671"));
				CoreMessageManager.AddListener("OnLogin", new Action<Message>(this.OnNetworkLogin), string.Empty);
				// Credentials are sent when there is no token or a password is required. Otherwise
				// the token is sent with SavedUsername.
				if (string.IsNullOrEmpty(this._savedToken) || this._requirePassword)
				{
					// An empty username or a password of 3 characters or fewer refreshes the
					// affected labels and shows a popup. The method then returns before logging in
					// or starting the timeout.
					if (this.UserName.Length == 0 || this.Password.Length <= 3)
					{
						if (this.UserName.Length == 0)
						{
							if (this.UserNameInput != null)
							{
								this.UserNameInput.UpdateLabel();
							}
							if (this.UserNameInputAJ != null)
							{
								this.UserNameInputAJ.UpdateLabel(false);
							}
						}
						if (this.Password.Length <= 3)
						{
							if (this.PasswordInput != null)
							{
								this.PasswordInput.UpdateLabel();
							}
							if (this.PasswordInputAJ != null)
							{
								this.PasswordInputAJ.UpdateLabel(false);
							}
						}
						AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32957"), string.Empty, new Action<string>(this.OnPopupClosed_NoInput), null);
						return;
					}
					NetworkManager.Login(this.UserName, this.Password, ServerMode.RealServer);
				}
				else
				{
					NetworkManager.LoginWithGameAuthToken(this.SavedUsername, this._savedToken, ServerMode.RealServer);
				}
			}
			// Reached from both the maintenance-popup branch and the login branch.
			this._timeout = GCR.instance.StartCoroutine(this.Timeout());
		}
	}

	/// <summary>
	/// Detaches both room-join listeners, so whichever result comes first ends the handling.
	/// </summary>
	private void OnJoinRoomFromAutoRoomJoin(RoomJoinSuccessMessage inMessage)
	{
		CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", new Action<RoomJoinSuccessMessage>(this.OnJoinRoomFromAutoRoomJoin), string.Empty);
		CoreMessageManager.RemoveListener<RoomJoinFailedMessage>("Network.rj.fail", new Action<RoomJoinFailedMessage>(this.OnJoinRoomErrorFromAutoRoomJoin), string.Empty);
	}

	private void OnJoinRoomErrorFromAutoRoomJoin(RoomJoinFailedMessage inMessage)
	{
		CoreMessageManager.RemoveListener<RoomJoinSuccessMessage>("Network.rj.success", new Action<RoomJoinSuccessMessage>(this.OnJoinRoomFromAutoRoomJoin), string.Empty);
		CoreMessageManager.RemoveListener<RoomJoinFailedMessage>("Network.rj.fail", new Action<RoomJoinFailedMessage>(this.OnJoinRoomErrorFromAutoRoomJoin), string.Empty);
		GCR.instance.StartCoroutine(this.CoroutineToWaitForPopupForFailedAutoRoomJoin());
	}

	/// <summary>
	/// Polls each frame until the "UI_Popup_OK" window exists, then hooks its confirm event.
	/// </summary>
	private IEnumerator CoroutineToWaitForPopupForFailedAutoRoomJoin()
	{
		FENSANOR.NGUI.UIPopup okPopup = null;
		while (okPopup == null)
		{
			okPopup = (AJPWWindowManager.GetWindow("UI_Popup_OK") as FENSANOR.NGUI.UIPopup);
			if (okPopup == null)
			{
				yield return null;
			}
		}
		okPopup.OnConfirmEvent += new Action<string>(this.OnCloseAutoRoomJoinErrorPopup);
		yield break;
	}

	/// <summary>
	/// Unhooks itself and sets the game language from the account's language. It then fades, logs
	/// out and resets with no error.
	/// </summary>
	private void OnCloseAutoRoomJoinErrorPopup(string button)
	{
		FENSANOR.NGUI.UIPopup okPopup = AJPWWindowManager.GetWindow("UI_Popup_OK") as FENSANOR.NGUI.UIPopup;
		if (okPopup)
		{
			okPopup.OnConfirmEvent -= new Action<string>(this.OnCloseAutoRoomJoinErrorPopup);
		}
		GlobalSettingsManager.instance.language = LanguageIDUtil.LanguageIdToSystemLanguage(UserInfo.Me.AccountLanguageId);
		GCR.instance.StartCoroutine(this.FadeToLoadScreen(delegate
		{
			NetworkManager.Logout(false);
			CoreSharedUtils.CoreReset(SplashError.NONE, string.Empty);
		}));
	}

	private void OnPopupClosed_OpenLoginWindow(string button)
	{
		this.StopWaiting();
	}

	private void OnPopupClosed_NoInput(string button)
	{
		this.StopWaiting();
		// Also clears the UI selection, so no input field keeps focus after the popup.
		UICamera.selectedObject = null;
	}

	public void OnSubmit_UserName()
	{
	}

	public void OnSubmit_Password()
	{
		this.AttemptLogin();
	}

	public void BtnClicked_LogIn()
	{
		this.AttemptLogin();
	}

	public void BtnClicked_CreateAccount()
	{
		this.GoToCreate();
	}

	private void GoToCreate()
	{
		this.Close();
		UI_Window_Account_Login.OpenAvatarCreateWindow();
	}

	/// <summary>
	/// Logs in to the fake server through the same OnNetworkLogin path. No timeout is started.
	/// </summary>
	public void BtnClicked_Skip()
	{
		CoreMessageManager.AddListener("OnLogin", new Action<Message>(this.OnNetworkLogin), string.Empty);
		this.Wait(LocalizationChartData.GetString("2671"));
		NetworkManager.LoginToFakeServer();
	}

	public void BtnCLicked_Log()
	{
	}

	public void BtnClicked_PlayNow()
	{
		if (this.windowAccountList.IsOpen)
		{
			this.windowAccountList.Close();
		}
		// Uses token login when one is available. Otherwise it shows the form so that a password
		// can be entered.
		if (!this._requirePassword && !string.IsNullOrEmpty(this._savedToken))
		{
			this.AttemptLogin();
		}
		else
		{
			SharedUtils.SetActiveUI(this.groupLoggedIn, false);
			SharedUtils.SetActiveUI(this.groupLoggedOut, true);
		}
	}

	public void BtnClicked_CloseLogin()
	{
		if (this._lastAccountFound)
		{
			SharedUtils.SetActiveUI(this.groupLoggedIn, true);
			SharedUtils.SetActiveUI(this.groupLoggedOut, false);
			// SelectedAccount is cleared first so that AccountSelected sees a change and rebuilds
			// the view for the same account.
			AccountListItem selectedAccount = this.SelectedAccount;
			this.SelectedAccount = null;
			this.AccountSelected(selectedAccount);
		}
		else
		{
			this.GotoFirstPlay();
		}
	}

	public void BtnClicked_FirstPlayBackBtn()
	{
		SharedUtils.SetActiveUI(this.groupNotLoading, true);
		SharedUtils.SetActiveUI(this.groupFirstPlay, false);
	}

	public void BtnClicked_NotMe()
	{
		this.GoToAccountList();
	}

	/// <summary>
	/// If "btn_yes" is pressed and the saved name contains "-", a second yes/no confirmation is
	/// shown before clearing. Any other name is cleared at once. The loading group is hidden on
	/// both yes and no.
	/// </summary>
	private void OnConfirmNotMe(string inButton)
	{
		if (inButton == "btn_yes")
		{
			string savedUserName = NetworkManager.GetSavedUserName();
			bool isDashedName = (savedUserName != null) ? savedUserName.Contains("-") : false;
			if (isDashedName)
			{
				AJPWWindowManager.QueuePopupYesNo(LocalizationChartData.GetString("21025"), string.Empty, delegate(string button)
				{
					if (button == "btn_yes")
					{
						this.ClearLoginInfo();
					}
				}, LocalizationChartData.GetString("2594"), LocalizationChartData.GetString("2561"));
			}
			else
			{
				this.ClearLoginInfo();
			}
			SharedUtils.SetActiveUI(this.groupLoading, false);
		}
		if (inButton == "btn_no")
		{
			SharedUtils.SetActiveUI(this.groupLoading, false);
		}
	}

	/// <summary>
	/// Drops the token and the stored login, empties both fields and returns to first play.
	/// </summary>
	private void ClearLoginInfo()
	{
		this._savedToken = null;
		NetworkManager.ClearSavedLoginInfo();
		SharedUtils.SetActiveUI(this.groupLoggedIn, false);
		SharedUtils.SetActiveUI(this.groupLoggedOut, true);
		this.UserName = string.Empty;
		this.Password = string.Empty;
		this.GotoFirstPlay();
	}

	/// <summary>
	/// After 15 s, the attempt is abandoned only if the client is not connected and the wait group
	/// is still showing. A connected client with no reply is left waiting.
	/// </summary>
	private IEnumerator Timeout()
	{
		yield return new WaitForSeconds(15f);
		if (!NetworkManager.IsConnected && this.WaitGroup.activeSelf)
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("32958"), string.Empty, null, null);
			this.StopWaiting();
			NetworkManager.Disconnect(DisconnectReason.Manual);
			CoreMessageManager.RemoveListener("OnLogin", new Action<Message>(this.OnNetworkLogin), string.Empty);
		}
		yield break;
	}

	public void BtnClicked_OfflineMode()
	{
		AJPWWindowManager.OpenWindow<UI_Window_OfflineMode>("UI_Window_OfflineMode", null);
		// The offline-mode window is opened before this one closes.
		base.Close(true, false);
	}

	public void BtnClicked_ItemEditor()
	{
		GCR.instance.StartCoroutine(SingletonManagerBase<RoomManager>.instance.LoadLevel("18590"));
	}

	public void BtnClicked_Help()
	{
		// The button stays disabled and loading stays shown until the reachability callback runs.
		// The help window opens only when the servers are reachable, and the button is enabled
		// again either way.
		this.buttonHelp.isEnabled = false;
		this.Loading(true);
		GCR.instance.StartCoroutine(NetworkManager.CanReachAJPWServers(delegate(bool connected)
		{
			if (connected)
			{
				GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Help", null));
			}
			this.buttonHelp.isEnabled = true;
			this.Loading(false);
		}, true));
	}

	public void BtnClicked_ForgotPassword()
	{
		AJPWWindowManager.OpenWindow<UI_Window_ForgotPassword>("UI_Window_ForgotPassword", null);
	}

	/// <summary>
	/// Waits until no load is in progress, then fades and passes the callback on.
	/// </summary>
	private IEnumerator FadeToLoadScreen(Action inCallback = null)
	{
		while (CoreLoadingManager.IsLoading)
		{
			yield return null;
		}
		CoreLoadingManager.FadeToLoadScreen(inCallback);
		yield break;
	}

	private void OnLoadScreen()
	{
		GCR.instance.StartCoroutine(SingletonManagerBase<RoomManager>.instance.LoadLevel("1446"));
	}

	private void OnAvatarData(AvatarDataMessage inMessage)
	{
		if (SingletonManagerBase<NetworkManager>.instance.DebugVerbose)
		{
		}
		// Avatar data for other users is ignored. The listener is removed on the first message for
		// this player.
		if (inMessage.AvInfo.userInfo == UserInfo.Me.User)
		{
			CoreMessageManager.RemoveListener<AvatarDataMessage>("Network.ad", new Action<AvatarDataMessage>(this.OnAvatarData), string.Empty);
			bool doTutorial = DebugChartData.GetBoolWithDefID("19567", true);
			// The tutorial room is joined when the debug flag, which defaults to true, is on and
			// the tutorial is not done. Otherwise the level load starts after a fade.
			if (doTutorial && !UserInfo.Me.HasCompletedTutorial)
			{
				RoomXtHandler.RequestRoomJoinTutorial();
			}
			else
			{
				GCR.instance.StartCoroutine(this.FadeToLoadScreen(new Action(this.OnLoadScreen)));
			}
		}
	}

	public void BtnClicked_FirstPlay_StartNew()
	{
		SharedUtils.SetActiveUI(this.groupNotLoading, true);
		SharedUtils.SetActiveUI(this.groupFirstPlay, false);
		this.BtnClicked_CreateAccount();
	}

	public void BtnClicked_FirstPlay_LogIn()
	{
		SharedUtils.SetActiveUI(this.groupNotLoading, true);
		SharedUtils.SetActiveUI(this.groupFirstPlay, false);
		SharedUtils.SetActiveUI(this.groupLoggedIn, false);
		SharedUtils.SetActiveUI(this.groupLoggedOut, true);
		// Forces the credential path for a fresh login.
		this._requirePassword = true;
		this.UserName = string.Empty;
		this.Password = string.Empty;
	}

	public void GotoFirstPlay()
	{
		SharedUtils.SetActiveUI(this.groupNotLoading, false);
		SharedUtils.SetActiveUI(this.groupFirstPlay, true);
		// The back button shows only when a saved account existed to return to.
		SharedUtils.SetActiveUI(this.firstPlayBackBtn, this._lastAccountFound);
		this.labelLoggedInAs.text = string.Empty;
	}

	public void GoToAccountList()
	{
		this.windowAccountList.Open(false);
	}

	/// <summary>
	/// Acts only when the reference changes. A non-guest account other than the first saved one
	/// requires a password and gets its own play label. For example, with accounts A (first) and B,
	/// picking a non-guest B drops the token, while picking A keeps it.
	/// </summary>
	public void AccountSelected(AccountListItem inAccount)
	{
		if (this.SelectedAccount != inAccount)
		{
			AccountListItem firstAccount = SingletonManagerBase<AccountListManager>.instance.GetFirstAccount();
			bool isFirstAccount = false;
			if (firstAccount != null && inAccount != null)
			{
				isFirstAccount = (firstAccount.Username == inAccount.Username);
			}
			if (inAccount != null)
			{
				this.SetLoggedInAs(inAccount, !inAccount.IsGuest && !isFirstAccount);
			}
			else
			{
				this.SetLoggedInAs(null, true);
			}
			if (inAccount != null && !inAccount.IsGuest && !isFirstAccount)
			{
				this._buttonPlayMaster.labelButton.text = LocalizationChartData.GetString("17490");
			}
			else
			{
				this._buttonPlayMaster.labelButton.text = LocalizationChartData.GetString("17602");
			}
		}
	}

	public void AddAccountSelected(bool allAccountsDeleted = false)
	{
		if (allAccountsDeleted)
		{
			// Once every account has been deleted, closing the form must lead to first play.
			this._lastAccountFound = false;
		}
		this.windowAccountList.Close(false, true);
		this.GotoFirstPlay();
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(this.groupLoading, inValue);
		SharedUtils.SetActiveUI(this.groupNotLoading, !inValue);
	}

	/// <summary>
	/// Back on the first-play view quits. On the login form it acts like closing the form, and
	/// anywhere else it goes to first play.
	/// </summary>
	protected override void OnBackButton()
	{
		if (this.groupFirstPlay.activeSelf)
		{
			CoreMessageManager.SendMessageOld("OnAndroidQuit", new object[0]);
		}
		else if (this.groupLoggedOut.activeSelf)
		{
			this.BtnClicked_CloseLogin();
		}
		else
		{
			this.GotoFirstPlay();
		}
	}
}
