/*
 * Describes one journey book item loaded from a chart row: localized name and fact text refs, fact
 * images, a silhouette image, a model bundle, and a user variable with a bit number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class JourneyBookItemDef : BaseDef
{
    public string nameDefID;
    public string factDefID;
    public List<string> factImages = new List<string>();
    public string silhouetteDefID;
    public string modelBundleID;
    public string userVarID;
    public int userVarBit;

    public override void LoadEntry()
    {
        base.LoadEntry();

        // Text fields hold def IDs read with LoadString and the fallback "Missing".
        nameDefID = LoadString("LocalizedName", "Missing");
        factDefID = LoadString("LocalizedFactText", "Missing");

        factImages = LoadStringList("ImageRefArray", false);

        silhouetteDefID = LoadString("SilhouetteImageRef", "Missing");

        modelBundleID = LoadString("ModelBundleID", "Missing");
        userVarID = LoadString("UserVarRef", "Missing");
        userVarBit = LoadInt("UserVarBit");
    }
}

public class JourneyBookItemChartData : ChartDataObject<JourneyBookItemDef, JourneyBookItemChartData>
{

}
