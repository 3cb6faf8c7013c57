/*
 * On each managed update, turns the object toward the camera at its own height, then rotates it
 * 180 degrees so its forward axis points away from the camera.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_LookAtCamera : ManagedBehaviour 
{
    public Camera m_camera;
	
	public override void MUpdate()
	{
		base.MUpdate();
		Vector3 dir = m_camera.transform.position - transform.position;
		dir.x = dir.z = 0.0f;
		transform.LookAt(m_camera.transform.position - dir);
		transform.Rotate(0,180,0);
	}
}
