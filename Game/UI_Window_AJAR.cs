/*
 * Runs the AR avatar view. Open loads the bundled window and then calls Setup with a toolkit.
 * Setup moves the toolkit to the origin, takes its AR-type camera and hides the AR_Off objects it
 * finds. OnOpen saves the frame rate, sets it to 60 and turns off the player camera. OnClose
 * restores these, shows the AR_Off objects again, removes all anchors and loads the previous
 * level. Each frame, Update toggles the instruction, scanning and remove-anchor visuals from
 * anchorList, spawnedAvatarsList and generatePlanes, which RemoveAnchor and the plane toggle keep
 * up to date.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using FENSANOR.NGUI;

public class UI_Window_AJAR : AJPWWindow 
{
	public static UI_Window_AJAR instance;

	public GameObject groupInstructionsMessage;

	public CoreAudioSource avatarSwitchSound;
	public AR_UI_AnchorController anchorController;

	private AR_Toolkit _arToolkit;

	public LayerMask tapLayers;
	private Camera _arCamera;

	/// <summary>
	/// Always returns 0.5; this class never reads it, so only callers use it.
	/// </summary>
	public float distCheckForNewAnchors
	{
		get
		{
			return 0.5f;
		}
	}

	public AR_Toolkit ARToolkit
	{
		get { return _arToolkit; }
	}
	public Camera cameraAR
	{
		get { return _arCamera; }
	}
	
	/// <summary>
	/// Always false, so Setup leaves the record button group hidden.
	/// </summary>
	public bool replayKitEnabled
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Set in OnOpen before the frame rate is forced to 60, and put back in OnClose.
	/// </summary>
	private int _savedFramerate;

	AR_Camera[] cameras;
	/// <summary>
	/// Filled only by Setup. OnClose loops over it, so Setup must have run before the window
	/// closes.
	/// </summary>
	AR_Off[] offObjectList;
	public bool generatePlanes = true;
	public GameObject[] groupGenPlanesOn;
	public GameObject groupGenPlanesOff;
	
	AR_InteractiveAnchor _currentAnchor;
	public AR_InteractiveAnchor CurrentAnchor { get { return _currentAnchor; } set { _currentAnchor = value; } }

	public AR_InteractiveAnchor anchorPrefab;
	public List<AR_InteractiveAnchor> anchorList = new List<AR_InteractiveAnchor>();

	/// <summary>
	/// Holds the inventory ids of avatars spawned on anchors. RemoveAnchor takes an id out when its
	/// anchor goes, and Update shows the remove-anchors group while any id is left.
	/// </summary>
	public List<int> spawnedAvatarsList = new List<int>();
	public GameObject groupRemoveAnchors;


	[Header("Replay")]
	public UIWidget widgetNotRecording;
	public UIWidget widgetRecording;
	public GameObject groupRecordButton;
	public GameObject groupRecordingAvailable;

	public enum Mode
	{
		AVATAR_VIEW
	}

	public static void Open(Mode inMode, AR_Toolkit inToolkit)
	{
		// Setup runs only after the bundle has loaded and the window has opened; the window is
		// found again by name through the window manager.
		Action<AJPWWindow> call = delegate (AJPWWindow window)
		{
			UI_Window_AJAR AJARWindow = AJPWWindowManager.GetWindow("UI_Window_AJAR") as UI_Window_AJAR;
			AJARWindow.Setup(inMode, inToolkit);
		};

		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_AJAR", call));
	}

	public void Setup(Mode inMode, AR_Toolkit inToolkit)
	{
		SetupToolkit(inToolkit);

		// FindObjectsOfType returns only active objects, so an AR_Off object that is already
		// inactive is not captured and is not turned back on in OnClose.
		offObjectList = FindObjectsOfType(typeof(AR_Off)) as AR_Off[];
		for (int i = 0; i < offObjectList.Length; i++)
		{
			SharedUtils.SetActiveUI(offObjectList[i].gameObject, false);
		}

		SharedUtils.SetActiveUI(groupRecordButton, false);
		SharedUtils.SetActiveUI(groupRecordButton, replayKitEnabled);
	}
	
	void OnGUI()
	{
	}


	private void Update()
	{
		if (_arToolkit == null)
		{
			return;
		}

		if (cameraAR == null)
		{
			return;
		}

		// The instructions and the scanning effect show only while no anchor exists and plane
		// generation is on. Placing one anchor hides both.
		SharedUtils.SetActiveUI(groupInstructionsMessage, anchorList.Count == 0 && generatePlanes);

		if (_arToolkit != null && _arToolkit.fxScanning != null)
		{
			SharedUtils.SetActiveUI(_arToolkit.fxScanning.gameObject, anchorList.Count == 0 && generatePlanes);
		}

		SharedUtils.SetActiveUI(groupRemoveAnchors, spawnedAvatarsList.Count > 0);
	}

	void SetupToolkit(AR_Toolkit inToolkit)
	{
		_arToolkit = inToolkit;

		_arToolkit.transform.position = Vector3.zero;
		_arToolkit.transform.rotation = Quaternion.identity;

		cameras = _arToolkit.GetComponentsInChildren<AR_Camera>(true);
		// If more than one child camera has the AR type, the last one found becomes the AR camera.
		foreach (AR_Camera cam in cameras)
		{
			if (cam.type == AR_Camera.Type.AR)
			{
				_arCamera = cam.GetComponent<Camera>();
			}
		}
	}


	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;

        UserInfo.Me.SetUserVar("20515", 15, true, false);

		_savedFramerate = Application.targetFrameRate;
		Application.targetFrameRate = 60;
		// The player camera stays off while this window is open, and OnClose turns it back on.
		PlayerCamera.instance.CachedCamera.enabled = false;
		StartTracking();
	}

    public override void MOnEnable()
    {
        base.MOnEnable();
    }

    public override void MOnDisable()
    {
        base.MOnDisable();
    }

    protected override void OnClose()
	{
		base.OnClose();
		instance = null;
		PlayerCamera.instance.CachedCamera.enabled = true;


		for (int i = 0; i < offObjectList.Length; i++)
		{
			SharedUtils.SetActiveUI(offObjectList[i].gameObject, true);
		}

		// With the default argument, every non-null anchor is removed.
		RemoveAnchors();

		Application.targetFrameRate = _savedFramerate;

		SingletonManagerBase<RoomManager>.instance.LoadPreviousLevel();

		StopTracking();
	}


	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
		
	}

	
	public void BtnClicked_Close()
	{
		Close();
	}

	/// <summary>
	/// Ignores null anchors and anchors not in the list. Otherwise it drops the anchor, removes its
	/// avatar's id once from spawnedAvatarsList, and destroys the anchor's object.
	/// </summary>
	public void RemoveAnchor(AR_InteractiveAnchor inAnchor)
	{
		if (inAnchor == null)
		{
			return;
		}

		if (anchorList.Contains(inAnchor))
		{
			anchorList.Remove(inAnchor);

			if (inAnchor.SpawnedAvatar != null && spawnedAvatarsList.Contains(inAnchor.SpawnedAvatar.info.invId))
			{
				spawnedAvatarsList.Remove(inAnchor.SpawnedAvatar.info.invId);
			}

			UnityEngine.Object.Destroy(inAnchor.gameObject);
		}
	}

	/// <summary>
	/// Flips generatePlanes, shows the "on" groups or the "off" group to match, and then starts or
	/// stops tracking.
	/// </summary>
	public void BtnClicked_GeneratePlanesToggle()
	{
		generatePlanes = !generatePlanes;

		foreach (GameObject generatePlanesOn in groupGenPlanesOn)
		{
			SharedUtils.SetActiveUI(generatePlanesOn, generatePlanes);
		}

		SharedUtils.SetActiveUI(groupGenPlanesOff, !generatePlanes);

		if (!generatePlanes)
		{
			StopTracking();
		}
		else
		{
			StartTracking();
		}
	}

	public void StartTracking()
	{
	}

	public void StopTracking()
	{
	}

	public void BtnClicked_RemoveAnchors()
	{
		RemoveAnchors();
	}

	/// <summary>
	/// Collects the matching indexes first and removes them afterwards. When inAssignedAnchorsOnly
	/// is true, only anchors whose assigned flag is false are collected. Null entries are skipped
	/// and stay in the list.
	/// </summary>
	private void RemoveAnchors(bool inAssignedAnchorsOnly = false)
	{
		if (anchorList.Count <= 0)
		{
			return;
		}

		List<int> indexesToRemove = new List<int>();

		for (int i = 0; i < anchorList.Count; i++)
		{
			if (anchorList[i] != null)
			{
				if (inAssignedAnchorsOnly)
				{
					if (!anchorList[i].assigned)
					{
						Debug.Log("Adding index to indexesToRemove: " + i + " - anchorList.Count: " + anchorList.Count);
						indexesToRemove.Add(i);
					}
				}
				else
				{
					Debug.Log("Adding index to indexesToRemove: " + i + " - anchorList.Count: " + anchorList.Count);
					indexesToRemove.Add(i);
				}
			}
		}

		// Removes from the highest index down, because RemoveAnchor shrinks the list. For indexes
		// 0, 1 and 2 in a list of three, removing 2, then 1, then 0 keeps each lookup valid.
		for (int j = indexesToRemove.Count - 1; j >= 0; j--)
		{
			Debug.Log("Removing anchor at index " + indexesToRemove[j] + " - anchorList.Count: " + anchorList.Count);
			RemoveAnchor(anchorList[indexesToRemove[j]]);
		}

		// Reached only when the list was not empty, because of the early return above.
		anchorController.BtnCLicked_CloseMenu();
	}


	public void BntClicked_Record()
	{
	}

	public void BtnCLickedd_StopRecord()
	{
	}

	public void BtnClicked_Preview()
	{
	}


	public void BtnClicked_Discard()
	{
	}
}
