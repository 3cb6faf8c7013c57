using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_ItemEditor : ManagedBehaviour
{
	
	public override void MStart()
	{
		AJPWWindowManager.OpenWindow<UI_Window_ItemEditor>("UI_Window_ItemEditor");		
	}
	
	private UICamera _uiCam;
	public override void MOnEnable ()
	{
		base.MOnEnable ();		
		// Delayed 5 seconds so the UICamera's OnEnable has already set its thresholds.
		Invoke("GetCameraAndChangeThreshold", 5);
	}
	
	public override void MOnDisable ()
	{
		base.MOnDisable ();
		if(_uiCam)
		{
			// Sets all four thresholds to 40 on disable rather than restoring the values found
			// before.
			_uiCam.mouseClickThreshold = 40;
			_uiCam.mouseDragThreshold  = 40;
			_uiCam.touchDragThreshold  = 40;
			_uiCam.touchClickThreshold = 40;
		}
	}
	
	//Since mouseClickThreshold etc only get initalized in the UICamera.OnEnable, 
	//sometimes the order of initialization is messed up.
	//Its a hack, but need to disable the drag on items since ItemChildOfTray cant disable itself.
	void GetCameraAndChangeThreshold()
	{
		_uiCam = GetComponentInParent<UICamera>();
		if(_uiCam)
		{
			_uiCam.mouseClickThreshold = 10;
			_uiCam.mouseDragThreshold  = 4;
			_uiCam.touchDragThreshold  = 40;
			_uiCam.touchClickThreshold = 40;
			
		}
	}
	
}
