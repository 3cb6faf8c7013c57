/*
 * Plays a suit's start, loop and stop sounds through one shared player. It registers itself
 * statically in MStart and clears itself in MOnDestroy; until it registers, the static Start and
 * Stop calls do nothing. Each kind of sound reuses its own source instance, kept in a field and
 * replaced through a ref parameter when the clip changes. A suit's mute flags make its loop sound
 * stand in as temporary scene music, and stopping restores the original music.
 */
using UnityEngine;

[AddComponentMenu("Audio/SuitAudioPlayer")]
public class SuitAudioPlayer : ManagedBehaviour
{
	private static SuitAudioPlayer _instance = null;
	private CoreAudioSource _startAudioSource;
	private CoreAudioSource _loopAudioSource;
	private CoreAudioSource _stopAudioSource;

	private static bool isMinigame
	{
		get
		{
			if(RoomManager.instance != null && RoomManager.instance.CurrentLevelDef != null)
			{
				// Counts as a minigame for minigame levels and for one specific party level id.
				if(RoomManager.instance.CurrentLevelDef.levelType == ELevelType.MINIGAME || (RoomManager.instance.CurrentLevelDef.defID == "29837" && RoomManager.instance.CurrentLevelDef.levelType == ELevelType.PARTY))
				{
					return true;
				}
			}
			return false;
		}
	}

	public static bool StartSuitAudio(string inAvatarAccessorySetDefId)
	{
		if(_instance == null || CoreAudioManager.coreInstance == null || AJPWAudioManager.instance.suitAudioMapping == null)
		{
			return false;
		}
		SuitAudioMapEntry audioMapping = AJPWAudioManager.instance.suitAudioMapping.GetSuitAudio(inAvatarAccessorySetDefId);
		if(audioMapping != null)
		{
			SuitAudioPlayer.PlaySuitAudio(ref _instance._startAudioSource, audioMapping.onStart);
			// In a minigame only muteMinigameMusic swaps the music, elsewhere only muteMusic. For
			// example, muteMusic set alone inside a minigame plays neither temporary music nor the
			// loop, just the start sound.
			if(isMinigame)
			{
				if(audioMapping.muteMinigameMusic)
				{
					CoreSceneMusic.PlayTemporaryMusic(audioMapping.onLoop.bundledAssetsAudioClipPath, audioMapping.onLoop.audioMixerName, audioMapping.onLoop.outputAudioMixerGroupName);
				}
			}
			else if(audioMapping.muteMusic)
			{
				CoreSceneMusic.PlayTemporaryMusic(audioMapping.onLoop.bundledAssetsAudioClipPath, audioMapping.onLoop.audioMixerName, audioMapping.onLoop.outputAudioMixerGroupName);
			}
			if(!audioMapping.muteMusic && !audioMapping.muteMinigameMusic)
			{
				SuitAudioPlayer.PlaySuitAudio(ref _instance._loopAudioSource, audioMapping.onLoop);
			}
			return true;
		}

		return false;
	}

	public static void StopSuitAudio(string inAvatarAccessorySetDefId)
	{
		if(_instance != null)
		{
			// Start and loop sounds stop even when no mapping matches the id.
			CoreAudioManager.StopSound(_instance._startAudioSource);
			CoreAudioManager.StopSound(_instance._loopAudioSource);
			if(CoreAudioManager.coreInstance != null && AJPWAudioManager.instance.suitAudioMapping != null)
			{
				SuitAudioMapEntry audioMapping = AJPWAudioManager.instance.suitAudioMapping.GetSuitAudio(inAvatarAccessorySetDefId);
				if(audioMapping != null)
				{
					if(isMinigame)
					{
						if(audioMapping.muteMinigameMusic)
						{
							CoreSceneMusic.ResumeOriginalMusic();
						}
					}
					else if(audioMapping.muteMusic)
					{
						CoreSceneMusic.ResumeOriginalMusic();
					}
					if(!audioMapping.muteMusic && !audioMapping.muteMinigameMusic)
					{
						SuitAudioPlayer.PlaySuitAudio(ref _instance._stopAudioSource, audioMapping.onStop);
					}
				}
			}
		}
	}

	private static void PlaySuitAudio(ref CoreAudioSource inSource, CoreAudioSource inPrefab)
	{
		if(_instance == null || inPrefab == null)
		{
			return;
		}
		// The source is reused as long as it plays the same clip path; otherwise a fresh copy of
		// the prefab is made.
		if(inSource == null)
		{
			inSource = GameObject.Instantiate(inPrefab);
			inSource.transform.parent = _instance.transform;
		}
		else if(inSource.bundledAssetsAudioClipPath != inPrefab.bundledAssetsAudioClipPath)
		{
			GameObject.Destroy(inSource);
			inSource = GameObject.Instantiate(inPrefab);
		}
		CoreAudioManager.PlaySound(inSource, 0f);
	}

	public override void MStart()
	{
		base.MStart();
		_instance = this;
	}
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        _instance = null;
    }
}
