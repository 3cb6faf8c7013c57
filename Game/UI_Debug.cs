/*
 * Drives a debug overlay. MOnEnable registers the static instance and enables the Fabrika login
 * button only when no auth token is set; MStart shows the build ID and starts SetupLevels, which
 * waits for level chart data and spawns one button per level. Once Core.Loaded is set, MUpdate
 * refreshes the FPS label and shows the level list while levelList.isOpen is set. The remaining
 * handlers toggle panels, add currency to the local user, reset server user vars, or wipe the
 * cache, chart databases, saves and the persistent data folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Debug : ManagedBehaviour
{
    public GameObject debugOptionsMenu;
    public UILabel m_FPS;
	public UILabel labelBuildID;
	public GameObject debugInfo;
	public GameObject soundMixer;
	/// <summary>
	/// Static, so openFabrika can toggle it without an instance.
	/// </summary>
	public static GameObject fabrikaLogin;
	public GameObject groupCamera;
	public GameObject groupScale;

    public UILabel labelStackTrace;
	public bool stackTraceSelected = false;

	public UI_DebugItem debugitemPrefab;

	public UILabel labelFabrikaLogin;
	public UIButton buttonFabrikaLogin;
	public GameObject groupOnOff;
	private Debug_Menu _desiredMenu;
	/// <summary>
	/// Groups the level list references; isOpen decides in MUpdate whether groupOpen is shown.
	/// </summary>
	[System.Serializable]
	
	public struct LevelList
	{
		public GameObject groupOpen;
		public bool isOpen;
		public UIScrollView scrollView;
		public UIGrid grid;
		public UI_Btn_Dbg_LevelItem buttonPrefab;
		public List<UI_Btn_Dbg_LevelItem> _spawnedButtons;
	}
    public LevelList levelList;

	public CameraAttribute cameraZoomMin;
	public CameraAttribute cameraZoomMax;
	public CameraAttribute cameraHeight;
	public CameraAttribute cameraTiltMin;
	public CameraAttribute cameraTiltMax;

	public CameraAttribute avatarScale;

    /// <summary>
    /// Set in MOnEnable; Hide, Show and UI_DebugItem reach the overlay through it, and Hide and
    /// Show do nothing while it is null.
    /// </summary>
    public static UI_Debug instance = null;
    
	/// <summary>
	/// Pairs a slider with the label that shows its value.
	/// </summary>
	[System.Serializable]
	public class CameraAttribute
	{
		public UISlider slider;
		public UILabel labelValue;
	}

	/// <summary>
	/// Hides the overlay by deactivating the first UIRoot found under it; Show reactivates it in
	/// the same way.
	/// </summary>
	public static void Hide()
	{
		if (UI_Debug.instance != null)
		{
			UIRoot r = UI_Debug.instance.gameObject.GetComponentInChildren<UIRoot>();
			if (r != null)
			{
				r.gameObject.SetActive(false);
			}
		}
	}

	public static void Show()
	{
		if (UI_Debug.instance != null)
		{
			UIRoot r = UI_Debug.instance.gameObject.GetComponentInChildren<UIRoot>();
			if (r != null)
			{
				r.gameObject.SetActive(true);
			}
		}
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		instance = this;
		// The login button is enabled only while the auth token is null or empty.
		buttonFabrikaLogin.isEnabled = string.IsNullOrEmpty(Fabrika.authToken);
		GCR.instance.StartCoroutine(InitSliders());
	}

	public override void MStart()
    {
		base.MStart();

		labelBuildID.text = GlobalSettingsManager.instance.currentBuild;

		GCR.instance.StartCoroutine(SetupLevels());
    }

	private IEnumerator SetupLevels()
	{
        // Polls once per frame until the chart data exists.
        while (LevelChartData.instance == null)
            yield return null;

		for (int i = 0; i < LevelChartData.instance.defList.Count; i++)
        {
			// Each button is parented under the grid with an identity local transform, so the
			// later Reposition places every button.
			UI_Btn_Dbg_LevelItem l = (UI_Btn_Dbg_LevelItem)SharedUtils.Instance(levelList.buttonPrefab);
			l.transform.parent = levelList.grid.transform;
			l.transform.localPosition = Vector3.zero;
			l.transform.localRotation = Quaternion.identity;
			l.transform.localScale = Vector3.one;

			LevelDef def = LevelChartData.instance.defList[i];

            l.Setup(def.defID);
		}

		// Repositioned once after all buttons are added, then the scroll view is moved back to its
		// start.
		levelList.grid.Reposition();
		levelList.scrollView.ResetPosition();
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// Skips all per-frame updates until Core.Loaded is set.
		if (!Core.Loaded)
		{
			return;
		}

		m_FPS.text = PlatformManager.instance.FPSCurrentString;

		SharedUtils.SetActiveUI(levelList.groupOpen, levelList.isOpen);


	}

    /// <summary>
    /// Converts a value in inMin..inMax into a slider position through SharedUtils.GetPercentage.
    /// </summary>
    private void SetSliderValue(float inValue, float inMin, float inMax, UISlider inSlider)
    {
        inSlider.value = SharedUtils.GetPercentage(inValue, inMin, inMax);    
    }

    /// <summary>
    /// Converts the slider position back into a value in inMin..inMax and shows it with two
    /// decimals, e.g. 1.5 as "1.50".
    /// </summary>
    private float Slider(float inValue, float inMin, float inMax, UISlider inSlider, UILabel inLabel)
    {
        float v = SharedUtils.GetValueFromPercentage(inSlider.value, inMin, inMax);
        inLabel.text = v.ToString("f2");
        return v;
    }

	IEnumerator InitSliders()
	{
		while (LevelBase.instance == null || Avatar_Local.instance == null)
		{
			yield break;
		}
	}

	public void BtnClicked_TutorialTeleport()
	{
		RoomXtHandler.RequestRoomJoinTutorial();
	}

    public void StackTraceWindowToggle()
    {
    }

	public void RefreshScrolls()
	{
	}

    public void BtnClicked_GiveAllAccessories()
    {
        AJPWWindowManager.QueuePopupOK("All items awarded!", "Success", null, null);  
    }

	public void BtnClicked_ClearLocalData()
    {
		ClearData();
		AJPWWindowManager.QueuePopupOK("Local Data Cleared!", "Success", null, null);  
    }

	/// <summary>
	/// Clears the cache, closes and drops every chart database connection, deletes all local saves,
	/// then recursively deletes the persistent data folder if it exists; the connections are closed
	/// before the folder is deleted.
	/// </summary>
	public static void ClearData()
	{
		Caching.ClearCache();

		if (CoreChartDataManager.coreInstance != null)
		{
			foreach (CoreChartDataManager.DBEntry entry in CoreChartDataManager.coreInstance.DBEntries.Values)
			{
				entry.CloseConnection();
			}
			CoreChartDataManager.coreInstance.DBEntries.Clear();
		}

		string persistentDataPath = PersistentDataPathUtil.PersistentDataPath;
		
		CoreLocalSaveManager.instance.DeleteAll();

		if(Directory.Exists(persistentDataPath))
		{
			Directory.Delete(persistentDataPath, true);
		}
	}

    /// <summary>
    /// Adds 1000 to the gem count, shows it with thousands separators (1500 as "1,500"), then
    /// refreshes the HUD labels directly.
    /// </summary>
    public void BtnClicked_GiveGems()
    {
        UserInfo.Me.Gems += 1000;

        AJPWWindowManager.QueuePopupOK("You now have " + UserInfo.Me.Gems.ToString("#,0") + " gems!", "Success", null, null);  
        
        UI_HUD.instance.currency.UpdateCurrencyCount();
    }

    public void BtnClicked_GiveSapphires()
    {
        UserInfo.Me.Sapphires += 1000;

        AJPWWindowManager.QueuePopupOK("You now have " + UserInfo.Me.Sapphires.ToString("#,0") + " sapphires!", "Success", null, null);  
        
        UI_HUD.instance.currency.UpdateCurrencyCount();
	}

	public enum Debug_Menu
	{
		DEBUG,
		LOG
	}

	public void BtnClicked_Log()
	{
	}

	public void BtnClicked_Debug()
	{
		SharedUtils.SetActiveUI(debugInfo, !debugInfo.activeSelf);
	}

	public static void openFabrika()
	{
		SharedUtils.SetActiveUI(fabrikaLogin, !fabrikaLogin.activeSelf);

	}

	public void BtnClicked_Fabrika()
	{
		SharedUtils.SetActiveUI(fabrikaLogin, !fabrikaLogin.activeSelf);
	}

	public void BtnClicked_SoundMixer()
	{
		SharedUtils.SetActiveUI(soundMixer, !soundMixer.activeSelf);
	}

	public void BtnClicked_ShowDebugOptions()
	{
		SharedUtils.SetActiveUI(debugOptionsMenu, true);
		// Tween group 5 plays on show; BtnClicked_StartHideDebugOptions plays group 6, and
		// BtnClicked_HideDebugOptions deactivates the menu.
		UIUtils.PlayTweenGroup(this.gameObject, 5, true, true);
	}

	public void BtnClicked_StartHideDebugOptions()
	{
		UIUtils.PlayTweenGroup(this.gameObject, 6, true, true);
	}

	public void BtnClicked_HideDebugOptions()
	{
		SharedUtils.SetActiveUI(debugOptionsMenu, false);
	}

	public void BtnClicked_Camera()
	{
		SharedUtils.SetActiveUI(groupCamera, !groupCamera.activeSelf);
	}

	public void BtnClicked_Scale()
	{
		SharedUtils.SetActiveUI(groupScale, !groupScale.activeSelf);
	}

	public void BtnClicked_ClearServerData()
	{
		UserVarXtHandler.Debug_ResetUserVarsAndAchievements();
	}

	public void BtnClicked_LevelListOpen()
	{
		levelList.isOpen = true;
	}

	public void BtnClicked_LevellistClose()
	{
		levelList.isOpen = false;
	}
	
	/// <summary>
	/// Hides the HUD through UI_HUD.DebugHideUI.
	/// </summary>
	public void BtnCLicked_HUDOFF()
	{
		UI_HUD.instance.DebugHideUI();
	}
}
