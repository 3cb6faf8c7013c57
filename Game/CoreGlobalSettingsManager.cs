using UnityEngine;

/// <summary>
/// Settings of the running build: version, language, server tier, chart and bundle modes. The
/// values are set on the scene object; the defaults suit a local build on this machine.
/// </summary>
public class CoreGlobalSettingsManager : CoreManagerBase<CoreGlobalSettingsManager>
{
	public SystemLanguage language = Application.systemLanguage;
	public ServerTier serverTier = ServerTier.DEV;
	public string version = Application.version;
	public string currentBuild = "local";
	public string currentBuildNumber = "0";
	public ChartMode chartMode = ChartMode.LOCAL_CHARTS;
	public ASBundleMode bundleMode = ASBundleMode.UseIncludedBundles;
	public bool bundleUseCaching;
	public bool bundleEmulateSlowBundlesInEditor;
	public GlobalSettingsData.AssetQuality quality = GlobalSettingsData.AssetQuality.High;
	public bool devMode;
	public bool airplaneMode;
	public bool offlineOnly;

	public bool IsDevMode
	{
		get { return devMode; }
	}

	/// <summary>
	/// The platform name that the server is told at account creation.
	/// </summary>
	public string GetPlatformString()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				return "android";
			case RuntimePlatform.IPhonePlayer:
				return "ios";
			default:
				return "standalone";
		}
	}
}
