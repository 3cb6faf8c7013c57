using UnityEngine;

/// <summary>
/// Level coroutine runner: an object of the current scene, so its coroutines stop when that scene
/// goes. Made the first time it is asked for in a scene.
/// </summary>
public class LCR : MonoBehaviour
{
	private static LCR _instance;

	public static LCR instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("LCR").AddComponent<LCR>();
			}
			return _instance;
		}
	}
}
