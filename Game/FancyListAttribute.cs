using System;
using UnityEngine;

#region Attribute

/// <summary>
/// Required attribute to use the property drawer.
/// </summary>
public class FancyListAttribute : PropertyAttribute
{
    public readonly string label;
    public readonly string newButtonLabel;

    /// <summary>
    /// Only label is assigned here. newButtonLabel keeps its default.
    /// </summary>
    public FancyListAttribute(string label)
    {
        this.label = label;
    }
}

#endregion
