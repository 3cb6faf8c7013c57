using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

/*********
 * Data outlining a Mad Libs Story text, includes the visual text and links to the UI slots
 *********/

[System.Serializable]
public class MadLibsStoryDef : BaseDef
{
    #region Member fields

    public string localizationDefID;

    public List<string> slotCategories          = new List<string>();
    public List<string> slotTags                = new List<string>();                       // Will be the fallback text to display if the user doesn't input any word
    public List<string> slotIDs                 = new List<string>();                       // The references to the slots, to add the texts to
    public List<string> slotInstructionLocalizationDefIDs
                                                = new List<string>();                       // A valid instruction text for each slot (needed because slots may overlap and show "instruction" texts)
    #endregion

    #region Public methods

    /// <summary>
    /// Loads the story and compares slot lists across languages; a mismatch does not stop the entry
    /// from loading.
    /// </summary>
    public override void LoadEntry()
    {
        base.LoadEntry();

        localizationDefID                       = LoadString("LocalizationRef");
        slotCategories                          = LoadStringList("SlotCategories", '|');
        slotTags                                = LoadStringList("SlotTags", '|');
        slotIDs                                 = LoadStringList("SlotIDs", '|');
        // Unlike the other slot lists, this column is read with the default separator, not '|'.
        slotInstructionLocalizationDefIDs       = LoadStringList("SlotInstructionLocalizationRefArray");

        int slotsCount                          = slotCategories.Count;
        // The four slot lists are parallel and indexed together; when their counts differ, the
        // per-language and duplicate checks are skipped.
        if (slotsCount != slotTags.Count || slotsCount != slotIDs.Count || slotsCount != slotInstructionLocalizationDefIDs.Count)
        {
            return;
        }

        // Check each language has the right amount of slots
        int allLanguagesSlotsCount              = GetSlotCount(localizationDefID, SystemLanguage.English);
        if (allLanguagesSlotsCount > -1 && allLanguagesSlotsCount != slotsCount)
        {
        }
        allLanguagesSlotsCount                  = GetSlotCount(localizationDefID, SystemLanguage.Spanish);
        if (allLanguagesSlotsCount > -1 && allLanguagesSlotsCount != slotsCount)
        {
        }
        allLanguagesSlotsCount                  = GetSlotCount(localizationDefID, SystemLanguage.French);
        if (allLanguagesSlotsCount > -1 && allLanguagesSlotsCount != slotsCount)
        {
        }
        allLanguagesSlotsCount                  = GetSlotCount(localizationDefID, SystemLanguage.German);
        if (allLanguagesSlotsCount > -1 && allLanguagesSlotsCount != slotsCount)
        {
        }
        allLanguagesSlotsCount                  = GetSlotCount(localizationDefID, SystemLanguage.Portuguese);
        if (allLanguagesSlotsCount > -1 && allLanguagesSlotsCount != slotsCount)
        {
        }

        // Check that each slot ID has the same category for each duplicates. The idea is to have the same ID only for fallback when there's no word typed in, we don't want to allow slots of different categories to share the same id
        for (int i = 0; i < slotIDs.Count; ++i)
        {
            for (int j = i + 1; j < slotIDs.Count; ++j)
            {
                if (slotIDs[i] == slotIDs[j])
                {
                    if (slotCategories[i] != slotCategories[j])
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts placeholders such as "{0}" in the text for one language, or returns -1 when that text
    /// is empty.
    /// </summary>
    private int GetSlotCount(string inLocalizationDefID, SystemLanguage inLanguage)
    {
        // Expects the localization def to exist; a missing def is dereferenced directly.
        string localizedString = LocalizationChartData.GetDefWithDefID(inLocalizationDefID).GetLocalizedStringWithLanguage(inLanguage);
        if (localizedString == string.Empty)
        {
            return -1;
        }

        // Matches one or more digits in braces, so "{0} and {12}" counts 2.
        string pattern = @"({\d+[}])";
        MatchCollection matches = Regex.Matches(localizedString, pattern);
        return matches.Count;
    }
    #endregion
}


public class MadLibsStoryChartData : ChartDataObject<MadLibsStoryDef, MadLibsStoryChartData>
{
}
