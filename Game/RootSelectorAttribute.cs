using System;

/// <summary>
/// Marks a field that holds a def id of a chart, so an inspector can offer the chart's rows.
/// Only the inspector reads it; at run time it does nothing.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class RootSelectorAttribute : UnityEngine.PropertyAttribute
{
	public string label;
	public string chartName;
	/// <summary>
	/// Name of the def field shown next to the id (null: the def's name).
	/// </summary>
	public string inFieldName;
	/// <summary>
	/// Whether the inspector may add a new row to the chart.
	/// </summary>
	public bool inAllowCreate;
	/// <summary>
	/// Whether the inspector shows the row's value (e.g. the text of a localisation row).
	/// </summary>
	public bool inShowValue;

	public RootSelectorAttribute(string inLabel, string inChartName, bool inAllowCreate = true, bool inShowValue = false)
	{
		label = inLabel;
		chartName = inChartName;
		this.inAllowCreate = inAllowCreate;
		this.inShowValue = inShowValue;
	}
}
