/*
 * Keeps a static reference to itself while enabled and not destroyed, and Setup shows or hides the
 * spinner object, so other code can reach and adjust the scrim.
 */
using FENSANOR.NGUI;
using UnityEngine;


public class UI_Window_HUDScrim : AJPWWindow
{
	public static UI_Window_HUDScrim _instance = null;

	public GameObject _spinner;

	public override void MOnEnable()
	{
		base.MOnEnable();
		_instance = this;
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		_instance = null;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		_instance = null;
	}

	public void Setup( bool showSpinner )
	{
		CoreSharedUtils.SetActive( _spinner, showSpinner );
	}
}
