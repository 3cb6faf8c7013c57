/*
 * Bundled, localized def for an e-book, with a reference to a mini game.
 */
using System;

[Serializable]
public class EBookDef : LocalizedNameBundledDef
{
	public string miniGameRef;

	public override void LoadEntry()
	{
		base.LoadEntry();
		miniGameRef = LoadString("MiniGameRef");
	}
}

public class EBookChartData : ChartDataObject<EBookDef, EBookChartData>
{
}
