/*
 * Each frame turns the camera toward a point 0.8 units above the local avatar and can ease the
 * camera's height to that point. Nothing happens until the avatar exists and its mesh has finished
 * building.
 */
using UnityEngine;

public class CameraFollow_Rotation : MonoBehaviour
{
	private float rotationY = 0;
	public float rotationMax;
	public float rotationMin;
	public bool charMove;

	Vector3 _forward;

	void Start()
	{
		// Captured once, so the allowed viewing cone stays fixed even as the camera rotates.
		_forward = transform.TransformDirection(Vector3.forward);
	}

	void Update()
	{
		if (Avatar_Local.instance == null || Avatar_Local.instance.Mesh.finishedBuilding == false)
			return;

		rotationY = Mathf.Clamp(rotationY,rotationMin,rotationMax);

		Vector3 a = Avatar_Local.instance.transform.position + Vector3.up * 0.8f;
		Vector3 direction = a - gameObject.transform.position;
		Vector3 gamePos = gameObject.transform.position;

		float dot = Vector3.Dot(_forward.normalized,direction.normalized);
		// The camera turns only while the dot product of its starting forward and the target
		// direction lies between rotationMin and rotationMax; a dot of 1 means the target is
		// straight ahead.
		if (dot >= rotationMin && dot <= rotationMax)
		{
			gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, Quaternion.LookRotation(direction),Time.deltaTime * 15 );
		}
		
		if(charMove)
		{
			gamePos.y = a.y;
			gameObject.transform.position =  Vector3.Lerp(gameObject.transform.position, gamePos, Time.deltaTime * 1);
		}
	}
}
