/*
 * Chart entries that map a def ID to a bundle path, read from the Path column.
 */
using UnityEngine;

[System.Serializable]
public class BundleIDDef : BaseDef
{
	public string path;

	public BundleIDDef() { }

	public override void LoadEntry()
	{
		base.LoadEntry();
		path = LoadString("Path", "Missing");
	}
}

public class BundleIDChartData : ChartDataObject<BundleIDDef, BundleIDChartData>
{
}
