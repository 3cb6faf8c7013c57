/*
 * Static helpers that look up a den's music through the audio manager's den music mapping, then
 * either preview it temporarily or override the scene music; ResumeOriginalMusic restores the
 * scene's own track.
 */
using UnityEngine;

[AddComponentMenu("Audio/DenMusicSwitcher")]
public class DenMusicSwitcher : ManagedBehaviour
{
	public static void PreviewDenMusic (string inAudioDefId)
	{
		CoreAudioSource denMusic = ResolveMapping(inAudioDefId);
		if( denMusic != null ) {
			CoreSceneMusic.PlayTemporaryMusic( denMusic.bundledAssetsAudioClipPath, denMusic.audioMixerName, denMusic.outputAudioMixerGroupName );
		}
	}
	
	public static void SetDenMusic (string inAudioDefId) 
	{
		CoreAudioSource denMusic = ResolveMapping(inAudioDefId);
		if( denMusic != null ) {
			CoreSceneMusic.OverrideSceneMusic( denMusic.bundledAssetsAudioClipPath, denMusic.audioMixerName, denMusic.outputAudioMixerGroupName );
		}
	}
	
	public static void ResumeOriginalMusic() 
	{
		CoreSceneMusic.ResumeOriginalMusic();
	}
	
	private static CoreAudioSource ResolveMapping( string inAudioDefId )
	{
		// The lookup yields null when there is no core audio manager or mapping, so both play
		// methods then do nothing.
		if(CoreAudioManager.coreInstance != null &&
		   AJPWAudioManager.instance.denMusicMapping != null)
		{
			return AJPWAudioManager.instance.denMusicMapping.GetMusic (inAudioDefId);
		}
		return null;
	}
	
}
