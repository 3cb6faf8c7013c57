using System;

/// <summary>
/// Times the server sends as seconds since 1970-01-01 UTC.
/// </summary>
public static class EpochUtils
{
	/// <summary>
	/// Local time from seconds since 1970-01-01 UTC.
	/// </summary>
	public static DateTime UnixTimeStampToDateTime(long inSeconds)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(inSeconds).ToLocalTime();
	}
}
