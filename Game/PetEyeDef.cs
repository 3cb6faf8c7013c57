/*
 * Each pet eye entry names one mesh ID, and the chart exposes the defs gathered by list def
 * "30249".
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PetEyeDef : BaseDef {
    public string meshID;
    
    public override void LoadEntry()
    {
        base.LoadEntry();
		meshID = LoadString("MeshID");
    }
}

public class PetEyeChartData : ChartDataObject<PetEyeDef, PetEyeChartData> {
    [System.NonSerialized]
    private List<PetEyeDef> _petEyeList;
    public List<PetEyeDef> PetEyeList
    {
        get
        {
            // The list is built on first access and cached, so later changes to the chart data do
            // not rebuild it.
            if (_petEyeList == null) _petEyeList = ListChartData.GetGenericListWithDefID<PetEyeDef>(instance.defIDDict, "30249");
            return _petEyeList;
        }
    }
}
