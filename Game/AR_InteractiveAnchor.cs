using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;
using UnityEngine.XR.iOS;

/// <summary>
/// One placeable spot on a found plane: holds at most one avatar plus its move, rotate and scale
/// controls.
/// </summary>
public class AR_InteractiveAnchor : MonoBehaviour {
	// We have to store a reference to the anchor
	private ARPlaneAnchor _arPlaneAnchor;
	public ARPlaneAnchor ARPlaneAnchor {
		get { return _arPlaneAnchor; }
		set { _arPlaneAnchor = value; }
	}
	
	// Is the anchor assigned
	public bool assigned;
	public GameObject[] groupAssigned;
	public GameObject groupUnassigned;
	
	// Anchor avatar
	public Transform transformAvatarParent;
	private ActorBase _spawnedAvatar;
	public ActorBase SpawnedAvatar { get { return _spawnedAvatar; } }
	private ActorMesh _spawnedAvatarMesh;
	private SkinnedMeshRenderer _spawnedBodyMeshRenderer;
	
	// Canvas group to all for fading on tap
	public CanvasGroup canvasGroup;

	// Keep track of being tapped and held
	private float _touchTimer;
	private float _holdTimer;
	
	// Keep track of the current action
	private string _currentActionString;
	public string CurrentActionString { get { return _currentActionString; } }
	
	// Move Menu
	public GameObject groupMoveMenu;
	public Canvas canvas3D;
	
	// Track
	private bool _avatarDoneSpawned;
	public bool AvatarDoneSpawning { get { return _avatarDoneSpawned; } }
	
	// Joysticks for rotating and moving
	public UI_JoystickMoveTarget joyStickMoveTarget;
	public UI_JoystickMoveTarget joyStickRotTarget;

	// Array of action buttons
	private AR_Btn_Action[] actionButtons;

	
	// How much should scaling change by?
	private float _scaleMultiplier = 0.2f;
	
	
	/// <summary>
	/// Returns 0 when no AR window is open, so zero can mean either "at the camera" or "no window".
	/// </summary>
	public float DistanceToCam {
		get {
			if(UI_Window_AJAR.instance != null)
				return Vector3.Distance(UI_Window_AJAR.instance.cameraAR.transform.position, transform.position);
			return 0;
		}
	}
	
	// Use this for initialization
	void Start () {
		if(UI_Window_AJAR.instance != null)
		{
			// Store a reference to the camera
			canvas3D.worldCamera = UI_Window_AJAR.instance.cameraAR;
			UI_Billboard[] billboards = GetComponentsInChildren<UI_Billboard>(true);
			foreach(UI_Billboard t in billboards) {
				t.camOverride = UI_Window_AJAR.instance.cameraAR;
			}
		}
		
		// Default state of this is unassigned
		SetAssigned(false);
		
		// Both joysticks share this speed; change it here to tune move and rotate together.
		float moveMultiplier = 0.5f;
		// Setup mover joystick
		joyStickMoveTarget.mode = UI_JoystickMoveTarget.Mode.Move;
		// Start uses UI_Window_AJAR.instance unchecked here, so the AR window must already exist
		// before this anchor starts.
		joyStickMoveTarget.uiJoystick = UI_Window_AJAR.instance.anchorController.joystickMove;
		joyStickMoveTarget.gameplayCamera = UI_Window_AJAR.instance.cameraAR;
		joyStickMoveTarget.moveSpeed = moveMultiplier;
		// Setup rotator joystick
		joyStickRotTarget.mode = UI_JoystickMoveTarget.Mode.Rotate;
		joyStickRotTarget.uiJoystick = UI_Window_AJAR.instance.anchorController.joystickRot;
		joyStickRotTarget.gameplayCamera = UI_Window_AJAR.instance.cameraAR;
		joyStickRotTarget.moveSpeed = moveMultiplier;
	}
	
	void Update()
	{
		// Joysticks drive only the focused anchor; every other anchor clears its target each frame
		// so one stick never moves two avatars.
		if (UI_Window_AJAR.instance == null) return;
		// Only move when i'm selected
		if(UI_Window_AJAR.instance.anchorController.FocusedAnchor == this)
		{
			joyStickMoveTarget.moveTarget = transformAvatarParent;
			joyStickRotTarget.moveTarget = transformAvatarParent;
		}
		// I'm not selected, i shouldn't be moving
		else
		{
			joyStickMoveTarget.moveTarget = null;
			joyStickRotTarget.moveTarget = null;
		}
	}

	// Spawn into the world when the plane anchor is found and we are ready
	public void BtnClicked_Spawn() {
		OpenAvatarMenu();
	}
	
	public void SpawnAvatar(ActorInfo inActorInfo)
	{
		_avatarDoneSpawned = false;
		// Swapping avatars: the old one leaves the spawned list and is destroyed before the new
		// one is made, so the list never holds both ids.
		if(_spawnedAvatar != null) {
			UI_Window_AJAR.instance.spawnedAvatarsList.Remove(_spawnedAvatar.info.invId);
			Destroy(_spawnedAvatar.gameObject);
			_spawnedAvatar = null;
		}
		_spawnedAvatar = AvatarManager.CreateAvatarNow("45161", inActorInfo, Vector3.zero, Quaternion.identity, OnSpawned);
		// Reset local transform under the parent so moves, rotations and scales applied to the
		// parent carry the avatar with it.
		_spawnedAvatar.transform.parent = transformAvatarParent;
		_spawnedAvatar.transform.localPosition = Vector3.zero;
		_spawnedAvatar.transform.localScale = Vector3.one;
		_spawnedAvatar.transform.localRotation = Quaternion.identity;
		_spawnedAvatarMesh = _spawnedAvatar.Mesh;
		GCR.instance.StartCoroutine(PlaySpawnFX());
		
		// Rotate so it's facing the user
		Transform target = UI_Window_AJAR.instance.cameraAR.transform;
		// Camera position flattened to this anchor's height so LookAt turns only around the
		// vertical axis, with no tilt.
		Vector3 z0TargetPos = new Vector3( target.position.x, transform.position.y, target.position.z );
		UI_Window_AJAR.instance.spawnedAvatarsList.Add(inActorInfo.invId);
		transform.LookAt(z0TargetPos);
		// After facing the camera, a further 30 degree turn about world Y over 0.1 s.
		transform.DOBlendableLocalRotateBy(new Vector3(0, 30, 0), 0.1f, RotateMode.WorldAxisAdd);
		
		// Make current
		UI_Window_AJAR.instance.anchorController.SetFocusedAnchor(this, true);
		
		// Mark the button onscreen as assigned
		SetAssigned(true);
	}
	
	// Spawn FX
	IEnumerator PlaySpawnFX() 
	{
		// Focus is set with onSpawned true above, so controls do not fade in until this coroutine
		// marks spawning done.
		if(UI_Window_AJAR.instance.avatarSwitchSound != null) {
			CoreAudioManager.PlayUISound(UI_Window_AJAR.instance.avatarSwitchSound);
		}

		// Play spawning animation and FX
		yield return GCR.instance.StartCoroutine(_spawnedAvatar.StartSwitchFX());
		yield return GCR.instance.StartCoroutine(_spawnedAvatar.WaitForSwitchFX());

		// Only after the switch FX finish does tapping focus this anchor or fade controls in.
		_avatarDoneSpawned = true;
		
		// Animate up the action menu
		UI_Window_AJAR.instance.anchorController.SetFocusedAnchor(this, false);
	}
	
	void OnSpawned(ActorInfo inInfo)
	{
	}

	void OpenAvatarMenu()
	{
		UI_Window_AJAR.instance.CurrentAnchor = this;
		GCR.instance.StartCoroutine( AJPWWindowManager.OpenBundledWindow("UI_Window_AvatarSwitch", null) );
	}
	
	// Set whether or not the assigned group should appear
	void SetAssigned(bool inValue)
	{
		foreach(GameObject t in groupAssigned) {
			t.SetActive(inValue);
		}
		groupUnassigned.SetActive(!inValue);
		assigned = inValue;
	}
	
	// Button to increase the size of the character
	public void BtnClicked_ScaleUP() 
	{
		// Grows by 20% of the current size, e.g. 1.0 to 1.2, then 1.44.
		float potentialScale = transformAvatarParent.localScale.x + (transformAvatarParent.localScale.x)*_scaleMultiplier;
		transformAvatarParent.transform.DOScale(potentialScale, 0.25f).SetEase(Ease.InOutCubic).OnComplete( OnScaleComplete );
	}
	
	// Button to decrease on the size of the character
	public void BtnClicked_ScaleDWN() 
	{ 
		// Shrinks by 20%, e.g. 1.0 to 0.8; stops once the result would be 0.1 or less, so the
		// avatar never vanishes.
		float potentialScale = transformAvatarParent.localScale.x - (transformAvatarParent.localScale.x)*_scaleMultiplier;
		// Stop here
		if( potentialScale <= 0.1 ) return;
		transformAvatarParent.transform.DOScale(potentialScale, 0.25f).SetEase(Ease.InOutCubic).OnComplete( OnScaleComplete );
	}
	
	// When the scale is complete
	void OnScaleComplete()
	{
	}
	
	// Focus this anchor when tapped
	public void OnTap()
	{
		// Taps are ignored until an avatar is assigned and its spawn FX have finished.
		if( assigned == true && _avatarDoneSpawned == true )
			UI_Window_AJAR.instance.anchorController.SetFocusedAnchor(this, false);
		else return;
	}
	
	// Set the action animation
	public void SetAction( string inAnimBoolName )
	{
		// Needs a spawned avatar; the name is kept so the action menu can reselect the matching
		// button.
		_spawnedAvatarMesh.PlayAnim(inAnimBoolName, false);
		_currentActionString = inAnimBoolName;
	}

	public void BtnClicked_RemoveAnchor()
	{
		UI_Window_AJAR.instance.RemoveAnchor(this);
	}
}
