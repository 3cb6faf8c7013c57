/// <summary>
/// Another name of AJPWWindowManager: its static calls reach the live AJPWWindowManager.
/// </summary>
public class CoreWindowManager : AJPWWindowManager
{
}
