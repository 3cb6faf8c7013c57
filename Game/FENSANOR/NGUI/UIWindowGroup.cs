using UnityEngine;
using FENSANOR;
using FENSANOR.NGUI;
using DG.Tweening;


namespace FENSANOR.NGUI
{
[AddComponentMenu("FENSANOR/NGUI/Window Group (NGUI)")]
[ManagedBehaviourManager("AJPWWindowManager")]
public class UIWindowGroup : ManagedBehaviour {
	public override void MAwake() {
		base.MAwake();
		
		// Grab any child windows, turn them on if they're currently off.  It's necessary to turn them
		// on so that MStart() gets called on any child MonoBehaviours.
		// Child NGUI windows should avoid using MonoBehaviour.Awake()/OnEnable() and rely on MStart()
		// for initialization logic, since when they call AJPWWindowManager.Open() the object may not
		// be readily found in the window manager since object activations are buffered (activation
		// in this case is deferred until MStart()).  
		// Forcing activation does cause extra updates to be invoked in the Update() method within 
		// MonoBehaviourUpdater; however, updates are still only called once per frame (for windows) 
		// as updates are deferred while the window is fading in/etc.
		AJPWWindow[] windows = GetComponentsInChildren<AJPWWindow>(true);
		// The search includes inactive children, which is what lets switched-off windows be found
		// here.
		for (int i = 0; i < windows.Length; i++) {
			// Only inactive windows the manager doesn't already know by name are switched on; a
			// window already registered under the same name stays off, so duplicates by name
			// aren't activated twice.
			if (!windows[i].gameObject.activeSelf && AJPWWindowManager.GetWindow(windows[i].name) == null) {
				windows[i].gameObject.SetActive(true);
			}
		}
	}
}
} // namespace FENSANOR.NGUI
