/// <summary>
/// The avatar customizer under its short name: the callers reach the open window as
/// Customizer.instance and its modes as Customizer.Mode.
/// </summary>
public class Customizer : UI_AvatarCustomizer
{
}
