/// <summary>
/// Online states; only ONLINE is positive, and offline states are 0 or negative.
/// </summary>
public enum OnlineStatus
{
	ONLINE					= 1,
	OFFLINE_ACTIVE			= 0,
	OFFLINE_UNKNOWN			= -2,
	OFFLINE_ARCHIVED		= -1
}
