/*
 * Turns a UI object toward a camera on every managed update and, when it has a parent, places it
 * relative to that parent.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Billboard : ManagedBehaviour
{
	public float yOffset = 0;
	public float depthOffset = 0;
	public Camera camOverride = null;
	
	public override void MAwake()
	{
		base.MAwake();
		
		this.MUpdate();
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		Camera cam = null;
		
		if (this.camOverride != null)
		{
			cam = this.camOverride;
		}
		else
		{
			if (PlayerCamera.instance != null)
			{
				cam = PlayerCamera.instance.CachedCamera;
			}
		}
		
		if (cam != null)
		{
			// After LookAt, forward points at the camera, so yOffset 2 and depthOffset 0.5 put it
			// 2 units above the parent and 0.5 toward the camera.
			this.transform.LookAt(cam.transform);
			
			var forward = this.transform.TransformDirection(Vector3.forward);

			if (this.transform.parent != null)
			{
				Vector3 pos = new Vector3();
				
				pos = this.transform.parent.position;
					
				pos.y += this.yOffset;
					
				pos += forward * this.depthOffset;
				
				this.transform.position = pos;
			}
		}
	}
}
