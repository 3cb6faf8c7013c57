/// <summary>
/// Gives the minigame one static play method per sound, each going through the shared instance
/// inherited from MiniGameAudio to the private Play helper. A call is dropped silently when there
/// is no live instance or when that slot has no source assigned, so gameplay code can fire sounds
/// without checking anything first. The clock, the environment effects, the phantoms and the bonus
/// gems all trigger their sounds through these methods.
/// </summary>
public class FallingPhantomsAudio : MiniGameAudio<FallingPhantomsAudio>
{
    /// <summary>
    /// Sound slots are set in the inspector; any slot left empty is skipped by Play rather than
    /// raising an error.
    /// </summary>
    public CoreAudioSource DeathLarge;
    public CoreAudioSource DeathSmall;
    public CoreAudioSource Eruption;
    public CoreAudioSource FallSmall;
    public CoreAudioSource FallLarge;
    public CoreAudioSource FlameSmall;
    public CoreAudioSource FlameLarge;
    public CoreAudioSource GemBagDrop;
    public CoreAudioSource GemNew;
    public CoreAudioSource PlaytimeTick;
    public CoreAudioSource PlaytimeTickred;
    public CoreAudioSource PlaytimeUp;
    public CoreAudioSource PopupGameOver;
    public CoreAudioSource PopupGo;
    public CoreAudioSource PopupReadySet;
    public CoreAudioSource StingerDeath;
	public CoreAudioSource FunFact;

    public static void PlayDeathLarge()
    {

        // Without a live instance there is nothing to play through, so the request is dropped
        // instead of dereferencing null.
        if (instance == null) { return; }
        instance.Play(instance.DeathLarge);

    }

    public static void PlayDeathSmall()
    {

        if (instance == null) { return; }
        instance.Play(instance.DeathSmall);

    }

    public static void PlayEruption()
    {

        if (instance == null) { return; }
        instance.Play(instance.Eruption);

    }

    public static void PlayFallSmall()
    {

        if (instance == null) { return; }
        instance.Play(instance.FallSmall);

    }

    public static void PlayFallLarge()
    {

        if (instance == null) { return; }
        instance.Play(instance.FallLarge);

    }

    public static void PlayFlameSmall()
    {

        if (instance == null) { return; }
        instance.Play(instance.FlameSmall);

    }

    public static void PlayFlameLarge()
    {

        if (instance == null) { return; }
        instance.Play(instance.FlameLarge);

    }

    public static void PlayGemBagDrop()
    {

        if (instance == null) { return; }
        instance.Play(instance.GemBagDrop);

    }
    public static void PlayGemNew()
    {

        if (instance == null) { return; }
        instance.Play(instance.GemNew);

    }
    public static void PlayPlaytimeTick()
    {

        if (instance == null) { return; }
        instance.Play(instance.PlaytimeTick);

    }
    public static void PlayPlaytimeTickred()
    {

        if (instance == null) { return; }
        instance.Play(instance.PlaytimeTickred);

    }

    public static void PlayPlaytimeUp()
    {

        if (instance == null) { return; }
        instance.Play(instance.PlaytimeUp);

    }

    public static void PlayPopupGameOver()
    {

        if (instance == null) { return; }
        instance.Play(instance.PopupGameOver);

    }

    public static void PlayPopupGo()
    {

        if (instance == null) { return; }
        instance.Play(instance.PopupGo);

    }

    public static void PlayPopupReadySet()
    {

        if (instance == null) { return; }
        instance.Play(instance.PopupReadySet);

    }

    public static void PlayStingerDeath()
    {

        if (instance == null) { return; }
        instance.Play(instance.StingerDeath);

    }

    /// <summary>
    /// Works like every other entry: it plays only if both the instance and the FunFact slot exist.
    /// </summary>
    public static void PlayFunFact()
    {
        if (instance == null) { return; }
        instance.Play(instance.FunFact);

    }

    /// <summary>
    /// Shared by every static entry point, so the null check on the slot is done in one place.
    /// </summary>
    private void Play(CoreAudioSource inSource)
    {

        if (inSource == null) { return; }
        // Each sound goes through this one call with the same fixed arguments, so any difference
        // between sounds comes from the CoreAudioSource assigned to the slot.
        inSource.Play(0.0f, string.Empty, string.Empty, string.Empty, 1.0f, null);
    }
}
