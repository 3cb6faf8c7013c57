/*
 * Drives the volcano scene over one timed run. Fog, sky and volcano colours blend from start to
 * end values, a series of lava objects switches stage by stage with a burst on each switch, and
 * phantom spew emission rates ramp up. Small phantoms are spewed in the first half and large ones
 * in the second. StartEnvironmentFX starts the run, Update advances it while the duration is
 * positive, and the run ends on StopEnvironmentFX or when the duration elapses. ActivateVolcano
 * and DeactivateVolcano start and stop the particle systems on their own, apart from the timed
 * blend.
 */
using UnityEngine;

public class FallingPhantomsEnvironmentFX : MonoBehaviour
{
    public Color fogColorStart;
    public Color fogColorEnd;
    public float fogDistStart;
    public float fogDistEnd;

    public Color skyStart;
    public Color skyEnd;
    public Renderer skyRenderer;

    public Renderer volcano1;
    public Color volcanoStart1;
    public Color volcanoEnd1;

    public Renderer volcano2;
    public Color volcanoStart2;
    public Color volcanoEnd2;

    public GameObject[] lavaObjs;

    public ParticleSystem volcanoSmoke;
    public ParticleSystem volcanoBurstContinuous;
    public ParticleSystem volcanoBurstBig;
    public ParticleSystem volcanoPhantomSpewSmall;
    public ParticleSystem volcanoPhantomSpewLarge;

    public ParticleSystem subPhantomSpewSmall;
    public ParticleSystem subPhantomSpewLarge;
    public ParticleSystem subVolcanoSmoke;

    public float phantomSmallRateStart;
    public float phantomSmallRateEnd;

    public float phantomLargeRateStart;
    public float phantomLargeRateEnd;

    /// <summary>
    /// A value of zero or less means no run is active; Update returns at once in that state.
    /// </summary>
    private float _duration = -1.0f;
    private float _timer;
    private float _lavaDuration;
    private int _currentLavaIndex;
    private float _largePhantomStartTime;

    public void StartEnvironmentFX(float inDuration)
    {
        _timer = 0.0f;
        _duration = inDuration;
        // Each lava stage gets an equal share of the run; for example, 60 s with 4 lava objects
        // gives 20 s per stage.
        _lavaDuration = Mathf.Max(0.0f, _duration / (lavaObjs.Length - 1));
        _currentLavaIndex = 0;
        // The switch from small to large phantoms happens halfway through the run.
        _largePhantomStartTime = _duration * 0.5f;
        ResetEnvironmentToStart();
    }

    public void StopEnvironmentFX()
    {
        _duration = -1.0f;
    }

    public void ResetEnvironmentToStart()
    {
        // Snaps every blended value and the lava stage back to their start state.
        BlendEnvironmentValues(0.0f, 0.0f);
        SetLava(0);
    }

    private void BlendEnvironmentValues(float inBlend, float inPhantomRateBlend)
    {
        RenderSettings.fogColor = Color.Lerp(fogColorStart, fogColorEnd, inBlend);
        RenderSettings.fogStartDistance = Mathf.Lerp(fogDistStart, fogDistEnd, inBlend);
        if (skyRenderer)
        {
            Material m = skyRenderer.material;
            if (m)
            {
                m.SetColor("_Color", Color.Lerp(skyStart, skyEnd, inBlend));    
            }    
        }

        if (volcano1)
        {
            Material m = volcano1.material;
            if (m)
            {
                m.SetColor("_Color", Color.Lerp(volcanoStart1,volcanoEnd1,inBlend));
            }
        }

        if (volcano2)
        {
            Material m = volcano2.material;
            if (m)
            {
                m.SetColor("_Color", Color.Lerp(volcanoStart2, volcanoEnd2, inBlend));
            }
        }

        // The choice between small and large spew is made on elapsed time, not on the blend value,
        // so the first half only ever sets the small rate and the second half only the large rate.
        if (_timer < _largePhantomStartTime)
        {
            //Small phantoms
            float phantomRate = Mathf.Lerp(phantomSmallRateStart, phantomSmallRateEnd, inPhantomRateBlend);
            subPhantomSpewSmall.SetEmissionRate(phantomRate);
        }
        else
        {
            //Large phantoms
            if (volcanoPhantomSpewLarge.isStopped)
            {
                volcanoPhantomSpewLarge.Play();
            }
            float phantomRate = Mathf.Lerp(phantomLargeRateStart, phantomLargeRateEnd, inPhantomRateBlend);
            subPhantomSpewLarge.SetEmissionRate(phantomRate);
        }
    }

    private void Update()
    {
        if (_duration <= 0.0f)
        {
            return;
        }

        _timer += Time.deltaTime;
        float percentDone = Mathf.Clamp01(_timer/_duration);
        // The phantom rate blend ramps 0 to 1 within each half and starts over at the halfway
        // mark; for example, with a 60 s run, a timer of 45 gives Repeat(45, 30) / 30 = 0.5.
        float phantomPercentDone = Mathf.Repeat(_timer, _largePhantomStartTime) / _largePhantomStartTime;
        BlendEnvironmentValues(percentDone, phantomPercentDone);
        // Rounding moves to the next stage halfway through each interval; for example, with 20 s
        // stages, a timer of 11 gives round(0.55) = 1.
        int lavaIndex = Mathf.RoundToInt(_timer / _lavaDuration);
        SetLava(lavaIndex);
        if (_timer >= _duration)
        {
            // The run ends only after this frame has applied the final blend at full completion.
            _duration = -1.0f;
        }
    }

    private void SetLava(int inIndex)
    {
        // The stage is clamped into the array before comparing, so a request beyond the last stage
        // keeps the last lava object shown.
        int lavaIndex = Mathf.Clamp(inIndex, 0, lavaObjs.Length-1);
        // A burst fires only when the stage actually changes, so it happens once per stage and not
        // on every frame.
        if (lavaIndex != _currentLavaIndex)
        {
            TriggerVolcanoBurst();
        }
        
        for (int i = 0; i < lavaObjs.Length; ++i)
        {
            // Exactly one lava object is active at a time: the one for the current stage.
            lavaObjs[i].SetActive(i == lavaIndex);
        }
        _currentLavaIndex = inIndex;
    }

    private void TriggerVolcanoBurst()
    {
        volcanoBurstBig.Play();
        //Check emitter's state
        bool emitterFlag = subVolcanoSmoke.isPlaying;
        // These 25 smoke particles are emitted directly, whether or not the emitter was playing.
        subVolcanoSmoke.Emit(25);
        //Keep emitter going (but may lose some particles bursted in this frame)
        if (emitterFlag)
        {
            subVolcanoSmoke.Play();
        }
    }

    public void ActivateVolcano()
    {
        // The opening burst fires first, and then the continuous smoke, eruption and small-phantom
        // spew are started.
        TriggerVolcanoBurst();
        volcanoSmoke.Play();
        volcanoBurstContinuous.Play();
        volcanoPhantomSpewSmall.Play();
    }

    public void DeactivateVolcano()
    {
        volcanoSmoke.Stop();
        volcanoSmoke.Clear();
        volcanoBurstBig.Stop();
        volcanoBurstBig.Clear();
        volcanoBurstContinuous.Stop();
        volcanoBurstContinuous.Clear();
        volcanoPhantomSpewSmall.Stop();
        volcanoPhantomSpewSmall.Clear();
        // Emission rates go back to their start values so the next run ramps up from the
        // beginning.
        subPhantomSpewSmall.SetEmissionRate(phantomSmallRateStart);
        volcanoPhantomSpewLarge.Stop();
        volcanoPhantomSpewLarge.Clear();
        subPhantomSpewLarge.SetEmissionRate(phantomLargeRateStart);
    }
}
