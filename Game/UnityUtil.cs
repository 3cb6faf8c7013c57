using UnityEngine;

/// <summary>
/// Small engine helpers.
/// </summary>
public static class UnityUtil
{
	/// <summary>
	/// Logs an error with the message when the condition does not hold; true when it holds.
	/// </summary>
	public static bool Assert(bool inCondition, string inMessage)
	{
		if (!inCondition)
		{
			Debug.LogError("Assertion failed: " + inMessage);
		}
		return inCondition;
	}
}
