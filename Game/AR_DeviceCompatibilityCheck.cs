/*
 * Disables its own GameObject at Start unless CompatibleDevice returns true.
 */
using UnityEngine;

public class AR_DeviceCompatibilityCheck : MonoBehaviour 
{
	public bool CompatibleDevice ()
	{
		return false;
	}

	void Start () {
		if(!CompatibleDevice()) gameObject.SetActive(false);
	}
}
