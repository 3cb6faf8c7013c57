using UnityEngine;

//used for timing stuff. Easy to trasfer to milis if needed
public static class edTime
{
	/// <summary>
	/// Static, so one total is shared across the whole process and kept across scene loads.
	/// </summary>
	public static long totalTime = 0;
}
