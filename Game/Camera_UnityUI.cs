using UnityEngine;

/// <summary>
/// The camera that draws the engine-UI canvases (the load screen); canvases find it here.
/// </summary>
[RequireComponent(typeof(Camera))]
public class Camera_UnityUI : MonoBehaviour
{
	public static Camera_UnityUI instance { get; private set; }

	public Camera cachedCamera { get; private set; }

	private void Awake()
	{
		instance = this;
		cachedCamera = GetComponent<Camera>();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
