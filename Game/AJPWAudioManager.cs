/// <summary>
/// The game's audio manager (Core.audioManager): the framework audio manager plus the game's
/// sound mappings (suits, den music, avatar selection).
/// </summary>
public class AJPWAudioManager : AudioManager
{
	public SuitAudioMapping suitAudioMapping;
	public DenMusicMapping denMusicMapping;
	public AvatarSelectSoundMapping avatarSelectSoundMapping;

	public new static AJPWAudioManager instance
	{
		get { return SingletonManagerBase<AJPWAudioManager>.instance; }
	}
}
