/// <summary>
/// Core object base that buddies will be children of
/// </summary>
public class SplashCore : CoreBase<SplashCore>
{
	/// <summary>
	/// Manages all platform events
	/// </summary>
	public MessageManager messageManager;
    
	/// <summary>
	/// Manages all loading counters
	/// </summary>
	public LoadingManager loadingManager;

	/// <summary>
	/// Manages key/value pairs for game flow globals
	/// </summary>
	public GlobalSettingsManager globalSettingsManager;
	
	/// <summary>
	/// Manages all platform specific API calls
	/// </summary>
	public PlatformManager platformManager;
	
	/// <summary>
	/// Manages all chart data
	/// </summary>
	public ChartDataManager chartDataManager;

	/// <summary>
	/// Manages the splash image loading progress
	/// </summary>
	public CoreSplashProgressManager splashProgressManager;

	/// <summary>
	/// Manages the splash images to show
	/// </summary>
	public SplashManager splashManager;
}
