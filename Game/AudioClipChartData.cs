/*
 * Chart table of AudioClipDef entries, with bundles rooted under Audio/Sounds/.
 */
using UnityEngine;

public class AudioClipChartData : ChartDataObject<AudioClipDef, AudioClipChartData> {
    public override string BundleRoot {
        get {
            return "Audio/Sounds/";
        }
    }
}
