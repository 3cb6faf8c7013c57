/// <summary>
/// Unique identifiers for each UIWindow for use with the UIManager.
/// </summary>
/// <remarks>
/// Please add windows in alphabetical order.
/// </remarks>

public static class CoreUIWindowId
{
    // List of core reusable UI windows.
    public const string Ok                   = "UI_Window_OkPopup";
    /// <summary>
    /// Const values are copied into the assemblies that use them, so those assemblies must be
    /// rebuilt after a value changes.
    /// </summary>
    public const string YesNo                = "UI_Window_YesNoPopup";
}
