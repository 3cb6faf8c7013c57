/*
 * Unity property attribute that stores a label, a class name and a variable name read-only, for
 * whatever inspects the field.
 */
using UnityEngine;

public class FancyListSelectorAttribute : PropertyAttribute
{
    public readonly string label;
    public readonly string className;
    public readonly string varName;

    public FancyListSelectorAttribute(string label, string className, string varName)
    {
        this.label = label;
        this.className = className;
        this.varName = varName;
    }
}
