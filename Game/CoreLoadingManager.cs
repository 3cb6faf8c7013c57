using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loading state of the game. IsLoading is set while a level loads (from the fade to the load
/// screen until the fade out, or by the level loader itself). Server messages that must wait for
/// the level are held back while the level manager loads one (QueueMessages), not while the load
/// screen only waits for a room join (a node hop, a buddy's room). The fades go through the loading
/// screen (UI_Loading, when something listens to "OnLoadingUIClose") by the messages
/// "OnLoadingUIOpen"/"OnLoadingUIClose", which it answers
/// with "OnLoadingUIOpened"/"OnLoadingUIClosed".
/// </summary>
public class CoreLoadingManager : CoreManagerBase<CoreLoadingManager>
{
	private static bool _queueMessages;
	private static bool _opened;
	private static bool _closed;
	private static bool _screenUp;

	public static bool IsLoading { get; set; }

	public static bool IsFading { get; private set; }

	/// <summary>
	/// True while the level manager loads a level behind the load screen, or while set on purpose.
	/// </summary>
	public static bool QueueMessages
	{
		get { return IsLoading && LevelManager.IsLoading || _queueMessages; }
		set { _queueMessages = value; }
	}

	/// <summary>
	/// The loading state goes with the last loading manager (a reset tears the game down).
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == null)
		{
			ResetLoadingState();
		}
	}

	/// <summary>
	/// Nothing loading, fading or held: for a teardown, and when the runner of the fades (GCR) goes.
	/// </summary>
	public static void ResetLoadingState()
	{
		IsLoading = false;
		IsFading = false;
		_queueMessages = false;
		_screenUp = false;
	}

	private static void OnLoadingUIOpened(Message inMessage)
	{
		_opened = true;
	}

	private static void OnLoadingUIClosed(Message inMessage)
	{
		_closed = true;
	}

	/// <summary>
	/// Starts loading and shows the load screen; the callback runs once it is shown (at once when
	/// there is no load screen).
	/// </summary>
	public static void FadeToLoadScreen(Action inCallback = null)
	{
		IsLoading = true;
		if (!CoreMessageManager.HasListener("OnLoadingUIClose"))
		{
			if (inCallback != null)
			{
				inCallback();
			}
			return;
		}
		_screenUp = true;
		GCR.instance.StartCoroutine(FadeToLoadScreenCoroutine(inCallback));
	}

	private static IEnumerator FadeToLoadScreenCoroutine(Action inCallback)
	{
		IsFading = true;
		_opened = false;
		CoreMessageManager.AddListener("OnLoadingUIOpened", OnLoadingUIOpened);
		CoreMessageManager.SendMessageOld("OnLoadingUIOpen");
		while (!_opened && CoreMessageManager.HasListener("OnLoadingUIClose"))
		{
			yield return null;
		}
		CoreMessageManager.RemoveListener("OnLoadingUIOpened", OnLoadingUIOpened);
		IsFading = false;
		if (inCallback != null)
		{
			inCallback();
		}
	}

	/// <summary>
	/// Hides the load screen; loading ends once it has gone.
	/// </summary>
	public static void FadeOutFromLoadScreen()
	{
		if (!CoreMessageManager.HasListener("OnLoadingUIClose"))
		{
			IsLoading = false;
			return;
		}
		// The load screen answers a close only once it is up: a close with none up (or one already
		// closing) would close the next one as soon as it opens.
		if (!_screenUp)
		{
			return;
		}
		_screenUp = false;
		GCR.instance.StartCoroutine(FadeOutFromLoadScreenCoroutine());
	}

	private static IEnumerator FadeOutFromLoadScreenCoroutine()
	{
		IsFading = true;
		_closed = false;
		CoreMessageManager.AddListener("OnLoadingUIClosed", OnLoadingUIClosed);
		CoreMessageManager.SendMessageOld("OnLoadingUIClose");
		while (!_closed && CoreMessageManager.HasListener("OnLoadingUIClose"))
		{
			yield return null;
		}
		CoreMessageManager.RemoveListener("OnLoadingUIClosed", OnLoadingUIClosed);
		IsFading = false;
		IsLoading = false;
	}
}
