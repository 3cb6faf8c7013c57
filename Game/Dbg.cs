using UnityEngine;

/// <summary>
/// The game's log calls, passed on to the engine log. Report logs something worth reporting that
/// does not stop the game.
/// </summary>
public static class Dbg
{
	public static void Log(object inMessage, Object inContext = null)
	{
		Debug.Log(inMessage, inContext);
	}

	public static void LogWarning(object inMessage, Object inContext = null)
	{
		Debug.LogWarning(inMessage, inContext);
	}

	public static void LogError(object inMessage, Object inContext = null)
	{
		Debug.LogError(inMessage, inContext);
	}

	public static void Report(object inMessage, Object inContext = null)
	{
		Debug.LogWarning("Report: " + inMessage, inContext);
	}
}
