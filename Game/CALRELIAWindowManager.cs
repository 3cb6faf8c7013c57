/// <summary>
/// Another name of AJPWWindowManager: its static calls reach the live AJPWWindowManager, and
/// behaviours tagged [ManagedBehaviourManager("CALRELIAWindowManager")] wait for it.
/// </summary>
public class CALRELIAWindowManager : AJPWWindowManager
{
}
