/// <summary>
/// The game's global settings: the core settings and the game's own flags.
/// </summary>
public class GlobalSettingsManager : CoreGlobalSettingsManager
{
	public bool multipleAvatars;
	public bool showNewsPageInEditor;
	public string loginLevelID = "1470";

	public new static GlobalSettingsManager instance
	{
		get { return SingletonManagerBase<GlobalSettingsManager>.instance; }
	}
}
