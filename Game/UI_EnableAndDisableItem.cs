/*
 * Blinks objectToActivate. Each enable hides it, and a countdown in MUpdate then alternately shows
 * it for timeTillDisable seconds and hides it for activateFrequency seconds. For example, with
 * activateFrequency 5 and timeTillDisable 1, the object is hidden 5 s, shown 1 s, hidden 5 s, and
 * so on.
 */
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnableAndDisableItem : ManagedBehaviour
{
    public GameObject objectToActivate;
    [Header("Start Delay")]
    public float delayMin;
    public float delayMax;

    public float activateFrequency = 5;

    public float timeTillDisable = 1;

    private float _timer;

    public override void MOnEnable()
    {
        base.MOnEnable();

        SharedUtils.SetActiveUI(objectToActivate, false);
        
        _timer = activateFrequency;

        // The random delay is only added when both bounds are non-zero, so delayMin 0 and delayMax
        // 3 adds nothing.
        if(delayMin != 0 && delayMax != 0)
        {
            var delay = UnityEngine.Random.Range(delayMin, delayMax);

            // The delay lengthens the first hidden interval only; later ones last activateFrequency.
            _timer += delay;
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if(_timer >= 0)
        {
            _timer -= Time.deltaTime;

            if(_timer <= 0)
            {
                if (objectToActivate.activeSelf)
                {
                    ToggleActive(false);
                }
                else
                {
                    ToggleActive(true);  
                }
            }
        }
    }

    private void ToggleActive(bool inValue)
    {
        SharedUtils.SetActiveUI(objectToActivate, inValue);

        if (inValue)
        {
            // With timeTillDisable zero or less the timer is not reset. Once it is below zero,
            // MUpdate stops counting and the object stays shown.
            if (timeTillDisable > 0)
            {
                _timer = timeTillDisable;
            }
        }
        else
        {
            _timer = activateFrequency;
        }
        
    }
}
