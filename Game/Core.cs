using System;
using UnityEngine.Serialization;

/// <summary>
/// Core object base that buddies will be children of
/// </summary>
public class Core : CoreBase<Core>
{
	/// <summary>
	/// Manages all platform events
	/// </summary>
	public MessageManager messageManager;
		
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
	/// Handles all analytic event logging
	/// </summary>
	public AnalyticsManager analyticsManager;
	
	/// <summary>
	/// GameObject to place all loading counters in the game
	/// </summary>
	public LoadingManager loadingManager;
	
	/// <summary>
	/// Manages all accepted downloaded bundle files
	/// </summary>
	public BundleManager bundleManager;

	/// <summary>
	/// Manages all items that are to be persistent throughout the game, such as currency and xp
	/// </summary>
	public ObjectCacheManager objectCacheManager;
	
	/// <summary>
	/// Manages all player info, such as currency and xp
	/// </summary>
	public JagManager jagManager;
	
	/// <summary>
	/// Manages all buddies in the game
	/// </summary>
	[NonSerialized] public BuddyManager buddyManager;
	
	/// <summary>
	/// Manages all audio
	/// </summary>
	public AJPWAudioManager audioManager;
	
	/// <summary>
	/// Manages all game cameras
	/// </summary>
	public CameraManager cameraManager;
	
	/// <summary>
	/// Manages all touch input events
	/// </summary>
	public TouchManager touchManager;

	/// <summary>
	/// Manages all keyboard input events
	/// </summary>
	public KeyboardManager keyboardManager;

	/// <summary>
	/// Manages all connections to the server
	/// </summary>
	public RoomManager RoomManager;
	

	/// <summary>
	/// Manages all avatar object pools
	/// </summary>
	public AvatarManager avatarManager;
	
	/// <summary>
	/// Manages all den events
	/// </summary>
	public DenEventManager denEventManager;
	
	/// <summary>
	/// Manages all PVP Game events
	/// </summary>
	public PVPGameEventManager pvpGameEventManager;

	/// <summary>
	/// Manages all Den object pools
	/// </summary>
	[NonSerialized] public DenManager denManager;
	
	/// <summary>
	/// Manages all den item object pools
	/// </summary>
	[NonSerialized] public DenItemManager denItemManager;
	
	/// <summary>
	/// Manages all of the Hot spots for the game objects
	/// </summary>
	[NonSerialized] public HotSpotManager hotSpotManager;
	
	/// <summary>
	/// Manages store data and requests
	/// </summary>
	public StoreManager storeManager;

	/// <summary>
	/// Manages all connections to the server
	/// </summary>
	public NetworkManager networkManager;
	
	/// <summary>
	/// Manages all connections to the server
	/// </summary>
	public RealServerManager realServerManager;
	
	/// <summary>
	/// Manages all fake connections to the server
	/// </summary>
	public FakeServerManager fakeServerManager;

	/// <summary>
	/// Public and not marked NonSerialized, so Unity serializes this reference and it can be
	/// assigned in the Inspector. This differs from buddyManager, denManager, denItemManager and
	/// hotSpotManager, which are NonSerialized and so must be set from code at runtime.
	/// </summary>
	public PartyManager partyManager;

	/// <summary>
	/// Serialized the same way as the fields above, so a scene or prefab reference set in the
	/// Inspector is kept.
	/// </summary>
	public SkinManager skinManager;
	
	/// <summary>
	/// Manages all IAP inits and requests
	/// </summary>
	public IAPManager iapManager;
	
	/// <summary>
	/// Manages initializing and subscribing to push notifications
	/// </summary>
	public NotificationManager notificationManager;
	
	/// <summary>
	/// Manages all achievements
	/// </summary>
	public AchievementManager achievementManager;
	
	/// <summary>
	/// Manages Post Game PVP screen results and go home button
	/// </summary>
	public PostPVPManager postPVPManager;
	
	/// <summary>
	/// Manages deciding which accept/refuse dialogue to use when an
	/// invite to a match is received
	/// </summary>
	public AccountListManager accountListManager;
	
	/// <summary>
	/// Manages the caching of asset bundles
	/// </summary>
	public CacheManager cacheManager;
	
	/// <summary>
	/// Manages the form that is shown when starting a new card unlock event
	/// </summary>
	public ShopManager shopManager;

	/// <summary>
	/// Manages the the current performance profile (high, mid, low)
	/// </summary>
	public PerformanceManager performanceManager;
    
    /// <summary>
    /// Manages pack event dialogs
    /// </summary>
    public PackEventManager packEventManager;
    
    /// <summary>
    /// Manages the display of gift packs
    /// </summary>
    public PackManager packManager;
        
    /// <summary>
	/// Manages all lobby interactions.
	/// </summary>
	public LobbyManager lobbyManager;

	/// <summary>
	/// Manages all UI dialogs
	/// </summary>
	[FormerlySerializedAs("uiManager")]
	public AJPWWindowManager windowManager;
	
	/// <summary>
	/// Manages all game UIs
	/// </summary>
	public GameUIManager gameUIManager;
    
}
