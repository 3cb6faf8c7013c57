using System.Collections.Generic;
using UnityEngine;

public class DenMusicMapping : ScriptableObject {
	[SerializeField]
	private DenMusicMapEntry[] denMusicMaps = new DenMusicMapEntry[0];
	
	/// <summary>
	/// Determines the "Den Sound" for the specified den.
	/// </summary>
	/// <returns>The den music, or null if none is mapped.</returns>
	/// <param name="inAudioDefID"> The DenAudioDefID which is the same value from the HomeData "DenTypeDef" value in the JSON data structure. Used to look up audio mappings.</param> 
	public CoreAudioSource GetMusic(string inAudioDefID)
	{
		if(denMusicMaps != null){
			for(int i=0; i<denMusicMaps.Length;++i){
				DenMusicMapEntry mapEntry = denMusicMaps[i];
				if(mapEntry != null) {
					// First entry whose id matches wins; null entries are skipped, and no match
					// returns null.
					if(mapEntry.denAudioDefID == inAudioDefID) {
						return mapEntry.musicFile;
					}
				}
			}	
		}
		return null;
	}

	public Dictionary<string, CoreAudioSource> GetMappings () {
		// Duplicate ids keep the first mapping; a null entry or null id throws here.
		Dictionary<string, CoreAudioSource> mapppings = new Dictionary<string, CoreAudioSource>(denMusicMaps.Length);
		for(int i=0;i<denMusicMaps.Length;i++)
		{
			DenMusicMapEntry currMapping = denMusicMaps[i];
			if(!mapppings.ContainsKey (currMapping.denAudioDefID)) {
				mapppings.Add( currMapping.denAudioDefID, currMapping.musicFile );
			}
		}
		return mapppings;
	}
}

[System.Serializable]
public class DenMusicMapEntry {
	public string name;
	[SerializeField]
	public CoreAudioSource musicFile;
	[RootSelector("DenAudioDefID", "DenAudioChartData", false, true)]
	public string denAudioDefID;
}
