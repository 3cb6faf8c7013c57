/*
 * Each frame, moves this object to the point in the UI camera's space that matches the player's
 * position in the player camera's viewport.
 */
using UnityEngine;


public class FingerDodgeWorldToScreen : MonoBehaviour
{
	public Transform playerPos;
	public Camera playerCam;
	public Camera uiCam;

	private void Update()
    {
		Vector3 test = playerCam.WorldToViewportPoint(playerPos.position);
		Vector3 convertPos = uiCam.ViewportToWorldPoint(test);
		transform.position = convertPos;	
	}
}
