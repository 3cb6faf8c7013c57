/// <summary>
/// The loading manager placed on a core (SplashCore, Core); the state is CoreLoadingManager's.
/// </summary>
public class LoadingManager : CoreLoadingManager
{
}
