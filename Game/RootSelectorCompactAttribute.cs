using System;

/// <summary>
/// One-line form of RootSelectorAttribute for fields inside lists. Only the inspector reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class RootSelectorCompactAttribute : RootSelectorAttribute
{
	public RootSelectorCompactAttribute(string inLabel, string inChartName, string inFieldName = null, bool inAllowCreate = true, bool inShowValue = false)
		: base(inLabel, inChartName, inAllowCreate, inShowValue)
	{
		this.inFieldName = inFieldName;
	}
}
