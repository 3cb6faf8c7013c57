/*
 * Music track defs read volume and fade-in and fade-out times from their chart row on load; the
 * chart names the bundle root for music assets.
 */
using UnityEngine;


using System;

#pragma warning disable 0649, 0168

// Purpose:  Used to store all information about a music track.
//

[Serializable]
public class AudioMusicDef : BundledDef {
	public float volume=1;
	public float fadeInTime;
	public float fadeOutTime;
	
	/// <summary>
	/// Not serialized, so this flag is never written out with the def.
	/// </summary>
	[NonSerialized]
	public bool runtimeModifiedByTool = false;

	public AudioMusicDef() {
	}
	
	public override void LoadEntry() {
		base.LoadEntry();
		
		volume = LoadFloat("Volume");
		fadeInTime = LoadFloat("FadeInTime");
		fadeOutTime = LoadFloat("FadeOutTime");
	}
}

public class AudioMusicChartData : ChartDataObject<AudioMusicDef, AudioMusicChartData> {
	public AudioMusicChartData() {
	}

	public override string BundleRoot { get { return "Audio/Music/"; } }
}
