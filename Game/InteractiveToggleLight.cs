/*
 * Flips lightObject between active and inactive each time TouchStart is called, and does nothing
 * when no light is assigned.
 */
using UnityEngine;

public class InteractiveToggleLight : ManagedBehaviour
{
	public GameObject lightObject;
	
	public void TouchStart(Touchable inTouchable)
	{
		if (lightObject != null)
		{
			if (!lightObject.activeInHierarchy)
			{
				CoreSharedUtils.SetActive(lightObject, true);
			}
			else if (lightObject.activeInHierarchy)
			{
				CoreSharedUtils.SetActive(lightObject, false);
			}
		}
	}
}
