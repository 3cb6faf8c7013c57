/*
 * Holds one audio entry read from chart columns: source bundle path, volume, looping, category,
 * instance limits and a list of clip IDs. The NonSerialized fields are playback state kept at
 * runtime and are never loaded from the chart. After loading, AudioChartData's Init coroutine
 * resolves each def's category ID to its AudioCategoryDef.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AudioDef : BaseDef {
    //external
    public string audioSourceFullBundleID;
    public float volume = 1;
    public bool looping;
    public List<string> clipDefIDs = new List<string>();
    public AudioRandomMode randomMode;
    public string categoryDefID = "";
    public float minTimeBetweenPlay = .1f;
    public int maxInstanceCount;
    public AudioInstanceLimitMode instanceLimitMode;
    public float delay;
    //internal
    [System.NonSerialized]
    public AudioCategoryDef runtimeCategoryDef;
    [System.NonSerialized]
    public List<int> runtimeAvailableRandomClips = new List<int>();
    [System.NonSerialized]
    public int runtimeLastPlayedClipIndex = -1;
    [System.NonSerialized]
    public float runtimeLastPlayedTime;
    [System.NonSerialized]
    public int runtimeInstanceCount;
    [System.NonSerialized]
    public bool runtimeModifiedByTool = false;

    public override void LoadEntry()
    {
        base.LoadEntry();
        // The source path is built by prefixing Audio/Sources/ to the column value, then
        // normalized as a bundle ID.
        audioSourceFullBundleID = BundleManager.RepairBundleIDString("Audio/Sources/" + LoadString("AudioSourceBundleID"));
        volume = LoadFloat("Volume");
		looping = LoadBool("Looping", false);
        categoryDefID = LoadString("Category");
        maxInstanceCount = LoadInt("MaxInstanceCount");
        minTimeBetweenPlay = LoadFloat("MinTimeBetweenPlay");
        // Cleared first so that loading the entry again replaces the clip list instead of
        // appending to it.
        clipDefIDs.Clear();
        // The Clips column separates IDs with '&', so "a&b" gives two entries.
        string[] s = LoadString("Clips").Split('&');
        for (int i = 0; i < s.Length; i++) clipDefIDs.Add(s[i]);
        randomMode = (AudioRandomMode)LoadInt("RandomMode");
        instanceLimitMode = (AudioInstanceLimitMode)LoadInt("InstanceLimitMode");
    }
}

public class AudioChartData : ChartDataObject<AudioDef, AudioChartData> {
    public IEnumerator Init()
    {
        for (int i = 0; i < defList.Count; i++)
        {
            AudioDef cDef = defList[i];
            cDef.runtimeCategoryDef = AudioCategoryChartData.GetDefWithDefID(cDef.categoryDefID, false);
        }
        yield break;
    }
}
