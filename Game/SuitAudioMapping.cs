/*
 * Asset that maps accessory-set def ids to suit audio sources and music-muting flags, looked up by
 * exact id.
 */
using UnityEngine;

public class SuitAudioMapping : ScriptableObject
{
	[SerializeField]
	private SuitAudioMapEntry[] suitAudioMaps = new SuitAudioMapEntry[0];

	public SuitAudioMapEntry GetSuitAudio(string inAudioDefID)
	{
		if(suitAudioMaps != null)
		{
			for(int i = 0; i < suitAudioMaps.Length; ++i)
			{
				SuitAudioMapEntry audioMap = suitAudioMaps[i];
				// Linear search that skips null slots and returns the first exact match, or null
				// when none matches.
				if(audioMap != null && audioMap.suitAudioDefID == inAudioDefID)
				{
					return audioMap;
				}
			}
		}

		return null;
	}

	public SuitAudioMapEntry[] GetMappings()
	{
		// Returns the stored array itself, so changes made by callers affect this asset.
		return suitAudioMaps;
	}
}

[System.Serializable]
public class SuitAudioMapEntry
{
	public string name;
	[RootSelector("AvatarAccessorySetDefID", "AvatarAccessorySetChartData", false, true)]
	public string suitAudioDefID;
	[SerializeField]
	public CoreAudioSource onStart;
	[SerializeField]
	public CoreAudioSource onLoop;
	[SerializeField]
	public CoreAudioSource onStop;
	[SerializeField]
	public bool muteMusic;
	[SerializeField]
	public bool muteMinigameMusic;
}
