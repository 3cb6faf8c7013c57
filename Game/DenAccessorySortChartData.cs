/*
 * Def for a den accessory sort category, holding its image and localization references.
 */
using UnityEngine;
using System;

[Serializable]
public class DenAccessorySortDef : BaseDef
{
	public string imageRef;
	public string localizationRef;

	public override void LoadEntry()
	{
		base.LoadEntry();
		imageRef = LoadString( "ImageRef" );
		localizationRef = LoadString( "LocalizationRef" );
	}
}

public class DenAccessorySortChartData : ChartDataObject<DenAccessorySortDef, DenAccessorySortChartData>
{
}
