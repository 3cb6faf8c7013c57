using System;
using System.Collections.Generic;

/// <summary>
/// Chart of ColorDef rows, with the lists of colours each avatar colour wheel offers (chart
/// order).
/// </summary>
public class ColorChartData : ChartDataObject<ColorDef, ColorChartData>
{
	public List<ColorDef> AvatarBodyColorList
	{
		get { return Filter(d => d.isAvatarBodyColor); }
	}

	public List<ColorDef> AvatarEyeColorList
	{
		get { return Filter(d => d.isAvatarEyeColor); }
	}

	public List<ColorDef> AvatarPatternColorList
	{
		get { return Filter(d => d.isAvatarPatternColor); }
	}

	private List<ColorDef> Filter(Predicate<ColorDef> inMatch)
	{
		return defList.FindAll(inMatch);
	}
}
