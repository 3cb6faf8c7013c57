using UnityEngine;
using System.Collections.Generic;

/*********
 * Data for every scene: because load time is localized and depend of the scene
 *********/

[System.Serializable]
public class LoadingDef : BaseDef
{
    #region Member fields

    /// <summary>
    /// Per-scene localization refs, loaded from the "LocalizationRef" column.
    /// </summary>
    public List<string> localizationRef;

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        localizationRef         = LoadStringList("LocalizationRef");
    }

    #endregion
}


public class LoadingChartData : ChartDataObject<LoadingDef, LoadingChartData>
{
}
