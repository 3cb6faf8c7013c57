/// <summary>
/// Kinds of discipline: Kick, Suspension, Ban and Warning, numbered 0 to 3.
/// </summary>
public enum DisciplineAction
{
    Kick,
    Suspension,
    Ban,
    Warning
}
