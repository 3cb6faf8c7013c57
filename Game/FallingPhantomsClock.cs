/*
 * Runs a round clock whose hand steps around one full turn in fixed ticks over totalTime. It plays
 * a tick sound on every second tick and starts a throb and colour cycle once warningTime is
 * reached. It plays the time-up sound and stops when the total is hit. StartClock must be called
 * before Update does anything, because it computes the per-tick angle and sets the running flag.
 */
using UnityEngine;

public class FallingPhantomsClock : MonoBehaviour
{
    public GameObject clockHand;
    public Animator clockAnimator;
    public Gradient warningColorChange;
    public Renderer clockRenderer;
    public float totalTime = 60.0f;
    public float warningTime = 15.0f;
    public float tickRate = 0.5f;
    public float warningColorCyleTime = 0.5f;
    private float _time;
    private bool _started;
    private float _degreesPerTick;

    public void StartClock()
    {
        // Splits one turn across all ticks; for example, 60 s at 0.5 s per tick gives 120 ticks of
        // 3 degrees each.
        _degreesPerTick = 360.0f / Mathf.CeilToInt(totalTime/tickRate);
        ResetClock();
        _started = true;
    }

    public void ResetClock(bool resetClockPosition = false)
    {
        _time = 0.0f;
        _started = false;
        Vector3 rot = clockHand.transform.localEulerAngles;
        rot.z = 0.0f;
        clockHand.transform.localEulerAngles = rot;
        if (clockRenderer)
        {
            // A reset restores the first gradient colour, clearing any warning tint.
            clockRenderer.material.SetColor("_Color", warningColorChange.Evaluate(0.0f));
        }
        if (clockAnimator && resetClockPosition)
        {
            clockAnimator.Play("None");
        }
    }

    private void Update()
    {
        if (!_started)
        {
            return;
        }

        float oldTime = _time;
        _time += Time.deltaTime;
        // Time is clamped and the clock stops, but this frame still finishes updating the colour
        // and the hand below.
        if (_time >= totalTime)
        {
            _time = totalTime;
            _started = false;
            FallingPhantomsAudio.PlayPlaytimeUp();
        }

        float colorChangeBlend = 0.0f;
        // The throb trigger fires only on the frame that crosses warningTime; on that frame the
        // colour blend stays at 0.
        if (oldTime < warningTime && _time >= warningTime)
        {
            clockAnimator.SetTrigger("Throb");
        }
        else if (_time >= warningTime)
        {
            // Cycles 0 to 1 once per warningColorCyleTime; for example, at 16.2 s with a 15 s
            // warning and a 0.5 s cycle, Repeat(1.2, 0.5) = 0.2 gives a blend of 0.4.
            colorChangeBlend = Mathf.Repeat(_time - warningTime, warningColorCyleTime) / warningColorCyleTime;
        }

        if (clockRenderer)
        {
            clockRenderer.material.SetColor("_Color",warningColorChange.Evaluate(colorChangeBlend));
        }

        if (clockHand)
        {
            //Clamp to tick intervals
            int numTicks = Mathf.CeilToInt(_time/tickRate);
            Vector3 rot = clockHand.transform.eulerAngles;
            // The hand turns backward from 360 in whole ticks; for example, at 1.2 s with 0.5 s
            // ticks, ceil(2.4) = 3 ticks gives 351 degrees.
            rot.z = 360.0f - numTicks * _degreesPerTick;
            clockHand.transform.eulerAngles = rot;
            int numTicksOld = Mathf.CeilToInt(oldTime/tickRate);
            // A sound plays only when the tick count changes to an even number, so with 0.5 s
            // ticks it sounds once per second.
            if (numTicksOld != numTicks && numTicks % 2 == 0)
            {
                if (_time >= warningTime)
                {
                    FallingPhantomsAudio.PlayPlaytimeTickred();
                }
                else
                {
                    FallingPhantomsAudio.PlayPlaytimeTick();
                }
            }
        }
    }

    public void ShowClock()
    {
        clockAnimator.SetTrigger("Start");
    }
}
