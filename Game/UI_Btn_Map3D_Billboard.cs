/*
 * Each frame turns its object to look at the assigned UICamera, copying the camera's X first so
 * the view direction has no X part and the object only tilts about the X axis. With no camera set,
 * it takes one from the map window's mapCamera.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Map3D_Billboard : ManagedBehaviour
{
	public UICamera uiCam;
	Vector3 pos;
	Vector3 target;
	
	public override void MAwake()
	{
		base.MAwake ();
		
		pos = transform.position;
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		if (uiCam)
		{
			pos = transform.position;
			pos.x = uiCam.transform.position.x;
			target = uiCam.transform.position - pos;
			gameObject.transform.rotation = Quaternion.LookRotation(target);
		}
		else if (UI_Window_Map3D.instance != null)
		{
			UICamera inCam = UI_Window_Map3D.instance.mapCamera.GetComponent<UICamera>();
			if (inCam)
			{
				uiCam = inCam;
			}
		}
	}
}
