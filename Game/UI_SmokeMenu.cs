/*
 * Drives a hidden developer menu that is unlocked by pressing the four numbered buttons in a set
 * order. Each press appends a digit to _currentCode, and CheckCode compares it with a sequence
 * read from chart data. A full match opens the login window, pre-filled with the last credentials
 * entered. After a successful developer login, reported through the "Network.OnDeveloperLogin"
 * message, the handler turns on dev mode and RC deploy state and opens the smoke window. Its
 * toggles write flags to NetworkManager and FakeServerManager and show the matching On or Off
 * group.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_SmokeMenu : ManagedBehaviour
{
	public AJPWWindow windowSmokeLogin;		// display this window to login
	public AJPWWindow windowSmoke;			// and display this when logged in
	public UIInput inputSmokeUsername;
	public UIInput inputSmokePassword;
	/// <summary>
	/// Static, so the last submitted credentials outlive this component and pre-fill the login
	/// fields the next time the sequence is entered.
	/// </summary>
	private static string _savedSmokeUsername = null;
	private static string _savedSmokePassword = null;
	
	private string _currentCode = null;		// this is used to show the smoke button in game (in the menu)

	public GameObject groupSmokeOn;
	public GameObject groupSmokeOff;
	public GameObject groupSpawnAvatarsOn;
	public GameObject groupSpawnAvatarsOff;
	public GameObject groupSpawnPetsOn;
	public GameObject groupSpawnPetsOff;
	public GameObject groupMaxAccessoriesOn;
	public GameObject groupMaxAccessoriesOff;
	public GameObject groupFPSOn;
	public GameObject groupFPSOff;

	public GameObject groupDevModeOn;

	/// <summary>
	/// The unlock sequence, loaded in MAwake; button digits are compared with it one character at a
	/// time.
	/// </summary>
	private string _enableCode = string.Empty;

	#region Properties
	private bool IsDevMode
	{
		get { return NetworkManager.instance.isDeveloperMode; }
		set { NetworkManager.instance.isDeveloperMode = value; }
	}
	private bool IsSmokeMode
	{
		// True only while the deploy state is RC; setting false writes LIVE, replacing whatever
		// other state was set.
		get { return (NetworkManager.ServerDeployState == ServerDeployState.RC); }
		set 
		{
			if (value)
				NetworkManager.ServerDeployState = ServerDeployState.RC;
			else
				NetworkManager.ServerDeployState = ServerDeployState.LIVE;
		}
	}
	private bool SpawnAvatars
	{
		get { return (FakeServerManager.instance.dummyCount > 0); }
		set 
		{
			if (value)
				FakeServerManager.instance.dummyCount = DebugChartData.GetIntWithDefID("19564", 0);
			else
				FakeServerManager.instance.dummyCount = 0;
		}
	}
	private bool SpawnPets
	{
		get { return (FakeServerManager.instance.dummyPets); }
		set { FakeServerManager.instance.dummyPets = value; }
	}
	private bool MaxAccessories
	{
		get { return (FakeServerManager.instance.dummyAccessories); }
		set { FakeServerManager.instance.dummyAccessories = value; }
	}
	private bool ShowFPS
	{
		get { return (FakeServerManager.instance.showFPS); }
		set { FakeServerManager.instance.showFPS = value; }
	}
	#endregion
	public override void MAwake()
	{
		base.MAwake();
		ClearCode();
		// _currentCode is emptied above, so the first button press starts the sequence from its
		// first character.
		_enableCode = GlobalChartData.GetStringWithDefID("20597");
		CoreMessageManager.AddListener("Network.OnDeveloperLogin", OnDeveloperLoginEvent);
	}
	public override void MOnEnable()
	{
		base.MOnEnable();
		// Groups are refreshed on enable because the mode flags live on shared managers and can
		// change while this menu is hidden.
		SharedUtils.SetActiveUI(groupSmokeOn, IsSmokeMode);
		SharedUtils.SetActiveUI(groupSmokeOff, !IsSmokeMode);

		ToggleSpawnAvatars(SpawnAvatars);
		ToggleSpawnPets(SpawnPets);
		ToggleMaxAccessories(MaxAccessories);
	}
	public override void MUpdate()
	{
		base.MUpdate();
		// Polled every frame because dev mode is set outside this component, for example by the
		// login event.
		SharedUtils.SetActiveUI(groupDevModeOn, IsDevMode);
	}
	// so we can't have the smoke button on the menu in production (inconvient), so to activate the button, we check a button sequence
	private void CheckCode()
	{
		// Only the digits pressed so far are checked against the start of the sequence. A wrong
		// digit clears everything, including that digit. For a sequence 1-2-1, pressing 1 then 3
		// clears, and the next press is treated as the first.
		for (int i = 0; i < _currentCode.Length; ++i)
		{
			if (_currentCode[i] != _enableCode[i])
			{
				ClearCode();
				break;
			}
		}

		if (_currentCode == _enableCode)		// yes, enable the button
		{
			windowSmokeLogin.Open();
			SetUsernameAndPassword();
			ClearCode();
		}
	}
	private void SetUsernameAndPassword()
	{
		if (string.IsNullOrEmpty(_savedSmokeUsername))
			inputSmokeUsername.value = string.Empty;
		else
			inputSmokeUsername.value = _savedSmokeUsername;
		if (string.IsNullOrEmpty(_savedSmokePassword))
			inputSmokePassword.value = string.Empty;
		else
			inputSmokePassword.value = _savedSmokePassword;
	}
	public void ClearCode()
	{
		_currentCode = string.Empty;
	}
	private void OnDeveloperLoginEvent(Message inMessage)
	{
		// A failed login does nothing here, so the user stays on whatever window was open.
		bool success = inMessage.GetParam<bool>("success");
		if (success)
		{
			ToggleDevMode(true);
			ToggleSmokeMode(true);
			windowSmoke.Open();
		}
	}
	private void ToggleDevMode(bool enable)
	{
		IsDevMode = enable;
		if (!enable)
		{
			// Leaving dev mode also clears the release-candidate token and forces LIVE, so logging
			// out ends smoke mode as well.
			NetworkManager.ReleaseCandidateToken = string.Empty;
			NetworkManager.ServerDeployState = ServerDeployState.LIVE;
		}
	}
	private void ToggleSmokeMode(bool enable)
	{
		IsSmokeMode = enable;
		SharedUtils.SetActiveUI(groupSmokeOn, IsSmokeMode);
		SharedUtils.SetActiveUI(groupSmokeOff, !IsSmokeMode);
	}
	private void ToggleSpawnAvatars(bool enable)
	{
		SpawnAvatars = enable;
		SharedUtils.SetActiveUI(groupSpawnAvatarsOn, SpawnAvatars);
		SharedUtils.SetActiveUI(groupSpawnAvatarsOff, !SpawnAvatars);
	}
	private void ToggleSpawnPets(bool enable)
	{
		SpawnPets = enable;
		SharedUtils.SetActiveUI(groupSpawnPetsOn, SpawnPets);
		SharedUtils.SetActiveUI(groupSpawnPetsOff, !SpawnPets);
	}
	private void ToggleMaxAccessories(bool enable)
	{
		MaxAccessories = enable;
		SharedUtils.SetActiveUI(groupMaxAccessoriesOn, MaxAccessories);
		SharedUtils.SetActiveUI(groupMaxAccessoriesOff, !MaxAccessories);
	}
	private void ToggleFPS(bool enable)
	{
		ShowFPS = enable;
		SharedUtils.SetActiveUI(groupFPSOn, ShowFPS);
		SharedUtils.SetActiveUI(groupFPSOff, !ShowFPS);
	}
	public void BtnClicked_SmokeLogin()
	{
		// Both fields must be non-empty; otherwise the click is ignored and the window stays open.
		if ((!string.IsNullOrEmpty(inputSmokeUsername.value)) &&
			(!string.IsNullOrEmpty (inputSmokePassword.value)))
		{
			NetworkManager.DeveloperLogin(inputSmokeUsername.value, inputSmokePassword.value);
			// Credentials are saved as soon as the request is sent, before the result is known, so
			// they pre-fill the fields even after a failed login.
			_savedSmokeUsername = inputSmokeUsername.value;
			_savedSmokePassword = inputSmokePassword.value;
			// The smoke window is opened only by OnDeveloperLoginEvent when success is true.
			windowSmokeLogin.Close();
		}
	}
	public void BtnClicked_SmokeLogOut()
	{
		windowSmoke.Close();
		ToggleDevMode(false);
	}
	public void BtnClicked_ToggleSmoke()
	{
		ToggleSmokeMode(!IsSmokeMode);
	}
	public void BtnClicked_ToggleSpawnAvatars()
	{
		ToggleSpawnAvatars(!SpawnAvatars);
	}
	public void BtnClicked_ToggleSpawnPets()
	{
		ToggleSpawnPets(!SpawnPets);
	}
	public void BtnClicked_ToggleMaxAccessories()
	{
		ToggleMaxAccessories(!MaxAccessories);
	}
	public void BtnClicked_ToggleFPS()
	{
		ToggleFPS(!ShowFPS);
	}
	public void BtnClicked_SmokeEnable1()
	{
		_currentCode += "1";
		CheckCode();
	}
	public void BtnClicked_SmokeEnable2()
	{
		_currentCode += "2";
		CheckCode();
	}
	public void BtnClicked_SmokeEnable3()
	{
		_currentCode += "3";
		CheckCode();
	}
	public void BtnClicked_SmokeEnable4()
	{
		_currentCode += "4";
		CheckCode();
	}
	public void BtnClicked_OpenSmokeMenu()
	{
		windowSmoke.Open();
	}
}
