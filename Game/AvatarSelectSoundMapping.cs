using System.Collections.Generic;
using UnityEngine;

public class AvatarSelectSoundMapping : ScriptableObject {
	[SerializeField]
	private AvatarSelectSound[] avatarSelectSounds = new AvatarSelectSound[0];
	
	/// <summary>
	/// Determines the select sound for the specified avatar.
	/// </summary>
	/// <returns>The select sound, or null if none is mapped.</returns>
	/// <param name="inAvatarName">The avatar name used to look up audio mappings.</param> 
	public CoreAudioSource GetAudioSource(string inAvatarName)
	{
		// Linear search; the first entry with a matching name wins and null entries are skipped.
		if(avatarSelectSounds != null){
			for(int i=0; i<avatarSelectSounds.Length;++i){
				AvatarSelectSound mapEntry = avatarSelectSounds[i];
				if(mapEntry != null) {
					if(mapEntry.AvatarName == inAvatarName) {
						return mapEntry.SelectSound;
					}
				}
			}	
		}
		return null;
	}

	public Dictionary<string, CoreAudioSource> GetMappings () {
		// Duplicate names keep the first sound, matching GetAudioSource; unlike it, a null entry
		// here throws.
		Dictionary<string, CoreAudioSource> mapppings = new Dictionary<string, CoreAudioSource>(avatarSelectSounds.Length);
		for(int i=0;i<avatarSelectSounds.Length;i++)
		{
			AvatarSelectSound currMapping = avatarSelectSounds[i];
			if(!mapppings.ContainsKey (currMapping.AvatarName)) {
				mapppings.Add( currMapping.AvatarName, currMapping.SelectSound );
			}
		}
		return mapppings;
	}
}

[System.Serializable]
public class AvatarSelectSound {
	[RootSelector("AvatarName", "AvatarChartData", true, true)]
	public string AvatarName;
	[SerializeField]
	public CoreAudioSource SelectSound;
}
