/// <summary>
/// What keeps a player busy, sent to the server ("fsb") so others see it (e.g. while trading).
/// </summary>
public enum BusyStatus
{
	None = 0,
	Trading = 1,
}
