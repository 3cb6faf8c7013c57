/*
 * Casts the shared MiniGameAudioBase instance to T; null if unset or not a T.
 */
using UnityEngine;

public class MiniGameAudio<T> : MiniGameAudioBase where T : class {

    /// <summary>
    /// Instance of MiniGameAudio.
    /// </summary>
    public static T instance
    {
        get
        {
            return MiniGameAudioBase.baseInstance as T;
        }
    }
}
