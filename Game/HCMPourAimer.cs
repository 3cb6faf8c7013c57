/*
 * Keeps this object at the pour point's position every frame.
 */
using UnityEngine;

public class HCMPourAimer : MonoBehaviour
{
    public Transform pourPos;
	public Transform targetPos;

	private void Update()
	{
		transform.position = pourPos.position;
	}
}
