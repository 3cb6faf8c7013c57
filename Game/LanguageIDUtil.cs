using UnityEngine;

/// <summary>
/// Converts between the engine's languages and the server's language ids.
/// </summary>
public static class LanguageIDUtil
{
	/// <summary>
	/// The server id of a language; languages the game does not offer count as English.
	/// </summary>
	public static LanguageId SystemLanguageToLanguageId(SystemLanguage inLanguage)
	{
		switch (inLanguage)
		{
			case SystemLanguage.Spanish: return LanguageId.Spanish;
			case SystemLanguage.Portuguese: return LanguageId.Portuguese;
			case SystemLanguage.French: return LanguageId.French;
			case SystemLanguage.German: return LanguageId.German;
			case SystemLanguage.Russian: return LanguageId.Russian;
			default: return LanguageId.English;
		}
	}

	public static SystemLanguage LanguageIdToSystemLanguage(LanguageId inLanguageId)
	{
		switch (inLanguageId)
		{
			case LanguageId.Spanish: return SystemLanguage.Spanish;
			case LanguageId.Portuguese: return SystemLanguage.Portuguese;
			case LanguageId.French: return SystemLanguage.French;
			case LanguageId.German: return SystemLanguage.German;
			case LanguageId.Russian: return SystemLanguage.Russian;
			default: return SystemLanguage.English;
		}
	}

	/// <summary>
	/// The language's own name, as players of that language write it.
	/// </summary>
	public static string GetLanguageString(LanguageId inLanguageId)
	{
		switch (inLanguageId)
		{
			case LanguageId.Spanish: return "Español";
			case LanguageId.Portuguese: return "Português";
			case LanguageId.French: return "Français";
			case LanguageId.German: return "Deutsch";
			case LanguageId.Russian: return "Русский";
			default: return "English";
		}
	}

	/// <summary>
	/// Value of the language field of a help ticket: the language's English name in lower case.
	/// </summary>
	public static string GetZendDeskLanguageTicketFieldString(LanguageId inLanguageId)
	{
		return LanguageIdToSystemLanguage(inLanguageId).ToString().ToLowerInvariant();
	}
}
