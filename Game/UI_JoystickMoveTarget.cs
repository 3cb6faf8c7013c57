/*
 * Moves or turns moveTarget each frame from the joystick's Axis. The stick direction is taken
 * relative to the gameplay camera and flattened onto the horizontal plane.
 */
using UnityEngine;

public class UI_JoystickMoveTarget : MonoBehaviour
{
    public enum Mode {Move, Rotate};
    public Mode mode;



	public UI_Joystick 		uiJoystick;
	public Camera 			gameplayCamera;
	public Transform 		moveTarget;
	public float 			moveSpeed;


	void Update()
	{
		if(moveTarget == null || uiJoystick == null || gameplayCamera == null)
			return;

		var axis = (Vector3)uiJoystick.Axis;
		var dir = Vector3.zero;
	
		// Follow the gameplay camera
		dir += gameplayCamera.transform.forward * axis.y;
		dir += gameplayCamera.transform.right * axis.x;
		dir.y = 0;
		// Flattened and renormalized, so move speed doesn't depend on camera pitch.
		dir.Normalize();

	    if (mode == Mode.Move)
	    {
	        moveTarget.position += dir*moveSpeed*Time.deltaTime;
	    }
	    else if (mode == Mode.Rotate)
	    {
	        // Keeps the current facing when the stick is released, since axis is then zero.
	        if(axis.magnitude >.25f)
	            moveTarget.forward = dir;
	    }
	        
	}

}
