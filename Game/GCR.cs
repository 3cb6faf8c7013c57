using UnityEngine;

/// <summary>
/// Global coroutine runner: an object kept across scene loads, so coroutines started on it outlive
/// the object that started them. Made the first time it is asked for.
/// </summary>
public class GCR : MonoBehaviour
{
	private static GCR _instance;

	public static GCR instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject runner = new GameObject("GCR");
				DontDestroyOnLoad(runner);
				_instance = runner.AddComponent<GCR>();
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		// The coroutines die with their runner, and the load-screen fades among them.
		if (_instance == this)
		{
			CoreLoadingManager.ResetLoadingState();
		}
	}
}
