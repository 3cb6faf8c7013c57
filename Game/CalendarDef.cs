using System;
using UnityEngine;

[Serializable]
public class CalendarDef : BaseDef
{
	public enum EDate
	{
		/// <summary>
		/// Rows store this as an int cast in LoadEntry, so values must stay fixed: MONDAY 0 to
		/// SUNDAY 6, RANGE 7, EVERYDAY 8.
		/// </summary>
		MONDAY = 0,
		TUESDAY,
		WEDNESDAY,
		THURSDAY,
		FRIDAY,
		SATURDAY,
		SUNDAY,

		RANGE,
		EVERYDAY,
	};

	// Specify day of week.
	public EDate dateType;		// (CalendarDef::EDate) Week.

	private long _rangeStart;  // Only used in case of EDate::RANGE
	private long _rangeEnd;    // Only used in case of EDate::RANGE
	public long RangeStart { get { return _rangeStart; }}
	public long RangeEnd { get { return _rangeEnd; } }

	public bool IsAvailable
	{
		get
		{
			// Everyday case.
			if(dateType == EDate.EVERYDAY)
				return true;

			// Range case.
			if(dateType == EDate.RANGE)
			{
				// Bounds are ticks and zero or less means open; with no bounds the def is always
				// on, start inclusive, end exclusive.
				if(_rangeStart <= 0 && _rangeEnd <= 0)
					return true;

				long cTicks = CoreDateUtils.Now.Ticks;
				if(_rangeStart <= 0)
					return cTicks < _rangeEnd;
				if(_rangeEnd <= 0)
					return cTicks >= _rangeStart;
				return CoreDateUtils.IsDateInRange(cTicks, _rangeStart, _rangeEnd);
			}

			// Weekly case.
			return CoreDateUtils.IsToday(dateType);
		}
	}

	public bool IsAvailableTomorrow
	{
		get
		{
			// Everyday case.
			if(dateType == EDate.EVERYDAY)
				return true;

			// Range case.
			if(dateType == EDate.RANGE)
			{
				if(_rangeStart <= 0 && _rangeEnd <= 0)
					return true;

				var ticks = CoreDateUtils.Now.AddDays(1).Ticks;
				if(_rangeStart <= 0)
					return ticks < _rangeEnd;
				if(_rangeEnd <= 0)
					return ticks >= _rangeStart;
				return CoreDateUtils.IsDateInRange(ticks, _rangeStart, _rangeEnd);
			}

			// Weekly case.
			return CoreDateUtils.IsTomorrow(dateType);
		}
	}
	// Initialize def.
	public override void LoadEntry()
	{
		base.LoadEntry();

		// Data load.
		_rangeStart = LoadDate("RangeStart");
		// A positive end moves forward 864000000000 ticks, one day (86400 s × 10^7), so the end
		// date itself stays available.
		_rangeEnd = LoadDate("RangeEnd");

		// Add 1 day.
		if(_rangeEnd > 0)
			_rangeEnd += 864000000000;

		this.dateType = (EDate)LoadInt("Date");
	}
}

public class CalendarChartData : ChartDataObject<CalendarDef, CalendarChartData>
{
}
