/*
 * Looks up text by def id in the language GlobalSettingsManager holds, or in English when there is
 * no settings manager. A missing def comes back as its id prefixed with "UNLOCALIZED: ". A fixed
 * table maps six languages to two-letter codes and back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text by def id, in the language that GlobalSettingsManager holds.
/// </summary>
public class LocalizationChartData : ChartDataObject<LocalizationDef, LocalizationChartData>
{
	/// <summary>
	/// A language not in this table gets "en", and an unknown code maps back to English.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, string> _abbreviations = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.English, "en" },
		{ SystemLanguage.French, "fr" },
		{ SystemLanguage.Spanish, "es" },
		{ SystemLanguage.German, "de" },
		{ SystemLanguage.Portuguese, "pt" },
		{ SystemLanguage.Russian, "ru" }
	};

	public override bool Localized
	{
		get { return true; }
	}

	public static string GetString(string inDefID)
	{
		LocalizationDef def = GetDefWithDefID(inDefID, true);
		if (def == null)
		{
			return "UNLOCALIZED: " + inDefID;
		}
		return def.GetLocalizedStringWithLanguage(CurrentLanguage);
	}

	/// <summary>
	/// The def's text, or the given fallback when the chart has no such def.
	/// </summary>
	public string Get(string inDefID, string inDefault)
	{
		// Find is checked first so that a missing def returns inDefault rather than the
		// "UNLOCALIZED: " text.
		return Find(inDefID) != null ? GetString(inDefID) : inDefault;
	}

	/// <summary>
	/// The def's text with {0}, {1}, ... replaced by the arguments.
	/// </summary>
	public static string Format(string inDefID, params object[] inArgs)
	{
		string text = GetString(inDefID);
		// A text whose placeholders don't fit the arguments, such as "{2}" with one argument,
		// throws FormatException, so the unformatted text is returned instead.
		try
		{
			return string.Format(text, inArgs);
		}
		catch (System.FormatException)
		{
			return text;
		}
	}

	private static SystemLanguage CurrentLanguage
	{
		get { return GlobalSettingsManager.instance != null ? GlobalSettingsManager.instance.language : SystemLanguage.English; }
	}

	public static string GetCurrentLanguageAbbreviation()
	{
		return GetLanguageAbbreviation(CurrentLanguage);
	}

	public static string GetLanguageAbbreviation(SystemLanguage inLanguage)
	{
		string abbreviation;
		return _abbreviations.TryGetValue(inLanguage, out abbreviation) ? abbreviation : "en";
	}

	public static SystemLanguage GetSystemLanguageByAbbreviation(string inAbbreviation)
	{
		foreach (KeyValuePair<SystemLanguage, string> pair in _abbreviations)
		{
			// Case is ignored, so "FR" and "fr" both give French.
			if (string.Equals(pair.Value, inAbbreviation, System.StringComparison.OrdinalIgnoreCase))
			{
				return pair.Key;
			}
		}
		return SystemLanguage.English;
	}
}
