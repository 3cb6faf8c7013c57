/*
 * Each time this is enabled, it disables the first BoxCollider on this object or its children. It
 * turns the collider back on after timeToEnable seconds, counted down in MUpdate.
 */
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EnableColliderOverTime : ManagedBehaviour
{
    public float timeToEnable = 1;

    private float _enableTimer;

    private BoxCollider _collider;

    public override void MOnEnable()
    {
        base.MOnEnable();

        _enableTimer = timeToEnable;

        _collider = gameObject.GetComponentInChildren<BoxCollider>();
        
        ToggleCollider(false);
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // A timeToEnable of zero or less never starts the countdown, so the collider stays
        // disabled.
        if (_enableTimer > 0)
        {
            _enableTimer -= Time.deltaTime;

            if (_enableTimer <= 0)
            {
                ToggleCollider(true);
            }
        }
    }

    private void ToggleCollider(bool inValue)
    {
        if(_collider != null)
        {
            _collider.enabled = inValue;
        }
        else
        {
            Dbg.LogError("Collider is NULL!", this);
        }
    }
}
