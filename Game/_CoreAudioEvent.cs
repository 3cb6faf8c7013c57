/*
 * Runs a configured audio event. It first requests each mixer snapshot by mixer and snapshot name
 * and transitions to it when the coroutine delivers it. Then it plays each sound path through the
 * manager's default audio source.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class CoreAudioEvent
{
    [SerializeField] public PlaySoundAction[] soundsToPlay = null;
    [SerializeField] public MixerSnapshotAction[] mixerSnapshots = null;
    

    public void Execute(GameObject inParent)
    {
        if (mixerSnapshots != null)
        {
            for (int i = 0; i < mixerSnapshots.Length; ++i)
            {
                MixerSnapshotAction mixerSnapshot = mixerSnapshots[i];
                if (mixerSnapshot == null)
                    continue;

                // Only the mixer's name is taken from the assigned snapshot; the snapshot is
                // resolved again by name, with an empty mixer name when none is assigned.
                string mixerName = (mixerSnapshot.snapshot != null && mixerSnapshot.snapshot.audioMixer != null) ? mixerSnapshot.snapshot.audioMixer.name : string.Empty;
                AudioMixerSnapshot resolvedSnapshot = null;
                GCR.instance.StartCoroutine(CoreAudioManager.ResolveMixerSnapshot(
                        mixerName,
                        mixerSnapshot.snapshotName,
                        inParent,
                        delegate (AudioMixerSnapshot loadedAsset)
                        {
                            // Runs whenever the coroutine finishes, which may be after the sounds
                            // below have started.
                            resolvedSnapshot = loadedAsset;
                            if (resolvedSnapshot != null)
                                resolvedSnapshot.TransitionTo(mixerSnapshot.transitionTime);
                        }));
            }
        }

        if (soundsToPlay != null)
        {
            CoreAudioSource source = CoreAudioManager.DefaultAudioSource;
            // Without a default source every sound is skipped, though snapshot requests are
            // already running.
            if (source == null)
                return;

            for (int i = 0; i < soundsToPlay.Length; ++i)
            {
                PlaySoundAction action = soundsToPlay[i];
                if (action == null)
                    continue;

                if (string.IsNullOrEmpty(action.audioClipBundledAssetPath))
                    continue;

                // A group name makes the action's own mixer name apply; otherwise the source's
                // mixer is used with an empty group name.
                if (!string.IsNullOrEmpty(action.outputAudioMixerGroupName))
                    source.Play(0f, action.audioClipBundledAssetPath, action.audioMixerName, action.outputAudioMixerGroupName, 1f, null);
                else
                    source.Play(0f, action.audioClipBundledAssetPath, source.audioMixerName, string.Empty, 1f, null);
            }
        }
    }
}

[System.Serializable]
public class PlaySoundAction
{
    public AudioClip audioClip = null;
    public string audioClipBundledAssetPath = string.Empty;
    public string audioMixerName = string.Empty;
    public AudioMixerGroup outputMixerGroup = null;
    public string outputAudioMixerGroupName = string.Empty;
}

[System.Serializable]
public class MixerSnapshotAction
{
    public AudioMixerSnapshot snapshot = null;
    public float transitionTime = 0.5f;
    public string snapshotName = string.Empty;
}
