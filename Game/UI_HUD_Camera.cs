/*
 * Exposes this object's camera statically, and only while the component is enabled.
 */
using UnityEngine;

public class UI_HUD_Camera : MonoBehaviour
{
	public static Camera cam;
	

	void OnEnable()
	{
		cam = this.GetComponent<Camera>();
	}

	void OnDisable()
	{
		cam = null;
	}
}
