/*
 * Def for a fact card, with its text, background and image bundles, display colors, and the
 * user-variable bit it is tied to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class FactsDef : BaseDef
{
	public string localizedNameID;
	public string backgroundBundleID;
	public string fact;
	
	public List<string> imageBundleIDs = new List<string>();
	
	public Color backgroundColor;
	public Color fontBodyColor;
	public Color fontTitleColor;
	public Color imageBackgroundColor;
	public string userVarRef;
	public int userVarBit;
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameID			= LoadString("LocalizedNameRef");
		fact					= LoadString("Fact");
		backgroundBundleID		= LoadString("BackgroundBundleID");
		// Loaded as a list, so one fact can refer to several images.
		imageBundleIDs			= LoadStringList("ImageBundleID",false);
		backgroundColor			= LoadColor("BackgroundColor");
		fontTitleColor			= LoadColor("TitleFontColor");
		fontBodyColor			= LoadColor("BodyFontColor");
		imageBackgroundColor	= LoadColor("ImageBackgroundColor");
		userVarRef				= LoadString("UserVarRef", "Missing");
		userVarBit				= LoadInt("UserVarBit");
	}
}

public class FactsChartData : ChartDataObject<FactsDef, FactsChartData>
{
}
