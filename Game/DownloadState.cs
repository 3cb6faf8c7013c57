using UnityEngine;

public enum DownloadState
{
	/// <summary>
	/// Idle is 0, so a state that is never set starts as Idle. Incompatible is 4.
	/// </summary>
	Idle,
	Downloading,
	Finished,
	Failed,
	Incompatible, // Version-incompatible downloads will fail
}
