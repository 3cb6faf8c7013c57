using System;
using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The older name of AJPWWindowManager, still used by the first windows (UIWindow) and their
/// callers. Popups, WindowClosed and the AJPWWindow registry are AJPWWindowManager's; the calls
/// below also reach UIWindows, which are not registered and are found by name among the live ones.
/// A window comes back as a ManagedBehaviour, since callers cast it to either kind.
/// </summary>
public class WindowManager : AJPWWindowManager
{
	private static UIWindow FindUIWindow(string inWindowId)
	{
		UIWindow[] windows = FindObjectsOfType<UIWindow>(true);
		for (int i = 0; i < windows.Length; i++)
		{
			if (windows[i].name == inWindowId)
			{
				return windows[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The popup queue shows AJPWWindows; a live UIWindow queued as a popup opens now.
	/// </summary>
	public static new QueuedPopup QueuePopup(string inWindowId, string inTitle = null, string inMessage = null, Action<string> inCallback = null, params string[] inButtons)
	{
		if (FindUIWindow(inWindowId) == null)
		{
			return AJPWWindowManager.QueuePopup(inWindowId, inTitle, inMessage, inCallback, inButtons);
		}
		OpenWindow(inWindowId);
		return null;
	}

	public static new ManagedBehaviour GetWindow(string inWindowId)
	{
		AJPWWindow window = AJPWWindowManager.GetWindow(inWindowId);
		if (window != null)
		{
			return window;
		}
		return FindUIWindow(inWindowId);
	}

	/// <summary>
	/// Opens a live UIWindow, or a registered AJPWWindow; otherwise loads the window from its
	/// bundle first. The callback gets the UIWindow (null for an AJPWWindow).
	/// </summary>
	public static ManagedBehaviour OpenWindow(string inWindowId, Action<UIWindow> inResultCallback = null)
	{
		UIWindow uiWindow = FindUIWindow(inWindowId);
		if (uiWindow != null)
		{
			if (!uiWindow.IsOpen && !uiWindow.IsOpening)
			{
				uiWindow.Open();
			}
			if (inResultCallback != null)
			{
				inResultCallback(uiWindow);
			}
			return uiWindow;
		}
		AJPWWindow window = AJPWWindowManager.GetWindow(inWindowId);
		if (window != null)
		{
			return OpenWindow<AJPWWindow>(inWindowId, (AJPWWindow inOpened) =>
			{
				if (inResultCallback != null)
				{
					inResultCallback(null);
				}
			});
		}
		GCR.instance.StartCoroutine(LoadBundledWindow(inWindowId, (UIWindow inLoaded) =>
		{
			if (inLoaded != null)
			{
				inLoaded.Open();
			}
			else
			{
				AJPWWindow loaded = AJPWWindowManager.GetWindow(inWindowId);
				if (loaded != null && !loaded.IsOpenOrOpening)
				{
					loaded.Open();
				}
			}
			if (inResultCallback != null)
			{
				inResultCallback(inLoaded);
			}
		}));
		return null;
	}

	/// <summary>
	/// Loads "UI/Windows/id" from its bundle and places it under the UI root by its stack type. A
	/// UIWindow is handed to the callback; an AJPWWindow is registered with AJPWWindowManager
	/// instead and the callback gets null.
	/// </summary>
	public static new IEnumerator LoadBundledWindow(string inWindowName, Action<UIWindow> inResultCallback = null)
	{
		GameObject windowObject = null;
		yield return GCR.instance.StartCoroutine(
			BundleManager.instance.LoadBundledAsset<GameObject>(
				entryPath: "UI/Windows/" + inWindowName,
				inResultCallback: (GameObject loadedAsset) => { windowObject = loadedAsset; },
				bundleLoadType: BundleLoadType.InstantiateAsset,
				bundleQueue: BundleQueue.UI
			)
		);

		UIWindow window = null;
		if (windowObject != null)
		{
			windowObject.name = inWindowName;
			window = windowObject.GetComponent<UIWindow>();
			if (window == null && windowObject.GetComponent<AJPWWindow>() == null)
			{
				// A missing prefab comes back as a blank root: the window's own class goes on it.
				window = WindowClassMap.AddOldWindowClass(windowObject);
			}
			if (window != null)
			{
				string parentPath = window.stackType == UIWindow.StackType.Popup ? "UI Root/CameraPopups/Popups"
					: window.stackType == UIWindow.StackType.HUD ? "UI Root/Camera/Non-Windows"
					: window.stackType == UIWindow.StackType.Keyboard ? "UI Root/Camera/Keyboard"
					: "UI Root/Camera/Windows";
				GameObject parent = GameObject.Find(parentPath);
				if (parent != null)
				{
					window.transform.SetParent(parent.transform, false);
					window.transform.localScale = Vector3.one;
				}
			}
			else
			{
				AJPWWindow appWindow = windowObject.GetComponent<AJPWWindow>();
				if (appWindow != null)
				{
					AddWindow(appWindow);
				}
			}
		}
		if (inResultCallback != null)
		{
			inResultCallback(window);
		}
	}

	public static new void CloseWindow(string inWindowId, bool inAnimate = true)
	{
		UIWindow uiWindow = FindUIWindow(inWindowId);
		if (uiWindow != null)
		{
			if (uiWindow.CanClose)
			{
				uiWindow.Close(false, inAnimate);
			}
			return;
		}
		AJPWWindowManager.CloseWindow(inWindowId, inAnimate);
	}

	/// <summary>
	/// Closes the AJPWWindows as AJPWWindowManager does, then the open UIWindows (only those of
	/// stack type Window when windowsOnly).
	/// </summary>
	public static new void CloseAll(bool windowsOnly = true, AJPWWindow inExceptionWindow = null)
	{
		AJPWWindowManager.CloseAll(windowsOnly, inExceptionWindow);
		UIWindow[] windows = FindObjectsOfType<UIWindow>();
		for (int i = 0; i < windows.Length; i++)
		{
			if (windows[i].CanClose && (!windowsOnly || windows[i].stackType == UIWindow.StackType.Window))
			{
				windows[i].Close(false, true);
			}
		}
	}

	/// <summary>
	/// UIWindows are not registered (they are found by name), so there is nothing to drop.
	/// </summary>
	public static void RemoveWindow(UIWindow inWindow)
	{
	}
}
