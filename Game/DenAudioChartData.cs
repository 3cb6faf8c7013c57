/*
 * Purchasable den audio item referring to a music def and an image def.
 */
using UnityEngine;
using System;

[Serializable]
public class DenAudioDef : PurchasableDef
{
	public string audioMusicDefId;
	public string imageDefId;
	public override void LoadEntry()
	{
		base.LoadEntry();
		audioMusicDefId			= LoadString("AudioMusicRef");
		imageDefId				= LoadString("ImageRef");
	}
}

public class DenAudioChartData : ChartDataObject<DenAudioDef, DenAudioChartData>
{
}
