using System;

/// <summary>
/// A sound category (the sound mixer's filter); Volume scales every sound of the category.
/// </summary>
[Serializable]
public class AudioCategoryDef : BaseDef
{
	public float volume = 1f;

	public override void LoadEntry()
	{
		base.LoadEntry();
		volume = LoadFloat("Volume", 1f);
	}
}

public class AudioCategoryChartData : ChartDataObject<AudioCategoryDef, AudioCategoryChartData>
{
}
