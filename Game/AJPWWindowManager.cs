/*
 * Keeps a name-keyed registry of UI windows and opens, closes and toggles them, loading any window
 * not yet in the scene from an asset bundle. It also runs popups one at a time through a queue.
 * Init starts DownloadGlobals, which fires off parallel loads of atlases and fonts and registers
 * the windows already under "/UI Root". FinishCoroutine waits for those loads to drain, swaps in
 * high-quality atlases on capable devices, then loads the shared prefabs one by one. QueuePopup
 * shows a popup at once or queues it; OnPopupClosed shows the next queued popup once the
 * open-popup count returns to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.AJP;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Window Manager.
/// 
/// This class provides methods for opening, closing, and toggling windows.
/// </summary>
public class AJPWWindowManager : SingletonManagerBase<AJPWWindowManager>
{
    //
    // Public Properties
    //
    public GameObject inventoryItemPrefab
    {
        get { return _inventoryItemPrefab; }
    }

    public GameObject uiActorPrefab
    {
        get { return _uiActorPrefab; }
    }

    public GameObject uiActorSpinArrowPrefab
    {
        get { return _uiActorSpinArrowPrefab; }
    }

    public GameObject uiActorLoadingPrefab
    {
        get { return _uiActorLoadingPrefab; }
    }

    public GameObject uiBtnIAPPrefab
    {
        get { return _uiBtnIAPPrefab; }
    }

    public GameObject uiBtnEnterStorePrefab
    {
        get { return _uiBtnEnterStorePrefab; }
    }

    /// <summary>
    /// Backing fields for the prefab properties above; they stay null until FinishCoroutine's
    /// sequential loads assign them.
    /// </summary>
    private GameObject _inventoryItemPrefab;
    private GameObject _uiActorPrefab;
    private GameObject _uiActorSpinArrowPrefab;
    private GameObject _uiActorLoadingPrefab;
    private GameObject _uiBtnIAPPrefab;
    private GameObject _uiBtnEnterStorePrefab;

    //
    // Private Variables
    //
    private List<string> _openingWindows = new List<string>();
    /// <summary>
    /// Registry keyed by the window GameObject's name, so two windows with the same name share one
    /// slot and the later AddWindow wins.
    /// </summary>
    private Dictionary<string, AJPWWindow> mWindows = new Dictionary<string, AJPWWindow>();
    /// <summary>
    /// Popups waiting because another popup is current or a popup window is still downloading;
    /// OnPopupClosed dequeues them in FIFO order.
    /// </summary>
    private Queue<QueuedPopup> mQueuedPopups = new Queue<QueuedPopup>();
    /// <summary>
    /// WindowClosed increments this and then resets it whenever it reaches 1, so it reads 0 after
    /// every call.
    /// </summary>
    int _windowCloseCount;
    /// <summary>
    /// Incremented by ShowPopup for each popup it opens and decremented by OnPopupClosed; the queue
    /// only advances when it drops back to 0.
    /// </summary>
    int _currentOpenPopupCount;

    /// <summary>
    /// Filled by DownloadGlobal callbacks and read in FinishCoroutine; the two HQ fields are only
    /// loaded on high-quality devices using updated bundles.
    /// </summary>
    private GameObject _globalAtlasRef;
    private GameObject _globalAtlasHQ;
    private GameObject _sharedAtlasRef;
    private GameObject _sharedAtlasHQ;
    /// <summary>
    /// Paths of global downloads in flight; FinishCoroutine polls this until it is empty.
    /// List.Remove takes out one matching entry per finished download, so the count reaches zero
    /// once every started download has completed.
    /// </summary>
    List<string> _downloadingGlobalPathList = new List<string>();
    //
    // Public Properties
    //
    public AJPWWindow CurrentPopup { get; protected set; }
    public bool DebugVerbose { get; set; }
    /// <summary>
    /// Set while a popup window is being loaded from a bundle; while it is non-empty, QueuePopup
    /// queues instead of showing.
    /// </summary>
    public string DownloadingPopupId { get; protected set; }
    //
    // Public Methods
    //

    // !WARNING!: This is used for downloading global UI resources.
    // Please ensure that each entrypath used is unique to other Global Resource entrypaths
    IEnumerator DownloadGlobal<T>(string inPath, Action<T> inResultCallback = null) where T : UnityEngine.Object
    {
        // StartCoroutine runs this up to the first yield at once, so the path is registered before
        // DownloadGlobals returns and FinishCoroutine cannot see an empty list too early.
        _downloadingGlobalPathList.Add(inPath);

        // Stays default (null) if the loader never invokes its callback, and that null is what
        // inResultCallback receives.
        T loadedObject = default(T);
        yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<T>(
                inPath,
                (T loadedAsset) => {
                    loadedObject = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );

        if (inResultCallback != null)
        {
            inResultCallback(loadedObject);
        }

        // Removed only after the result callback, so the atlas field is already assigned by the
        // time FinishCoroutine sees the list empty.
        _downloadingGlobalPathList.Remove(inPath);
    }

    public IEnumerator DownloadGlobals()
    {
		// Each load below is started without being awaited, so they all run in parallel; their
		// completion is tracked only through _downloadingGlobalPathList.
		string path = "";
		path = "UI/Global_Atlas_HUD_Reference";
		GCR.instance.StartCoroutine(DownloadGlobal<GameObject>(path, (GameObject result) => { _globalAtlasRef = result; }));

		path = "UI/Global_Atlas_HUD_HQ";
        // This quality and bundle-mode condition must match the one in FinishCoroutine, which
        // dereferences _globalAtlasHQ and _sharedAtlasHQ under the same test.
        if (CorePlatformManager.DeviceQuality >= AssetQualityLevel.High && GlobalSettingsManager.instance.bundleMode == ASBundleMode.UseUpdatedBundles)
		{
			GCR.instance.StartCoroutine(DownloadGlobal<GameObject>(path, (GameObject result) => { _globalAtlasHQ = result; }));
		}

		path = "UI/Global_Atlas_Shared_Reference";
		GCR.instance.StartCoroutine(DownloadGlobal<GameObject>(path, (GameObject result) => { _sharedAtlasRef = result; }));

		path = "UI/Global_Atlas_Shared_HQ";
        if (CorePlatformManager.DeviceQuality >= AssetQualityLevel.High && GlobalSettingsManager.instance.bundleMode == ASBundleMode.UseUpdatedBundles)
		{
			GCR.instance.StartCoroutine(DownloadGlobal<GameObject>(path, (GameObject result) => { _sharedAtlasHQ = result; }));
		}

		path = "UI/Global_Shared_Logo_LQ";
		// No callback, so this loads the asset through the bundle manager without keeping a
		// reference here.
		GCR.instance.StartCoroutine(DownloadGlobal<Texture>(path));

		path = "UI/Global_Font_1";
		GCR.instance.StartCoroutine(DownloadGlobal<Font>(path));

		path = "UI/Global_Font_2";
		GCR.instance.StartCoroutine(DownloadGlobal<Font>(path));

        path = "UI/Global_Font_2_backup";
        GCR.instance.StartCoroutine( DownloadGlobal<Font>( path ) );

		path = "UI/Global_Font_3";
		GCR.instance.StartCoroutine(DownloadGlobal<Font>(path));

        //Setup all windows which are to be opened only on this scene
		GameObject uiRoot = GameObject.Find("/UI Root");
		// A path starting with "/" makes GameObject.Find match only a root-level object named "UI
		// Root"; without it, no scene windows are registered.
		if (uiRoot)
		{
			// Passing true includes inactive children, so disabled windows are registered as well.
			AJPWWindow[] windows = uiRoot.GetComponentsInChildren<AJPWWindow>(true);
			foreach (AJPWWindow window in windows)
			{
				// OpenOnStart windows are activated before they are registered; the others stay in
				// whatever active state they had.
				if (window.OpenOnStart)
				{
					window.gameObject.SetActiveUI(true);
				}

				AddWindow(window);
			}
		}

        // There is no wait in this coroutine; the whole body runs in its first step, and
        // completion of the downloads is awaited only by FinishCoroutine.
        yield break;
    }

    public override void Init()
    {
        GCR.instance.StartCoroutine(DownloadGlobals());
		
        // Handles "PopupAndResetCore" messages by replacing any pending popups with a single OK
        // popup.
        CoreMessageManager.AddListener<PopupAndCallbackMessage>("PopupAndResetCore", OnPopupAndCallback);
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        UI_Popup_Gift.ClearGiftQueue();
    }

    private void OnPopupAndCallback(PopupAndCallbackMessage inMessage)
    {
        // Clearing comes first, so if CurrentPopup is still set after its close request, the OK
        // popup goes into the now-empty queue and is the next one shown when OnPopupClosed runs.
        ClearPopupQueue();
        QueuePopupOK(inMessage.message, inMessage.title, inMessage.callback);
    }

	public override bool HasFinishCoroutine()
	{
		return true;
	}

	public override IEnumerator FinishCoroutine()
	{
        // Yields one frame at a time until every DownloadGlobal started by DownloadGlobals has
        // removed its path.
        while (_downloadingGlobalPathList.Count > 0)
        {
            yield return null;
        }
		
        // For each NGUI reference atlas, any old replacement has its material cleared and is
        // detached, then the HQ atlas becomes the replacement, so sprites on the reference atlas
        // draw from the HQ one.
        if (CorePlatformManager.DeviceQuality >= AssetQualityLevel.High && GlobalSettingsManager.instance.bundleMode == ASBundleMode.UseUpdatedBundles)
		{
			UIAtlas atlas = _globalAtlasRef.GetComponent<UIAtlas>();
			if (atlas.replacement != null)
			{
				atlas.replacement.spriteMaterial = null;
				atlas.replacement = null;
			}

			atlas.replacement = _globalAtlasHQ.GetComponent<UIAtlas>();


			atlas = _sharedAtlasRef.GetComponent<UIAtlas>();
			if (atlas.replacement != null)
			{
				atlas.replacement.spriteMaterial = null;
				atlas.replacement = null;
			}

			atlas.replacement = _sharedAtlasHQ.GetComponent<UIAtlas>();
			// Runs once, after both atlas swaps.
			CoreSharedUtils.ClearAssets(false, true);
		}

		// Unlike the global downloads, each prefab load here is awaited before the next starts, so
		// the properties are filled in this order and all are set when the coroutine ends.
		string path = "";
		path = "UI/Windows/UI_Inventory_Item";
		yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                path,
                (GameObject loadedAsset) => {
                    _inventoryItemPrefab = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );

		path = "UI/Windows/UI_Actor_Loading";
        yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                path,
                (GameObject loadedAsset) => {
                    _uiActorLoadingPrefab = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );

		path = "UI/Windows/UI_Actor";
        yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                path,
                (GameObject loadedAsset) => {
                    _uiActorPrefab = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );

		path = "UI/Actor_SpinArrow";
        yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                path,
                (GameObject loadedAsset) => {
                    _uiActorSpinArrowPrefab = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );
        
        path = "UI/Windows/UI_Btn_IAP";
        yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                path,
                (GameObject loadedAsset) => {
                    _uiBtnIAPPrefab = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );

        path = "UI/Windows/UI_Btn_EnterStore";
        yield return GCR.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                path,
                (GameObject loadedAsset) => {
                    _uiBtnEnterStorePrefab = loadedAsset;
                },
                bundleLoadType: BundleLoadType.GlobalAsset,
                bundleQueue: BundleQueue.HighPriority
            )
        );

        yield break;
    }

	/// <summary>
	/// Does nothing without an instance; otherwise the counter is bumped and then reset to 0.
	/// </summary>
	public static void WindowClosed()
	{
		if (instance == null)
		{
			return;
		}

		instance._windowCloseCount++;
		if (instance._windowCloseCount >= 1)
		{
			instance._windowCloseCount = 0;
		}
	}
	
    #region Window Management

    public IEnumerable<AJPWWindow> Windows
    {
        // Returns the dictionary's live value collection, so enumerating it while windows are
        // added or removed throws.
        get { return mWindows.Values; }
    }


    public static void AddWindow(AJPWWindow window)
    {
        if (instance == null)
        {
			return;
        }

        // The indexer overwrites any entry with the same name instead of throwing, unlike
        // Dictionary.Add.
        instance.mWindows[window.name] = window;
    }

    public static void RemoveWindow(AJPWWindow window)
    {
        RemoveWindow(window.name);
    }

    public static void RemoveWindow(string id)
    {
        if (instance == null)
        {
			return;
        }

        // Removing an id that is not present is a no-op.
        instance.mWindows.Remove(id);
    }

    public static AJPWWindow GetWindow(string id)
    {
        return GetWindow<AJPWWindow>(id);
    }

    public static T GetWindow<T>(string id) where T : AJPWWindow
    {
        if (instance == null)
        {
            return null;
        }

        AJPWWindow window;
        // TryGetValue leaves window null on a miss; the "as T" cast also yields null when the
        // registered window is not a T.
        instance.mWindows.TryGetValue(id, out window);
        return window as T;
    }

    /// <summary>
    /// Opens the window "UI_MyWindow".
    /// </summary>
    /// <returns>The opened window.</returns>
    public static T OpenWindow<T>(string id, Action<T> inResultCallback = null) where T : AJPWWindow
    {
        // Stop the avatar from walking when we open a window.
        if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null &&
            Avatar_Local.instance.Mover.State != ActorMoverState.WorldEnterTransition)
        {
            Avatar_Local.instance.Mover.NavigateStop();
        }

        // On a hit, the window is opened unless it is already open or opening, and the callback
        // runs synchronously. On a miss, the window is loaded by a coroutine, this method returns
        // null, and the callback runs later.
        AJPWWindow window = GetWindow<T>(id);

        if (window)
        {
            if (!window.IsOpenOrOpening)
            {
                window.Open();
            }

            if (inResultCallback != null)
            {
                inResultCallback(window as T);
            }
        }
        else
        {
            GCR.instance.StartCoroutine(OpenBundledWindow<T>(id, inResultCallback));
        }

        return window as T;
    }


   public static IEnumerator OpenBundledWindow(string inWindowName, Action<AJPWWindow> inResultCallback = null)
	{
		// Waits for any core loading to finish before handing off to the generic version.
		while (CoreLoadingManager.IsLoading)
		{
			yield return null;
		}
		
		yield return GCR.instance.StartCoroutine(OpenBundledWindow<AJPWWindow>(inWindowName, inResultCallback));
	}

	
	static IEnumerator OpenBundledWindow<T>(string inWindowName, Action<T> inResultCallback = null) where T : AJPWWindow
	{
		if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null && Avatar_Local.instance.Mover.State != ActorMoverState.WorldEnterTransition)
		{
			Avatar_Local.instance.Mover.NavigateStop(); //stop the avatar from walking when we open a window
		}
		
		while (CoreLoadingManager.IsLoading)
		{
			yield return null;
		}

		// A second request for a window that is already being opened ends here, and its callback
		// is never invoked.
		if (instance._openingWindows.Contains(inWindowName))
		{
			yield break;
		}

		instance._openingWindows.Add(inWindowName);
		
		// Open input blocker
		T blockerWindow = GetWindow<T>("UI_Window_InputBlocker");
		// The blocker is looked up as T, so when it is not a T this yields null and no input is
		// blocked during the load.
		if (blockerWindow != null && !blockerWindow.IsOpen && !blockerWindow.IsOpening)
		{
			blockerWindow.Open(true);
		}
		
		T window = GetWindow<T>(inWindowName);
		// Only windows not yet registered are loaded; LoadBundledWindow registers the new window
		// before its callback assigns it here.
		if (window == null)
		{
			yield return GCR.instance.StartCoroutine(LoadBundledWindow<T>(inWindowName, (T loadedWindow) => {
				window = loadedWindow;
			}));
		}
		
		if (window != null)
		{
			window.gameObject.SetActiveUI(true);
			// Marks the window to open on start and to be destroyed when closed.
			window.OpenOnStart = true;
			window.DestroyOnClose = true;

			// The caller's setup comes before the window opens, as it does for a window that opens on start.
			if (inResultCallback != null)
			{
				inResultCallback(window);
			}

			// Open is only called here once the window is managed-started and can open.
			if (window.IsManagedStarted && window.CanOpen)
			{
				window.Open();
			}
		}

		// Close input blocker
		if (blockerWindow != null)
		{
			// The blocker is closed whenever it exists, even if it was already open before this
			// call.
			blockerWindow.Close(true, false);
		}

		// Clears the in-flight mark, so a later request for the same window can proceed.
		if (instance._openingWindows.Contains(inWindowName))
		{
			instance._openingWindows.Remove(inWindowName);
		}
	}

	public static IEnumerator LoadBundledWindow(string inWindowName, Action<AJPWWindow> inResultCallback = null)
	{
		yield return GCR.instance.StartCoroutine(LoadBundledWindow<AJPWWindow>(inWindowName, inResultCallback));
	}
	
	public static IEnumerator LoadBundledWindow<T>(string inWindowName, Action<T> inResultCallback = null) where T : AJPWWindow
	{
		GameObject cWindowObj = null;
		T cWindowComponent = null;

        // Without a Core instance nothing is loaded and the callback is not invoked.
        if (CoreBase<Core>.instance == null) yield break;

		yield return CoreBase<Core>.instance.StartCoroutine(
            BundleManager.instance.LoadBundledAsset<GameObject>(
                entryPath: "UI/Windows/" + inWindowName,
                inResultCallback: 
                    (GameObject loadedAsset) => { cWindowObj = loadedAsset; },
                bundleLoadType: BundleLoadType.InstantiateAsset,
                bundleQueue: BundleQueue.UI
            )
        );

		if (cWindowObj != null)
		{
			// Renaming to the requested id makes the registry key, which AddWindow takes from the
			// name, match the name callers look up, whatever name the loader gave the object.
			cWindowObj.name = inWindowName;
			
			cWindowComponent = cWindowObj.GetComponent<T>();
			if (cWindowComponent == null)
			{
				// When the loaded object has no T component, WindowClassMap is asked to attach
				// one; if that also fails, the coroutine ends without calling back.
				cWindowComponent = WindowClassMap.AddWindowClass<T>(cWindowObj);
			}
			if (cWindowComponent == null)
			{
				yield break;
			}

			string stackType = "Windows";
			string cameraWindowPath = "UI Root/Camera/";
			// Picks the parent path from the stack type. For example, Popup gives "UI
			// Root/CameraPopups/Popups", HUD gives "UI Root/Camera/Non-Windows", and Window or any
			// unlisted type gives "UI Root/Camera/Windows".
			switch (cWindowComponent.stackType)
			{
				case AJPWWindow.StackType.Window:
					stackType = "Windows";
					break;
				
				case AJPWWindow.StackType.Popup:
					stackType = "Popups";
					cameraWindowPath = "UI Root/CameraPopups/";
					break;
				
				case AJPWWindow.StackType.HUD:
					stackType = "Non-Windows";
					break;
				
				case AJPWWindow.StackType.Keyboard:
					stackType = "Keyboard";
					break;
			}

			GameObject cParentStack = GameObject.Find(cameraWindowPath + stackType);
			if (cParentStack)
			{
				UIWindowStack cStackComponent = cParentStack.GetComponent<UIWindowStack>();
				// With a UIWindowStack on the parent, the window is handed to that stack.
				// Otherwise it is reparented directly, keeping local coordinates and forcing unit
				// scale.
				if (cStackComponent)
				{
					cWindowComponent.WindowStack = cStackComponent;
				}
				else
				{
					cWindowComponent.transform.SetParent(cParentStack.transform, false);
					cWindowComponent.transform.localScale = Vector3.one;
				}
			}
			
			AddWindow(cWindowComponent);
			// GetComponentsInChildren includes the root window, which the null check skips because
			// it was just added. Nested windows are registered under their own names unless that
			// name is already taken.
			AJPWWindow[] appWindows = cWindowComponent.GetComponentsInChildren<AJPWWindow>(true);
			foreach (AJPWWindow cAppWindow in appWindows) {
				if (GetWindow<AJPWWindow>(cAppWindow.name) == null) {
					AddWindow(cAppWindow);
				}
            }
		}
		else if (inResultCallback != null)
		{
			inResultCallback(null);
		}

		// ShowPopup's download callback acts only when this value is a UIPopup.
		if (inResultCallback != null)
		{
			inResultCallback(cWindowComponent);
		}
	}

    /// <summary>
    /// Closes the specified window.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="inAnimate"></param>
    public static void CloseWindow(string id, bool animating = true)
    {
        // animating=true calls Close(false, true) and animating=false calls Close(true, false); an
        // unregistered id does nothing.
        var window = GetWindow(id);

        if (window)
        {
            window.Close(!animating, animating);
        }
    }

    /// <summary>
    /// Closes all opened windows.
    /// </summary>
    /// <param name="windowsOnly">If set to <c>true</c> close windows only.</param>
    public static void CloseAll(bool windowsOnly = true, AJPWWindow inExceptionWindow = null)
    {
        if (instance == null || instance.mWindows == null)
        {
            return;
        }

        AJPWWindow cHudWindow = GetWindow("UI_HUD");

		// Iterating over a copy keeps the loop valid even if a Close call adds or removes registry
		// entries.
		Dictionary<string, AJPWWindow> windows = new Dictionary<string, AJPWWindow>(instance.mWindows);
		if (windows == null)
		{
			return;
		}

		foreach (AJPWWindow window in windows.Values)
		{
			if (window == null)
			{
				continue;
			}
			
            // Only closable windows are closed. Window-type stacks always qualify, other stack
            // types only when windowsOnly is false, and the exception window and "UI_HUD" are
            // never closed here.
            if (window.CanClose)
            {
                if (window.stackType == AJPWWindow.StackType.Window)
                {
                    if (window != inExceptionWindow && window != cHudWindow)
                    {
                        window.Close();
                    }
                }
                else if (!windowsOnly)
                {
                    if (window != inExceptionWindow && window != cHudWindow)
                    {
                        window.Close();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Toggles the specified window.
    /// </summary>
    /// <param name="id">Window id.</param>
    public static AJPWWindow ToggleWindow(string id)
    {
        var window = GetWindow(id);

        if (window)
        {
            // CanOpen decides the direction: a window that can open is opened, any other
            // registered window is closed. An unregistered id returns null without loading
            // anything.
            if (window.CanOpen)
            {
                window.Open();
            }
            else
            {
                window.Close();
            }
        }

        return window;
    }

    #endregion


    #region Popup

    public static void ClearPopupQueue()
    {
        if (instance == null)
        {
			return;
        }

        // The queue is emptied before the close, so the OnPopupClosed triggered by it finds
        // nothing to show next.
        instance.mQueuedPopups.Clear();
        if (instance.CurrentPopup && instance.CurrentPopup.CanClose)
        {
            instance.CurrentPopup.Close();
        }
    }

    public static IEnumerator KillAllGameInvites()
    {
        // Rebuilds the queue without game-invite entries, keeping the other popups in their
        // original order.
        Queue<QueuedPopup> tempQueue = new Queue<QueuedPopup>();
        while (instance.mQueuedPopups.Count > 0)
        {
            //copy the queue into tempQueue, until it hits the one to clear
            QueuedPopup originalPopup = instance.mQueuedPopups.Dequeue();
            if (originalPopup.windowId != "UI_Popup_GameInvite")
            {
                tempQueue.Enqueue(originalPopup);
            }
        }

        //set back original queue back but with the removed part
        instance.mQueuedPopups = tempQueue;

        //wait a bit then hit close, to give other popups in queue time to open...
        for (int i = 0; i < 100; i++)
        {
            //if its already open, go ahead close it...
            UI_Popup_GameInvite openInvite = GetWindow<UI_Popup_GameInvite>("UI_Popup_GameInvite");
            // Repeated once per frame for 100 frames, so an invite that a popup further up the
            // queue opens during that time is also closed without animation.
            if (openInvite)
            {
                openInvite.Close(true, false);
            }

            yield return null;
        }
    }

    public static bool IsInPopupQueue(string inWindowId)
    {
        // Linear scan of the pending queue; the currently shown popup is not part of it.
        foreach (QueuedPopup queuedPopup in instance.mQueuedPopups)
        {
            if (queuedPopup.windowId == inWindowId)
                return true;
        }
        return false;
    }

    public static QueuedPopup QueuePopupReoccurringSubscription(string message = "", string title = "", Action<string> callback = null, string okButtonText = null)
    {
        if (okButtonText == null)
        {
            return QueuePopup("UI_Popup_ReoccurringSubscription", title, message, callback);
        }
        else
        {
            return QueuePopup("UI_Popup_ReoccurringSubscription", title, message, callback, okButtonText);
        }
    }

    public static QueuedPopup QueuePopupOK(string message = "", string title = "", Action<string> callback = null, string okButtonText = null)
    {
        if (okButtonText == null)
        {
            return QueuePopup("UI_Popup_OK", title, message, callback);
        }
        else
        {
            return QueuePopup("UI_Popup_OK", title, message, callback, okButtonText);
        }
    }

    public static QueuedPopup QueuePopupMessage(string message = "", string title = "", Action<string> callback = null, string okButtonText = null)
    {
        return okButtonText == null ? QueuePopup("UI_Popup_Message", title, message, callback) : QueuePopup("UI_Popup_Message", title, message, callback, okButtonText);
    }

    public static QueuedPopup QueuePopupYesNo(string message = null, string title = null, Action<string> callback = null, string yesButtonText = null, string noButtonText = null)
    {
        string id = "UI_Popup_YesNo";
        // Messages longer than 70 characters use the large variant; for example, a 71-character
        // message picks "UI_Popup_YesNo_Large", and a null message keeps the normal one.
        if (message != null && message.Length > 70)
        {
            id = "UI_Popup_YesNo_Large";
        }

        // Button labels are passed only if at least one is given; if just one is non-null, the
        // other goes into the array as null.
        if (yesButtonText == null && noButtonText == null)
        {
            return QueuePopup(id, title, message, callback);
        }
        else
        {
            return QueuePopup(id, title, message, callback, yesButtonText, noButtonText);
        }
    }

    public static QueuedPopup QueuePopupSendAnim(string message = null, string title = null, Action<string> callback = null, string yesButtonText = null, string noButtonText = null, string type = null)
    {
        if (UI_HUD.instance != null)
        {
            // Switches the HUD into its loading state before the popup is queued.
            UI_HUD.instance.Loading(true);
        }

        if (yesButtonText == null && noButtonText == null)
        {
            return QueuePopup("UI_Popup_SendAnim", title, message, callback);
        }
        else
        {
            return QueuePopup("UI_Popup_SendAnim", title, message, callback, yesButtonText, noButtonText);
        }
    }

    public static QueuedPopup QueuePopupAcceptedBuddyRequest(string message = null, string title = null, Action<string> callback = null, string yesButtonText = null, string noButtonText = null)
    {
        if (yesButtonText == null && noButtonText == null)
        {
            return QueuePopup("UI_Popup_BuddyRequestAccepted", title, message, callback);
        }
        else
        {
            return QueuePopup("UI_Popup_BuddyRequestAccepted", title, message, callback, yesButtonText, noButtonText);
        }
    }

    public static QueuedPopup QueuePopupNeedSapphires(string message = null, string title = null, Action<string> callback = null, string yesButtonText = null, string noButtonText = null)
    {
        return QueuePopup("UI_Popup_NeedSapphires", title, message);
    }

    public static QueuedPopup QueuePopupNeedTickets(string message = null, string title = null, Action<string> callback = null, string yesButtonText = null, string noButtonText = null)
    {
        return QueuePopup("UI_Popup_NeedTickets", title, message);
    }

    public static QueuedPopup QueuePopupNeedGems(string message = null, string title = null)
    {
        return QueuePopup("UI_Popup_NeedGems", title, message);
    }

    public static QueuedPopup QueuePopupCodeRedemptionMoreGifts(string title = null, string message = null, Action<string> callback = null)
    {
        return QueuePopup("UI_Popup_CodeRedemptionMoreGifts", title, message, callback);
    }

    public static QueuedPopup QueuePopup(string id, string title = null, string message = null, Action<string> callback = null, params string[] buttons)
    {
        bool giftWindowIsOpen = false;

        QueuedPopup qp = new QueuedPopup();
        qp.windowId = id;
        qp.title = title;
        qp.message = message;
        // The buttons are copied into a new array, so changes to the caller's array after this
        // call do not reach the queued popup.
        qp.buttons = new string[buttons.Length];
        qp.onClosed = callback;
        buttons.CopyTo(qp.buttons, 0);

        // giftWindowIsOpen is false here, so the choice rests on whether a popup is current or a
        // popup window is downloading; in either case the popup waits in the queue.
        if (instance.CurrentPopup || !String.IsNullOrEmpty(instance.DownloadingPopupId) || giftWindowIsOpen)
        {
            instance.mQueuedPopups.Enqueue(qp);
            return qp;
        }

        // ShowPopup returns null for windows that are not UIPopups, so qp.window can be null even
        // when a window was opened.
        qp.window = ShowPopup(qp);

        return qp;
    }


    static void OnPopupClosed(AJPWWindow window)
    {
        if (window == null)
        {
            Dbg.Report("Window is NULL!");
        }
        if (window != null)
        {
            // Unsubscribing keeps a reused popup window from decrementing the count again on its
            // next close.
            window.OnCloseCompleteEvent.RemoveListener(OnPopupClosed);
        }
        if (instance == null)
        {
            return;
        }

        // The next queued popup is shown only once every popup opened by ShowPopup has closed; if
        // the queue is empty, CurrentPopup is cleared, so new popups show at once.
        instance._currentOpenPopupCount--;

        if (instance._currentOpenPopupCount == 0)
        {
            if (instance.mQueuedPopups.Count > 0)
            {
                QueuedPopup qp = instance.mQueuedPopups.Dequeue();
                // CurrentPopup stays set during the 0.1-second wait, so popups queued in that gap
                // line up behind this one instead of opening over it.
                GCR.instance.StartCoroutine(WaitThenPopup(qp));
            }
            else
            {
                instance.CurrentPopup = null;
            }
        }
    }

    static IEnumerator WaitThenPopup(QueuedPopup inPopup)
    {
        yield return new WaitForSeconds(0.1f);
        ShowPopup(inPopup);
    }

    /// <summary>
    /// Shows the popup OK window now (does not queue).
    /// </summary>
    /// <returns>The popup OK.</returns>
    /// <param name="message">Message.</param>
    /// <param name="title">Title.</param>
    public static AJPWWindow ShowPopupNowOK(string message = "", string title = "", Action<string> callback = null, string okButtonText = null)
    {
        if (okButtonText == null)
        {
            // These bypass the queue: the popup opens even while another is current, CurrentPopup
            // is overwritten, and the open count rises, so the queue resumes only after both have
            // closed.
            return ShowPopup("UI_Popup_OK", title, message, callback);
        }
        else
        {
            return ShowPopup("UI_Popup_OK", title, message, callback, okButtonText);
        }
    }

    public static AJPWWindow ShowPopupNowYesNo(string message = "", string title = "", Action<string> callback = null, string yesButtonText = null, string noButtonText = null)
    {
        if (yesButtonText == null && noButtonText == null)
        {
            return ShowPopup("UI_Popup_YesNo", title, message, callback);
        }
        else
        {
            return ShowPopup("UI_Popup_YesNo", title, message, callback, yesButtonText, noButtonText);
        }
    }

    static AJPWWindow ShowPopup(string id, string title = null, string message = null, Action<string> callback = null, params string[] buttons)
    {
        // Unlike QueuePopup, the buttons array is used as passed, without a copy.
        QueuedPopup qp = new QueuedPopup()
        {
            windowId = id,
            title = title,
            message = message,
            onClosed = callback,
            buttons = buttons
        };
        return ShowPopup(qp);
    }


    static AJPWWindow ShowPopup(QueuedPopup inPopup)
    {
        inPopup.window = GetWindow<AJPWWindow>(inPopup.windowId);
        UIPopup popup = inPopup.window as UIPopup;
        
        // Set before the window is opened or downloaded; when the window is missing this assigns
        // null, so only DownloadingPopupId holds back new popups during the download.
        instance.CurrentPopup = inPopup.window;

        if (popup)
        {
            popup.Open(inPopup.title, inPopup.message, inPopup.buttons);
            
            if (inPopup.onClosed != null)
            {
                // The caller's callback is added with += each time the popup is shown through
                // here.
                popup.OnConfirmEvent += inPopup.onClosed;
            }
            
            popup.OnCloseCompleteEvent.AddListener(OnPopupClosed);

            // Both open branches bump the count and subscribe OnPopupClosed, which decrements it
            // when the close completes.
            instance._currentOpenPopupCount++;
            
            if (inPopup.onOpened != null)
            {
                inPopup.onOpened(inPopup.window);
            }
        }
        else if (inPopup.window)
        {
            inPopup.window.Open();

            inPopup.window.OnCloseCompleteEvent.AddListener(OnPopupClosed);
            
            instance._currentOpenPopupCount++;

            if (inPopup.onOpened != null)
            {
                inPopup.onOpened(inPopup.window);
            }
        }
        else
        {
            // A missing popup window is loaded first. If the result is a UIPopup, ShowPopup runs
            // again and now finds it registered; otherwise nothing is shown and only the download
            // mark is cleared.
            instance.DownloadingPopupId = inPopup.windowId;
            
            GCR.instance.StartCoroutine(
                LoadBundledWindow(
                    inPopup.windowId,
                    (downloadedWindow) => {
                        UIPopup downloadedPopup = downloadedWindow as UIPopup;

                        instance.DownloadingPopupId = null;
                        if (downloadedPopup)
                        {
                            ShowPopup(inPopup);
                        }
                    }
                )
            );
        }

        // Returns the window only when it is a UIPopup; plain windows and popups still downloading
        // give null.
        return popup;
    }

    /// <summary>
    /// !!DEPRECIATED!!
    /// NGUI should han handle this case internally - IF not, it is our problem and we should fix it in NGUI.
    ///
    /// Unload assets queue. ONLY ONE UI_BUTTON ASSET UNLOAD IN THE QUEUE.
    /// Once you hot 12 buttons (with textures to unload), then we unload
    /// 
    /// Why 12? In testing with Perf Assets, if this is greater than 12,
    /// we see UI_Store have 602 core resources before clearing and 497 after,
    /// and then the UI goes back to load buttons until it hits 12 again and cleans it up. 
    /// This keeps memory usage to a minimum, while providing the store with all the usefull buttons
    /// that it will generally use.
    /// </summary>
    /// <param name="inGameObject">In game object.</param>
    public void UnloadButtonAssetsQueue(GameObject inGameObject)
    {
        bool useCleanupQueue = true;
        useCleanupQueue = false;
        if (!useCleanupQueue) return;

        //!!!THIS IS DEPRECIATED
        //What this does is allows us to only clear resources when we need to so as not to thrash the GPU or loading system
        // by forcing it to clean up resrouces, and then load them back in when clicking from store to store (or in and out).
        //When a button is clicked, we check to see if it has a Texture to unload
        //we count up these unloadable resources and if we have over the set amount, we clear all (except what has been specified to keep [icons])
        List<GameObject> ctTempGameObjectList = new List<GameObject>();
        if (!ctTempGameObjectList.Contains(inGameObject))
            ctTempGameObjectList.Add(inGameObject);

        // Count the number of nulls
        int nullCount = 0;
        for (int i = 0; i < ctTempGameObjectList.Count; i++)
        {
            if (ctTempGameObjectList[i] == null)
                nullCount++;
        }

        //Only actually clear when we need to, and then clear the list out
        if (nullCount >= 12)
        {
            ctTempGameObjectList.Clear();
            CoreSharedUtils.ClearAssets(false, true);
        }
    }

    #endregion
}
