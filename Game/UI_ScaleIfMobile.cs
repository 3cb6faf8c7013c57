/*
 * On start, if a platform manager exists and reports a phone, sets this object's local scale to
 * scale on all three axes; otherwise the authored scale stays.
 */
using UnityEngine;

public class UI_ScaleIfMobile : ManagedBehaviour
{
	public float scale;

	public override void MStart()
	{
		base.MStart();

		if (PlatformManager.instance != null && 
			PlatformManager.instance.IsPhone())
		{
			Vector3 mobileScale = new Vector3(scale, scale, scale);
			
			if (gameObject.transform.localScale != mobileScale)
			{
				gameObject.transform.localScale = mobileScale;
			}
		}
	}
}
