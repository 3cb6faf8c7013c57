/*
 * Counts one dais spin per trigger entry, with spinCountCheck blocking further counts until the
 * trigger is exited.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AvatarViewer_SpinCheck : ManagedBehaviour {
	void OnTriggerEnter()
    {
        if (UI_AvatarViewer.instance.spinCountCheck == true)
        {
            UI_AvatarViewer.instance.AddToSpinCount();
            UI_AvatarViewer.instance.spinCountCheck = false;
        }
	}

	void OnTriggerExit()
    {
       UI_AvatarViewer.instance.spinCountCheck = true;
	}
}
