/*
 * Holds one localized string chosen at load time, with optional male and female variants split by
 * '$'. On standalone builds an override key can redirect the text to another localization entry.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizationDef : BaseDef 
{
    public string localizedString;

    public override void LoadEntry()
    {
        base.LoadEntry();

        // On standalone, a value other than "-1" in OverrideStandalone_ is treated as a key, and
        // the text is fetched from that entry instead of this row.
        if (CorePlatformUtils.IsStandalone)
        {
            string overrideStandaloneKey = LoadString("OverrideStandalone_");
            if (overrideStandaloneKey != "-1")
            {
                localizedString = LocalizationChartData.GetString(overrideStandaloneKey);
            }
            else
            {
                localizedString = LoadString("String", null);
            }
        }
        else
        {
            localizedString = LoadString("String", null);
        }
        // When the String column gives null, the column named by the current language abbreviation
        // is read instead.
        if (localizedString == null)
        {
            localizedString = LoadString(LocalizationChartData.GetCurrentLanguageAbbreviation());
        }
    }

    /// <summary>
    /// The result depends only on the string loaded in LoadEntry. A value that fails isValidDefID
    /// yields a placeholder tagged with this def's ID.
    /// </summary>
    public string GetLocalizedStringWithLanguage(SystemLanguage inSystemLanguage)
    {
        if (!isValidDefID(localizedString))
        {
            return "UNLOCALIZED: " + defID;
        }

        return localizedString;
    }

    /// <summary>
    /// Example: "actor$fem" splits into ["actor", "fem"], and 'f' makes this true. Text with no '$'
    /// is false.
    /// </summary>
    public bool IsFemale
    {
        get
        {
            string[] splitString = localizedString.Split(new char[] { '$' });
            if (splitString.Length > 1)
            {
                return (splitString[1][0] == 'f');
            }
            return false;
        }
    }

    /// <summary>
    /// Example: "waiter$waitress" gives "waiter" for male and "waitress" for female. Text without
    /// '$' returns the whole string for both.
    /// </summary>
    public string GetAsMaleOrFemale(bool inFemale)
    {
        string[] splitString = localizedString.Split(new char[] { '$' });
        string maleString = string.Empty;
        string femaleString = string.Empty;

        maleString = splitString[0];
        femaleString = (splitString.Length > 1) ? splitString[1] : splitString[0];

        if (inFemale)
        {
            return femaleString;
        }

        return maleString;
    }
}
