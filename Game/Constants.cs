/// <summary>
/// Fixed values shared by the game.
/// </summary>
public static class Constants
{
	public static class Date
	{
		public const long _1_DAY_TICKS = 864000000000L;
		public const long _10_DAYS_TICKS = 10 * _1_DAY_TICKS;
	}
}
