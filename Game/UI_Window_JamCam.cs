/*
 * Runs an in-game photo camera. On open it hides the HUD and the player's cameras, then creates a
 * separate camera copied from the player camera; one finger pans and tilts it and a two-finger
 * pinch zooms it. Taking a picture hides the open area until the end of a frame and then sets a
 * flag, so that a later PostRender call reads the centred capture rectangle into tempPicture and
 * queues a confirm popup. Saved photos are kept in local storage under a per-user key plus a slot
 * index, with a saved flag per slot. The static picturesSaved and pictureRoll arrays mirror those
 * slots and are reloaded from storage by LoadPhotos before each save decision.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using FENSANOR.NGUI;

public class UI_Window_JamCam : AJPWWindow
{
	/// <summary>
	/// One flag per album slot, true when that slot holds a saved photo. It starts empty so that
	/// InitPictures can tell it has not been sized yet.
	/// </summary>
	public static bool[] picturesSaved = new bool[0];
	/// <summary>
	/// Loaded texture for each slot, kept the same length as picturesSaved. An entry is null where
	/// the slot is empty, has no data, or has not been decoded.
	/// </summary>
	public static Texture2D[] pictureRoll = new Texture2D[0];

	private static UI_Window_JamCam _instance;
	public static UI_Window_JamCam instance
	{
		get { return _instance; }
	}

	public static string pictureName
	{
		get
		{
			// Base key for the photo slots. Each slot appends its index: for user id 42, slot 3
			// uses "42_JamCam3" both for the saved flag and for the PNG data.
			string pictureName = UserInfo.Me.DbUserId + "_JamCam";
			return pictureName;
		}
	}

	/// <summary>
	/// Reading this has a side effect: it refreshes the static slot flags without decoding any
	/// images, then scans for the first free slot. If every slot is filled, the index stays -1 and
	/// the result is false.
	/// </summary>
	private bool canSavePhoto
	{
		get
		{
			// Haven't opened our photo album yet as of this writing, 
			// so always load from save
			LoadPhotos(false);

			int availablePhotoIndex = -1;
			for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; ++i)
			{
				if (!UI_Window_JamCam.picturesSaved[i])
				{
					availablePhotoIndex = i;
					break;
				}
			}

			return (availablePhotoIndex != -1);
		}
	}

	public JourneybookItemManager jbItemManager;

	public UITexture textureCamReticle;
	public Camera pictureCamera;
	public Transform openArea;
	/// <summary>
	/// Fraction of the screen height that the capture rectangle covers. It also scales the reticle
	/// height from a base of 1530.
	/// </summary>
	[Range(0,1)]
	public float screenHeightRatio = 0.6f;

	private Rect _cameraRect;
	/// <summary>
	/// Set by PictureRoutine and cleared by PostRender once the pixels have been read. While it is
	/// set, MUpdate skips input, zoom and the item check, so the view stays still until the capture
	/// happens.
	/// </summary>
	private bool _pictureInProgress;
	/// <summary>
	/// Cleared only on the way to the photo album, so the roll textures stay alive after this
	/// window closes.
	/// </summary>
	private bool _destroyPicturesOnClose = true;

	protected override void OnOpen()
	{
		base.OnOpen();
		_instance = this;

		UI_HUD.instance.TweenOut();
		UI_Actor_Canvas.instance.canvas.enabled = false;
		jbItemManager = FindObjectOfType<JourneybookItemManager>();
		openArea.localPosition = Vector3.zero;

		if (UI_ChatHistory.instance != null)
		{
			UI_ChatHistory.instance.CloseChatHistory();
		}

		// Setup the Jam Cam texture
		pictureH = Screen.height * screenHeightRatio;
		// Width keeps a 4:3 shape. For example, a 1080-pixel-high screen at ratio 0.6 gives a
		// height of 648 and a width of about 862.
		pictureW = pictureH * 1.33f;

		// Uses the same ratio as the capture area, so 0.6 gives a reticle height of 918.
		textureCamReticle.height = (int)(1530f * screenHeightRatio);
		// Anchors are updated right away so that sprites anchored to the reticle follow its new
		// height in this frame.
		UISprite[] anchoredSprites = textureCamReticle.transform.parent.GetComponentsInChildren<UISprite>();
		for (int i = 0; i < anchoredSprites.Length; ++i)
		{
			anchoredSprites[i].UpdateAnchors();
		}


		_cameraRect = new Rect(0, 0, pictureW, pictureH);

		// From the bottom left of the screen extract the middle
		Vector2 middleOfScreen = Vector2.zero;
		middleOfScreen.x = Screen.width * 0.5f;
		middleOfScreen.y = Screen.height * 0.5f;
		// The rect is in screen pixels measured from the bottom left. Setting center keeps its
		// size and moves it to the middle: on a 1920x1080 screen, an 862x648 rect spans x from
		// about 529 to 1391.
		_cameraRect.center = middleOfScreen;

		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			// START MINIGAME
			AnalyticsDef avDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17469", true);
			// Sends the minigame-start event with the current level's def id as an int. int.Parse
			// throws if that id is not numeric.
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(avDef, string.Empty, string.Empty, int.Parse(SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.defID));
		}


		// Both existing cameras are switched off so that only the JamCam camera renders. OnClose
		// switches them back on.
		PlayerCamera.instance.CachedCamera.enabled = false;
		Camera3D.instance.GetComponent<Camera>().enabled = false;

		newCameraPos = Vector3.zero;
		newCameraRot = Vector3.zero;

		// The new camera copies the player camera's projection, culling mask, depth, clip planes
		// and pose, so the first frame matches, but the NameBadge layer is hidden from it.
		GameObject cameraObject = new GameObject("JamCam Camera");
		_thisCamera = cameraObject.AddComponent<Camera>();
		_thisCamera.allowHDR = false;
		cameraObject.AddComponent<JamCamCamera>();
		_thisCamera.enabled = true;
		_thisCamera.fieldOfView = PlayerCamera.instance.CachedCamera.fieldOfView;
		_thisCamera.cullingMask = PlayerCamera.instance.CachedCamera.cullingMask;
		_thisCamera.depth = PlayerCamera.instance.CachedCamera.depth;
		_thisCamera.nearClipPlane = PlayerCamera.instance.CachedCamera.nearClipPlane;
		_thisCamera.farClipPlane = PlayerCamera.instance.CachedCamera.farClipPlane;

		_thisCamera.transform.position = PlayerCamera.instance.CachedCamera.transform.position;
		_thisCamera.transform.rotation = PlayerCamera.instance.CachedCamera.transform.rotation;
		_thisCamera.LayerCullingHide("NameBadge");


		// The camera is turned to face the local avatar. The base pose that PositionAndRotate
		// offsets from is still taken from the player camera.
		_thisCamera.transform.LookAt(Avatar_Local.instance.transform);
		m_thisCameraEuler = PlayerCamera.instance.CachedCamera.transform.rotation.eulerAngles;
		m_thisCameraPosition = PlayerCamera.instance.CachedCamera.transform.position;
	}

	protected override void OnClose()
	{		
		base.OnClose();
		UI_Actor_Canvas.instance.canvas.enabled = true;
		UI_HUD.instance.TweenIn();

		// Entries are set to null as well as destroyed. SetupPictureRoll reuses any non-null entry
		// as its load target, so a stale destroyed texture must not be left in the array.
		if (_destroyPicturesOnClose)
		{
			// Destroy textures in pictureRoll if they aren't already destroyed
			for (int i = 0; i < UI_Window_JamCam.pictureRoll.Length; i++)
			{
				Destroy(UI_Window_JamCam.pictureRoll[i]);
				UI_Window_JamCam.pictureRoll[i] = null;
			}
		}
		
		if (_thisCamera)
		{
			Destroy(_thisCamera.gameObject);
		}

		PlayerCamera.instance.CachedCamera.enabled = true;
		Camera3D.instance.GetComponent<Camera>().enabled = true;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		_instance = null;
	}

	/// <summary>
	/// Each frame, unless a capture is pending, this applies zoom and pan, lets the item manager
	/// test the capture rect, and enables the shutter button only while neither popup is active.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();

		if (_pictureInProgress)
		{
			return;
		}

		Zoom();
		PositionAndRotate();

		// Each frame see if any items are in the camera's preview
		if (jbItemManager != null)
		{
			jbItemManager.CheckForItemsInCamera(_thisCamera, _cameraRect);
		}

		buttonTakePic.isEnabled = !windowPhotoConfirm.gameObject.activeSelf && !windowSuccessfulSave.gameObject.activeSelf;
	}

	#region Positioning / Rotation

	// Position + Rotate
	private Vector2 touchPos0;
	private Vector2 touchPos1;

	private Camera _thisCamera;
	private Vector3 m_thisCameraEuler;
	private Vector3 m_thisCameraPosition;

	private float perspectiveZoomSpeed = 0.05f;        // The rate of change of the field of view in perspective mode.

	private Vector3 newCameraPos;
	private Vector3 newCameraRot;

	/// <summary>
	/// Acts only while exactly one touch is down. The drag itself is read through the mouse
	/// position and mouse button 0.
	/// </summary>
	private void PositionAndRotate()
	{
		bool hasInput = true;
		hasInput = Input.touchCount == 1;

		if(!hasInput)
			return;

		if(Input.GetMouseButtonDown(0))
		{
			// On press, both points are set to the same spot so that the first drag delta is zero.
			touchPos0 = Input.mousePosition;
			touchPos1 = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0))
		{
			touchPos0 = Input.mousePosition;
			Vector3 t_delta = touchPos0 - touchPos1;

			if(_thisCamera == null)
			{
				return;
			}

			// The field of view is passed through GetPercentage over the zoom range 19 to 60, then
			// clamped to 0.1–1. This scales the drag delta by at most 1 and at least a tenth.
			float factor = _thisCamera.fieldOfView;
			factor = SharedUtils.GetPercentage(factor, 19, 60);
			factor = Mathf.Clamp(factor, 0.1f, 1f);

			float verticalMovement = t_delta.y * Time.deltaTime * factor;
			float horizontalMovement = t_delta.x * Time.deltaTime * factor;

			// Lateral Movement
			Vector3 posToBe = m_thisCameraPosition;
					   
			// Move along the camera and it's right
			float softCap = 0.5f;

			// Offsets build up across drags and are reset only in OnOpen. Clamped to ±0.5, they
			// keep the target within half a unit of the base position along the camera's right and
			// up axes.
			newCameraPos.x += horizontalMovement;
			newCameraPos.y += verticalMovement;

			newCameraPos.x = Mathf.Clamp(newCameraPos.x, -softCap, softCap);
			newCameraPos.y = Mathf.Clamp(newCameraPos.y, -softCap, softCap);

			posToBe += _thisCamera.transform.right * newCameraPos.x;
			posToBe += _thisCamera.transform.up    * newCameraPos.y;

			float t_PosMoveSpeed = 3 * Time.deltaTime;
			// The camera moves at most 3 units per second toward the target; at 60 fps that is
			// 0.05 per frame.
			_thisCamera.transform.position = Vector3.MoveTowards(_thisCamera.transform.position, posToBe, t_PosMoveSpeed);

			// Now Process The Lateral Rotation -
			Vector3 rotToBe = m_thisCameraEuler;
			float camRotLimit = 5f;

			// Drag is scaled by 5 and the result is clamped to ±5 on each axis. The vertical drag
			// is applied with its sign inverted.
			newCameraRot.x -= verticalMovement   * camRotLimit;
			newCameraRot.y += horizontalMovement * camRotLimit;

			newCameraRot.x = Mathf.Clamp(newCameraRot.x, -camRotLimit, camRotLimit);
			newCameraRot.y = Mathf.Clamp(newCameraRot.y, -camRotLimit, camRotLimit);

			// Rots are relative to cameras local space
			rotToBe += _thisCamera.transform.right * newCameraRot.x;
			rotToBe += _thisCamera.transform.up    * newCameraRot.y;

			float t_RotMoveSpeed = 3 * Time.deltaTime;
			Quaternion q_rotToBe = Quaternion.Euler(rotToBe);
			// Turns at most 3 degrees per second toward the target rotation.
			_thisCamera.transform.rotation = Quaternion.RotateTowards(_thisCamera.transform.rotation, q_rotToBe, t_RotMoveSpeed);

			// Reset our variables
			touchPos1 = Input.mousePosition;
		}
	}

	/// <summary>
	/// Works only with exactly two touches. When the fingers spread from 200 to 300 pixels apart,
	/// the difference is -100, so the field of view drops by 5 before being clamped.
	/// </summary>
	private void Zoom()
	{
		if (_thisCamera == null)
		{
			return;
		}

		if (Input.touchCount == 2)
		{
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			// Change the field of view based on the change in distance between the touches.
			_thisCamera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

			// Clamp the field of view to make sure it's between 19 and 60.
			_thisCamera.fieldOfView = Mathf.Clamp(_thisCamera.fieldOfView, 19f, 60f);
		}
	}
	#endregion

	#region Pictures

	/// <summary>
	/// Capture size in pixels, set in OnOpen. It is also the initial size of textures created in
	/// SetupPictureRoll, which LoadImage then resizes to the decoded image.
	/// </summary>
	public static float pictureW;
	public static float pictureH;

	public Texture2D tempPicture;
	public AJPWWindow windowPhotoConfirm;
	public UITexture texturePhotoConfirm;
	public AJPWWindow windowSuccessfulSave;

	/// <summary>
	/// Does nothing unless a capture is pending. When one is, it reads the pixels inside
	/// _cameraRect from the current render target into a new RGB24 texture, starting at 0,0.
	/// </summary>
	public void PostRender()
	{
		if (_pictureInProgress)
		{
			// Draw the texture to the screen
			int width = Mathf.RoundToInt(_cameraRect.width);
			int height = Mathf.RoundToInt(_cameraRect.height);
			TextureFormat format = TextureFormat.RGB24;
			tempPicture = new Texture2D(width, height, format, false, false);
			tempPicture.filterMode = FilterMode.Point;
			tempPicture.ReadPixels(_cameraRect, 0, 0);

			// Scale texture
			if (tempPicture.height > 300)
			{
				TextureScale.Point(tempPicture, 400, 300);
			}

			// The flag is cleared before the confirm step so that input resumes and no second
			// texture is made on the next call.
			_pictureInProgress = false;
			GCR.instance.StartCoroutine(PhotoConfirm());
		}
	}

	/// <summary>
	/// If the item manager is about to show a fact, the window closes and no photo is taken.
	/// Otherwise it broadcasts the camera and rect, reports achievement progress, and starts the
	/// capture.
	/// </summary>
	public void BtnClicked_TakePic()
	{
		if (jbItemManager != null)
		{
			jbItemManager.OnPhotoTaken();

			if (jbItemManager.WillShowFact())
			{
				AJPWWindowManager.CloseWindow("UI_Window_JamCam", true);
				return;
			}
		}

		JamCamMessage msg = new JamCamMessage(_thisCamera, _cameraRect);
		CoreMessageManager.SendMessage<JamCamMessage>("OnJamCamPhoto", msg);

		AchievementXtHandler.RequestAchievementProgress(new string[] { "45493" }, "-1", 1);
		StartCoroutine(PictureRoutine());
	}


	private IEnumerator PictureRoutine()
	{
		// openArea is hidden until the end of the frame and shown again before the flag is set, so
		// the pixels are actually read in a later PostRender.
		SharedUtils.SetActiveUI(openArea.gameObject, false);
		yield return new WaitForEndOfFrame();
		SharedUtils.SetActiveUI(openArea.gameObject, true);

		_pictureInProgress = true;

		OpenFlash();
	}

	public void OpenFlash()
	{
	}

	public void CloseFlash()
	{}

	/// <summary>
	/// Waits for the end of the frame before putting tempPicture on the confirm texture and
	/// queueing the confirm popup.
	/// </summary>
	private IEnumerator PhotoConfirm()
	{
		yield return new WaitForEndOfFrame();
		texturePhotoConfirm.mainTexture = tempPicture;
		AJPWWindowManager.QueuePopup("UI_Window_Confirm_Photo", null, null, null, new string[0]);
	}
	

	private void DestroyTempPicture()
	{
		// The confirm texture drops its reference before tempPicture is destroyed.
		texturePhotoConfirm.mainTexture = null;
		if (tempPicture != null)
		{
			Destroy(tempPicture);
		}

		CoreSharedUtils.ClearAssets(true, true);
	}
	#endregion

	#region Picture Preferences

	// ----------------------------------------------------- 
	// Getters / Setters

	private static bool GetBool(string inName)
	{
		// A stored 0 means true. The default of -1, and any other value, mean false, so a key that
		// was never written reads as false.
		int storedValue = CoreLocalSaveManager.instance.GetInt(inName, -1, true);

		if (storedValue == 0)
			return true;

		return false;
	}

	private static void SetBool(string inName, bool inValue)
	{
		int storedValue = -1;
		if (inValue)
		{
			storedValue = 0;
		}

		// And set out bit
		CoreLocalSaveManager.instance.SetInt(inName, storedValue, true, true);
	}

	// -----------------------------------------------------
	// Prefs and Variables

	private static void InitPictures()
	{
		// Sizing happens only while the array is empty, so the slot count is fixed at the first
		// call. pictureRoll is reallocated whenever its length differs, which drops the references
		// it held.
		if (picturesSaved.Length == 0)
		{
			picturesSaved = new bool[UI_Window_PhotoAlbum.photosPerPage * UI_Window_PhotoAlbum.albumPages];
		}

		if (pictureRoll.Length != UI_Window_JamCam.picturesSaved.Length)
		{
			pictureRoll = new Texture2D[UI_Window_JamCam.picturesSaved.Length];
		}
	}

	/// <summary>
	/// Overwrites every slot flag with the value saved under pictureName plus the slot index.
	/// </summary>
	private static void GetPicturePrefs ()
	{
		string pictureNameRandom = pictureName;
		for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; i++)
		{
			string pictureNameToCheck = pictureNameRandom + i.ToString();
			bool hasAccess = GetBool(pictureNameToCheck);

			if (UI_Window_JamCam.picturesSaved[i] != hasAccess)
			{
				UI_Window_JamCam.picturesSaved[i] = hasAccess;
			}
		}
	}

	// Get those pictures / textures
	private static void SetupPictureRoll(bool inLoadPicture = true)
	{
		// Empty slots get null. A slot flagged as saved but with missing or zero-length data is
		// cleared in memory only, because its stored flag is not rewritten. A slot with data is
		// decoded only when inLoadPicture is true.
		for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; i++)
		{
			if (!picturesSaved[i])
			{
				pictureRoll[i] = null;
			}
			else
			{
				string pictureNameToLoad = pictureName + i.ToString();
				byte[] data = SharedUtils.Load(pictureNameToLoad);
				if (data != null && data.Length > 0)
				{
					if (inLoadPicture)
					{
						int width = Mathf.RoundToInt(UI_Window_JamCam.pictureW);
						int height = Mathf.RoundToInt(UI_Window_JamCam.pictureH);
						// A slot that already holds a texture is loaded into it again, as the album's tiles
						// show that same texture.
						Texture2D savedTexture = pictureRoll[i] != null ? pictureRoll[i] : new Texture2D(width, height, TextureFormat.RGB24, false);
						if (savedTexture.LoadImage(data))
						{
							pictureRoll[i] = savedTexture;
						}
					}
				}
				else
				{
					picturesSaved[i] = false;
					pictureRoll[i] = null;
				}
			}

		}
	}
	#endregion

	#region Public Picture Methods for Photo Album

	// Works for singles or multiples
	public static void DeletePhotos(List<int> inIndexes)
	{
		// Flags are refreshed first. Each listed index then has its flag cleared in memory and in
		// save, and its texture reference set to null. Indexes outside the slot range match
		// nothing, and duplicates repeat the same writes. Everything is reloaded afterward.
		InitPictures();
		GetPicturePrefs();

		for (int i = 0; i < picturesSaved.Length; ++i)
		{
			for (int j = 0; j < inIndexes.Count; ++j)
			{
				if (inIndexes[j] == i)
				{
					picturesSaved[i] = false;
					pictureRoll[i] = null;
					SetBool(pictureName + i, false);
				}
			}
		}

		GetPicturePrefs();
		SetupPictureRoll();
	}

	public static void LoadPhotos(bool inLoadPicture = true)
	{
		// InitPictures must run first, because the other two steps index both arrays by
		// picturesSaved.Length.
		InitPictures();
		GetPicturePrefs();
		SetupPictureRoll(inLoadPicture);
	}

	public static void RefreshPhotos()
	{
		LoadPhotos();
	}

	// ------------------------------------- // 
	// Used by Save Button to determine if we should take the photo or say Photo Album is full
	// ------------------------------------- //
	public void BtnClicked_SavePhoto()
	{
		// When no slot is free, a yes/no popup is shown instead of saving.
		if (canSavePhoto)
		{
			SavePhoto();
		}
		else
		{
			string albumFull = LocalizationChartData.GetString("17947");
			string title = LocalizationChartData.GetString("28577");
			string ok = LocalizationChartData.GetString("2551");
			string cancel = LocalizationChartData.GetString("2550");
			AJPWWindowManager.ShowPopupNowYesNo(title, albumFull, AlbumFullResponse, cancel, ok);
		}
	}

	private void AlbumFullResponse(string response)
	{
		// Only "btn_yes" opens the album in delete mode. Any other response cancels and discards
		// the pending picture.
		if (response == "btn_yes")
		{
			GCR.instance.StartCoroutine(GoToAlbum(true));
		}
		else
		{
			BtnClicked_Cancel();
		}
	}

	private const string s_analyticsClickSaveYes = "17470";
	
	/// <summary>
	/// Reloads the slots and picks the first free one. It writes the PNG and sets the slot's flag,
	/// discards the pending picture, reloads the roll with textures, and shows the success popup.
	/// The save analytics event is sent with value 1 even when no slot was found.
	/// </summary>
	private void SavePhoto()
	{
		LoadPhotos();

		int availablePhotoIndex = -1;

		for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; ++i)
		{
			if (!UI_Window_JamCam.picturesSaved[i])
			{
				availablePhotoIndex = i;
				break;
			}
		}

		if (availablePhotoIndex != -1)
		{
			// The PNG is stored under the same key as the slot flag, for example "42_JamCam0" for
			// slot 0 of user 42.
			if (SharedUtils.Save(pictureName + availablePhotoIndex, tempPicture.EncodeToPNG()))
			{
			}

			SetBool(pictureName + availablePhotoIndex, true);
			DestroyTempPicture();
			RefreshPhotos();
			ShowSuccessfulSavePopup();
		}

		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			AnalyticsDef avDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID(s_analyticsClickSaveYes, true);
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(avDef, string.Empty, string.Empty, 1);
		}
	}

	/// <summary>
	/// Discards the pending picture, closes the confirm popup, and sends the same analytics event
	/// with value 0.
	/// </summary>
	public void BtnClicked_Cancel()
	{
		DestroyTempPicture();
		windowPhotoConfirm.Close();

		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			AnalyticsDef avDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID(s_analyticsClickSaveYes, true);
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(avDef, string.Empty, string.Empty, 0);
		}
	}

	public void ShowSuccessfulSavePopup()
	{
		windowSuccessfulSave.Open(false);
		windowPhotoConfirm.Close();
	}

	public void BtnClicked_GotoAlbum()
	{
		GCR.instance.StartCoroutine(GoToAlbum());
	}

	/// <summary>
	/// Polls once per frame until the window manager returns the album. Coming from the shutter
	/// flow, it keeps the roll textures and closes this window. Coming from the album-full popup,
	/// it waits for the album to open, starts its delete flow, and listens for the album closing.
	/// </summary>
	private IEnumerator GoToAlbum(bool fromPhotoConfirm = false)
	{
		AJPWWindowManager.OpenWindow<UI_Window_PhotoAlbum>("UI_Window_PhotoAlbum", null);

		// Wait for the Photo Album to spawn
		UI_Window_PhotoAlbum aWindow = null;
		while (aWindow == null)
		{
			aWindow = AJPWWindowManager.GetWindow("UI_Window_PhotoAlbum") as UI_Window_PhotoAlbum;
			yield return null;
		}

		if (!fromPhotoConfirm)
		{
			_destroyPicturesOnClose = false;
			windowSuccessfulSave.Close();
			AJPWWindowManager.CloseWindow("UI_Window_JamCam", true);
		}
		else
		{
			while (!aWindow.IsOpen)
			{
				yield return null;
			}

			aWindow.closeOnDeleteOrCancel = true;
			aWindow.BtnClicked_DeletePhotos();
			aWindow.OnCloseCompleteEvent.AddListener(OnPhotoAlbumClosed);
		}
	}

	private void OnPhotoAlbumClosed(AJPWWindow window)
	{
		// Removing the listener makes it run once. canSavePhoto re-reads save, so if the user
		// freed a slot the pending picture is saved; otherwise it is discarded.
		window.OnCloseCompleteEvent.RemoveListener(OnPhotoAlbumClosed);
		
		if(canSavePhoto)
			BtnClicked_SavePhoto();
		else
			BtnClicked_Cancel();
	}
	#endregion

	// ------------------------------
	public GameObject groupLoading;
	public UIButton buttonTakePic;
	// ------------------------------
	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}
}
