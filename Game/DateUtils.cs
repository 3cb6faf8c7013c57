using System;

/// <summary>
/// The game's date helpers; the core ones (Now, IsDateInRange ...) come from CoreDateUtils.
/// </summary>
public class DateUtils : CoreDateUtils
{
	protected DateUtils() { }

	/// <summary>
	/// Today (by Now) as yyyyMMdd, e.g. 2026-12-13 gives 20261213.
	/// </summary>
	public static int DateToInt()
	{
		return DateToInt(Now);
	}

	public static int DateToInt(DateTime inDate)
	{
		return inDate.Year * 10000 + inDate.Month * 100 + inDate.Day;
	}

	/// <summary>
	/// Day of the month of a date given in ticks.
	/// </summary>
	public static int GetDayOfMonth(long inTicks)
	{
		return new DateTime(inTicks).Day;
	}
}
