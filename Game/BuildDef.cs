/*
 * Loads a build's version and chart folder strings from its def entry, and exposes these defs
 * through a chart data type.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildDef : BaseDef
{
	public string version = string.Empty;
	public string chartFolder = string.Empty;

	// Initialize def.
	public override void LoadEntry()
	{
		base.LoadEntry();

		// Data load.
		this.version = LoadString("Version", "Missing");
		this.chartFolder = LoadString("ChartFolder", "Missing");
	}
}

public class BuildChartData : ChartDataObject<BuildDef, BuildChartData>
{
}
