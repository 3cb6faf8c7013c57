using UnityEngine;

public class VA_PopupAttribute : PropertyAttribute
{
    public string[] Names;

    /// <summary>
    /// Attribute specifies a value to be drawn as a popup button of strings.
    /// </summary>
    /// <param name="newNames"></param>
    public VA_PopupAttribute(params string[] newNames)
    {
        // Stored as given; passing no names gives an empty array.
        Names = newNames;
    }
}
