/// <summary>
/// The outcome of a buddy add ("ba" reply, field 2): sent, or why it failed (the sender could not
/// send, either list is full, or the other player does not take buddy requests).
/// </summary>
public enum BuddyAddFlag
{
	SUCCESS = 0,
	SEND_FAILED = 1,
	FAILED_FULL = 2,
	FAILED_FULL_ON_CONFIRM = 3,
	FAILED_DISABLED = 4,
}
