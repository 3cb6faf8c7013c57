/*
 * Deactivates its own GameObject when the public Disable method is called.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Disable : ManagedBehaviour {



	public void Disable()
	{
		gameObject.SetActive(false);
	}

}
