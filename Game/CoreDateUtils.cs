using System;

/// <summary>
/// Dates of the game. Now is the device's local time moved by the server's clock offset, so date
/// checks follow the server even when the device clock is wrong.
/// </summary>
public class CoreDateUtils
{
	private static readonly DateTime _unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Server time minus device time (zero until the server has told its time).
	/// </summary>
	public static TimeSpan ServerOffset { get; set; }

	protected CoreDateUtils() { }

	public static DateTime Now
	{
		get { return DateTime.Now + ServerOffset; }
	}

	/// <summary>
	/// UTC time from milliseconds since 1970-01-01 UTC.
	/// </summary>
	public static DateTime FromUnixTimestampUtc(long inMilliseconds)
	{
		return _unixEpoch.AddMilliseconds(inMilliseconds);
	}

	/// <summary>
	/// Whether inTicks lies in [inStartTicks, inEndTicks): start included, end excluded.
	/// </summary>
	public static bool IsDateInRange(long inTicks, long inStartTicks, long inEndTicks)
	{
		return inTicks >= inStartTicks && inTicks < inEndTicks;
	}

	/// <summary>
	/// Whether today (by Now) is the given weekday; RANGE and EVERYDAY are not weekdays.
	/// </summary>
	public static bool IsToday(CalendarDef.EDate inDay)
	{
		return IsWeekday(Now, inDay);
	}

	public static bool IsTomorrow(CalendarDef.EDate inDay)
	{
		return IsWeekday(Now.AddDays(1), inDay);
	}

	private static bool IsWeekday(DateTime inDate, CalendarDef.EDate inDay)
	{
		if (inDay > CalendarDef.EDate.SUNDAY)
		{
			return false;
		}

		// DayOfWeek counts from Sunday = 0; EDate from MONDAY = 0 to SUNDAY = 6.
		int mondayBased = ((int)inDate.DayOfWeek + 6) % 7;
		return mondayBased == (int)inDay;
	}
}
