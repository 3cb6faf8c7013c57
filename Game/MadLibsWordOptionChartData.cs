/*
 * Chart def for a Mad Libs word option, holding lists of localization def IDs, tags and
 * categories, plus the chart container for those defs. LoadEntry fills the lists after the base
 * fields.
 */
using UnityEngine;
using System.Collections.Generic;

/*********
 * Data outlining a word option to pick from
 *********/

[System.Serializable]
public class MadLibsWordOptionDef : BaseDef
{
    #region Member fields

    public List<string> localizationDefIDs;
    public List<string> tags                = new List<string>();
    public List<string> categories          = new List<string>();

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        localizationDefIDs      = LoadStringList("LocalizationRefArray");
        // Tags and categories are split on '|', while the localization ID list uses
        // LoadStringList's default separator.
        tags                    = LoadStringList("Tags", '|');
        categories              = LoadStringList("Categories", '|');
        if (localizationDefIDs.Count != tags.Count)
        {
        }


        for (int i = 0; i < tags.Count; ++i)
        {
            for (int j = i + 1; j < tags.Count; ++j)
            {
                if (tags[i] == tags[j])
                {
                }
            }
        }
    }
    #endregion
}


public class MadLibsWordOptionChartData : ChartDataObject<MadLibsWordOptionDef, MadLibsWordOptionChartData>
{
}
