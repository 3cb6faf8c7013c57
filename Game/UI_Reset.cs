using UnityEngine;

/// <summary>
/// The reset that the connection code calls when the game must go back to the splash with an error
/// (time-out, suspension): it runs the core reset, and while that reset is under way resetPopup is
/// set, so the splash's stall watch does not start a second reset.
/// </summary>
public class UI_Reset : MonoBehaviour
{
	private static UI_Reset _instance;

	/// <summary>
	/// The live reset object, made on first use.
	/// </summary>
	public static UI_Reset instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("UI_Reset");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<UI_Reset>();
			}
			return _instance;
		}
	}

	private static bool _resetting;

	/// <summary>
	/// True while a reset started here is still running.
	/// </summary>
	public static bool resetPopup
	{
		get
		{
			if (_resetting && global::CoreReset.instance == null && !CoreBase<Core>.IsResetting)
			{
				_resetting = false;
			}
			return _resetting;
		}
	}

	public void Reset(SplashError inError)
	{
		Dbg.Log("UI_Reset: " + inError);
		_resetting = true;
		CoreSharedUtils.CoreReset(inError);
	}
}
