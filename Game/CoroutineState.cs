/// <summary>
/// Possible states of a generic Unity coroutine.
/// </summary>

public enum CoroutineState
{
	/// <summary>
	/// Ready is 0, so a new state field starts as Ready without being assigned.
	/// </summary>
	Ready,
	Running,
	Finished
}
