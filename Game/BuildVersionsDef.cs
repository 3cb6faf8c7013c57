/*
 * Build version entry whose name has every "AJM_" removed, after which the name is also used as
 * its def ID.
 */
using UnityEngine;

[System.Serializable]
public class BuildVersionsDef : BaseDef {
    public string ip;
    
    public override void LoadEntry()
    {
        base.LoadEntry();
        this.defName = this.defName.Replace("AJM_", "");
        this.defID = this.defName;
    }
}

public class BuildVersionsChartData : ChartDataObject<BuildVersionsDef, BuildVersionsChartData> {
}
