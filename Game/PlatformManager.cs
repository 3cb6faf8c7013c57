/// <summary>
/// The game's platform manager (SplashCore/Core.platformManager).
/// </summary>
public class PlatformManager : CorePlatformManager
{
	public new static PlatformManager instance
	{
		get { return SingletonManagerBase<PlatformManager>.instance; }
	}
}
