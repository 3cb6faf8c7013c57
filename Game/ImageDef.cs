using System;
using System.Collections.Generic;

/// <summary>
/// An image in a bundle ("BundleID"), shown only on the calendar days of "CalendarRefArray" when
/// it names any.
/// </summary>
[Serializable]
public class ImageDef : BundledDef
{
	public List<string> calendarRefArray = new List<string>();

	public static ImageDef GetDefWithDefID(string inDefID, bool suppressError = false)
	{
		return ImageChartData.GetDefWithDefID(inDefID, suppressError);
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		calendarRefArray = LoadStringList("CalendarRefArray");
	}
}
