using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Named stopwatches for timing loads: StartStopwatch starts one, FinishStopwatch logs the time
/// since its start and forgets it.
/// </summary>
public static class StopwatchTracking
{
	private static readonly Dictionary<string, Stopwatch> _stopwatches = new Dictionary<string, Stopwatch>();

	/// <summary>
	/// Milliseconds of the last stopwatch finished under each name.
	/// </summary>
	public static readonly Dictionary<string, long> LastTimes = new Dictionary<string, long>();

	public static void StartStopwatch(string inName)
	{
		_stopwatches[inName] = Stopwatch.StartNew();
	}

	/// <summary>
	/// Elapsed milliseconds, or -1 when no stopwatch of that name runs.
	/// </summary>
	public static long FinishStopwatch(string inName)
	{
		Stopwatch stopwatch;
		if (!_stopwatches.TryGetValue(inName, out stopwatch))
		{
			return -1;
		}

		stopwatch.Stop();
		_stopwatches.Remove(inName);
		long elapsed = stopwatch.ElapsedMilliseconds;
		LastTimes[inName] = elapsed;
		Dbg.Log("Stopwatch " + inName + ": " + elapsed + " ms");
		return elapsed;
	}
}
