/*
 * Counts a UILabel's number from m_min up to m_max, or from m_max down to m_min, over m_time
 * seconds after an m_delay wait. Each frame it writes the floored value and plays a per-integer
 * tick or a final sound chosen by soundType. Reset caches the label and restarts the count, and
 * MStart calls it.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Tick : ManagedBehaviour
{
    public enum EDirection
    {
        COUNT_UP,      
        COUNT_DOWN
    };

    public enum ESOUNDTYPE
    {
        None,
        Bonus,
        GemTotal,
        New
    }

    public ESOUNDTYPE soundType = ESOUNDTYPE.None;
    public CoreAudioEvent onTickAudio;
    public CoreAudioEvent onFinalTickAudio;

    UILabel m_label;
    float m_current;
    public EDirection m_direction;
    public float m_time=1;
    public float m_timer=0;
    public float m_delayTimer=0;
    public float m_delay=0;
    public float m_min=0;
    public float m_max = 20000;

    public override void MStart()
    {
        base.MStart();
        // Reset must run before MUpdate, because it fetches the m_label that MUpdate writes to.
        Reset();
    }

    //Works on a second
    public void Reset()
    {
        m_label = gameObject.GetComponent<UILabel>();
	    switch(m_direction)
        {
            case EDirection.COUNT_UP:
                m_current = m_min;
                break;
            case EDirection.COUNT_DOWN:
                m_current = m_max;
                break;
        }
        m_timer = 0;
        m_delayTimer = 0;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Example: range 20000 over 1 second at 60 fps (dt about 0.0167) moves about 333 per
        // frame.
        float range = m_max - m_min;
        int beforeVal = Mathf.FloorToInt (m_current);
        float moveAmt = range / (m_time) * Time.deltaTime;

        // The delay counts up first, and the counting starts only on a frame after the delay has
        // been reached.
        if (m_delayTimer < m_delay)
        {
            m_delayTimer += Time.deltaTime;
        }
        else if(m_timer < m_time)
        {           
            m_timer += Time.deltaTime;
            switch(m_direction)
            {
                case EDirection.COUNT_UP:
                    m_current += moveAmt;
                    break;
                case EDirection.COUNT_DOWN:
                    m_current -= moveAmt;
                    break;
            }

            // Clamping keeps an overshoot on the last frame inside the range.
            m_current = Mathf.Clamp(m_current, m_min, m_max);
            int currentVal = Mathf.FloorToInt (m_current);
            // This compares with m_max, so the final sound plays on frames where a COUNT_UP value
            // sits at its top. Counting down plays only the per-step ticks.
            if (m_current >= m_max && m_min != m_max)
            {
                if(soundType == ESOUNDTYPE.Bonus)
                {
                    CoreAudioManager.PlayGemTickBonusFinal();
                }
                else if(soundType == ESOUNDTYPE.GemTotal)
                {
                    CoreAudioManager.PlayGemTickFinal();
                }
                else if(soundType == ESOUNDTYPE.New)
                {                    
                    CoreAudioManager.ExecuteEvent(gameObject, onFinalTickAudio);
                }
            }
            else if (beforeVal != currentVal)
            {
                if(soundType == ESOUNDTYPE.Bonus)
                {
                    CoreAudioManager.PlayGemTickBonus();
                }
                else if(soundType == ESOUNDTYPE.GemTotal)
                {
                    CoreAudioManager.PlayGemTick();
                }
                else if(soundType == ESOUNDTYPE.New)
                {
                    CoreAudioManager.ExecuteEvent(gameObject, onTickAudio);
                }
            }
            
        }

        // The label is written every frame, so it shows the start value during the delay.
        m_label.text = SharedUtils.FormatNumber(Mathf.FloorToInt (m_current));
    }
}
