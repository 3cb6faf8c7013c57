using UnityEngine;

public class MiniGameAudioBase : MonoBehaviour
{
    /// <summary>
    /// Music clips that should play during level gameplay. Plays a different music track
    /// per level, and loops when no music tracks remain.
    /// </summary>
    [SerializeField]
    protected CoreAudioClip[] _perLevelMusic;

    /// <summary>
    /// Splash screen music clip.
    /// </summary>
    [SerializeField]
    protected CoreAudioClip _splashScreenMusic;

    /// <summary>
    /// Music audiosource that plays when the user succeeds during level gameplay.
    /// </summary>
    [SerializeField]
    public CoreAudioSource _resultsSucceed;

    /// <summary>
    /// Music audiosource that plays when the user fails during level gameplay.
    /// </summary>
    [SerializeField]
    public CoreAudioSource _resultsFail;

    /// <summary>
    /// Base instance of MiniGameAudioBase.
    /// </summary>
    public static MiniGameAudioBase baseInstance;

    /// <summary>
    /// Set the base instance.
    /// </summary>
    private void Awake()
    {
        // The last object to wake overwrites this, so only one audio manager is addressed at a
        // time.
        baseInstance = this;
    }

    /// <summary>
    /// Plays a track per level track.
    /// </summary>
    /// <param name="inLevelIndex">The index of the level that will determine what music track to play.</param>
    public static void PlayMusic(int inLevelIndex)
    {
        if (baseInstance != null)
        {
            baseInstance.PlayLevelMusic(inLevelIndex);
        }
    }

    /// <summary>
    /// Resumes playing the level music track.
    /// </summary>
    public static void PlayMusic()
    {
        // Restarts the scene music only when nothing is playing, so an already playing track is
        // not cut off.
        if (!CoreSceneMusic.IsPlaying)
        {
            CoreSceneMusic.Restart();
        }
    }

    /// <summary>
    /// Stops playing the level music track.
    /// </summary>
    public static void StopMusic()
    {
        CoreSceneMusic.Stop();
    }

    /// <summary>
    /// Pauses playing the level music track.
    /// </summary>
    public static void PauseMusic()
    {
        CoreSceneMusic.Pause();
    }

    /// <summary>
    /// Plays the level music track we were playing before Pause was called.
    /// </summary>
    public static void UnPauseMusic()
    {
        CoreSceneMusic.Resume();
    }

    /// <summary>
    /// Plays the splash screen music track.
    /// </summary>
    public static void PlaySplashMusic()
    {
        if (baseInstance && baseInstance._splashScreenMusic != null)
        {
            CoreSceneMusic.PlayTemporaryMusic(baseInstance._splashScreenMusic.bundledAssetsAudioClipPath, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Stops playing the splash screen track.
    /// </summary>
    public static void StopSplashMusic()
    {
        if (baseInstance && baseInstance._splashScreenMusic != null)
        {
            // Stops whatever scene music is playing, not only the splash track, and only when a
            // splash clip is assigned.
            CoreSceneMusic.Stop();
        }
    }

    /// <summary>
    /// Plays Result music for when the user has passed a level.
    /// </summary>
    public static void PlayResultsSucceed()
    {
        if (baseInstance != null && baseInstance._resultsSucceed != null)
        {
            // Level music is stopped before the success result plays; the fail path does not stop
            // it.
            CoreSceneMusic.Stop();
            baseInstance._resultsSucceed.Play(0, string.Empty, string.Empty, string.Empty, 1, null);
        }
    }

    /// <summary>
    /// Plays Result music for when the user has failed a level.
    /// </summary>
    public static void PlayResultsFail()
    {
        if (baseInstance != null && baseInstance._resultsFail != null)
        {
            baseInstance._resultsFail.Play(0, string.Empty, string.Empty, string.Empty, 1, null);
        }
    }

    /// <summary>
    /// Plays a sound of the audio chart through the audio manager; null when there is none.
    /// </summary>
    public static RuntimeAudioObject PlaySound(string inDefID, Vector3 inPosition, Transform inParent, float inDelay, bool inUsePosition, AudioSource inCustomAudioSource, System.Action<RuntimeAudioObject> inOnFinish, bool inCloneCustomAudioSource)
    {
        if (AudioManager.instance == null)
        {
            return null;
        }
        return AudioManager.instance.PlaySound(inDefID, inPosition, inParent, inDelay, inUsePosition, inCustomAudioSource, inOnFinish, inCloneCustomAudioSource);
    }

    /// <summary>
    /// Plays a sound that loops until its object is stopped.
    /// </summary>
    public static RuntimeAudioObject PlayLoopingSound(string inDefID, Vector3 inPosition, Transform inParent, float inDelay, bool inUsePosition, AudioSource inCustomAudioSource, System.Action<RuntimeAudioObject> inOnFinish, bool inCloneCustomAudioSource)
    {
        RuntimeAudioObject audioObject = PlaySound(inDefID, inPosition, inParent, inDelay, inUsePosition, inCustomAudioSource, inOnFinish, inCloneCustomAudioSource);
        if (audioObject != null && audioObject.audioSource != null)
        {
            audioObject.audioSource.loop = true;
        }
        return audioObject;
    }

    /// <summary>
    /// Stop all music.
    /// </summary>
    public static void StopAllMusic()
    {
        CoreSceneMusic.Stop();
    }

    /// <summary>
    /// Play a level music track by index
    /// </summary>
    /// <param name="inLevelIndex">Level index</param>
    private void PlayLevelMusic(int inLevelIndex)
    {
        int tMaxLengthMusic = _perLevelMusic.Length;

        //Nothing to play
        if (tMaxLengthMusic <= 0)
        {
            return;
        }

        int tArrayIndex = 0;

        //Level index is within range
        if (inLevelIndex < tMaxLengthMusic)
        {
            // A negative level index passes this check and would index out of range.
            tArrayIndex = inLevelIndex;
        }
        //Level index has loop back around
        else
        {
            int tDivisions = inLevelIndex / tMaxLengthMusic;
            // Wraps the index around the track list, e.g. 3 tracks and level 7 give 7 - 3*2 = 1.
            tArrayIndex = inLevelIndex - (tMaxLengthMusic * tDivisions);
        }

        CoreSceneMusic.PlayTemporaryMusic(_perLevelMusic[tArrayIndex].bundledAssetsAudioClipPath, string.Empty, string.Empty);
    }

}
