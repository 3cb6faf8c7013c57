/// <summary>
/// Sent as "OnLanguageChanged" when the game's language changes; the screens that show localized
/// text fill it again.
/// </summary>
public class LanaguageChangedMessage : Message
{
	public UnityEngine.SystemLanguage language;
}
