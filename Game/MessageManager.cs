/// <summary>
/// The message bus manager placed on a core (SplashCore, Core); the bus itself is the static
/// CoreMessageManager.
/// </summary>
public class MessageManager : CoreMessageManager
{
}
