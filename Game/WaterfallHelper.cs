using UnityEngine;

/// <summary>
/// The extra camera a level uses for its waterfall effect. Full-screen windows such as the world
/// map switch it off while they cover the level and back on when they close.
/// </summary>
public class WaterfallHelper : MonoBehaviour
{
	public static WaterfallHelper instance { get; private set; }

	public Camera waterfallCamera;

	private void Awake()
	{
		instance = this;
		if (waterfallCamera == null)
		{
			waterfallCamera = GetComponent<Camera>();
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void DisableCamera()
	{
		if (waterfallCamera != null)
		{
			waterfallCamera.enabled = false;
		}
	}

	public void EnableCamera()
	{
		if (waterfallCamera != null)
		{
			waterfallCamera.enabled = true;
		}
	}
}
