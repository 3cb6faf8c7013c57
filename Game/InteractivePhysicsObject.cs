/*
 * Pushes a rigidbody with a steady force on every managed update and adds an extra acceleration on
 * each collision, chosen by the other object's layer. MStart can tint all renderers with one
 * random entry of colors. SetRigidbody fetches the Rigidbody on its first call and on later calls
 * wakes it if it is sleeping, so the steady force keeps acting. A collision applies every
 * ImpactInfo whose mask holds the other object's layer, or impactInfoDefault when none does.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractivePhysicsObject : Interactive
{
    // Random Color Effect

    public bool useRandomColor;
    public Color[] colors;
    public Vector3 forceDirection = new Vector3(0f, -1f, 0f);
    public float forceMultiplier = 1f;

    /// <summary>
    /// Per-mask collision response: an acceleration of direction times multiplier, plus an optional
    /// sound at the first contact point.
    /// </summary>
    [System.Serializable]
    public class ImpactInfo
    {
        public LayerMask layerImpact;
        public CoreAudioSource impactAudioSource;
        public Vector3 layerImpactForceDirection = new Vector3(0f, 1f, 0f);
        public float layerImpactForceMultiplier = 1f;
    }

    // Rigidbody Object

    private Rigidbody _rigidbody;
    public ImpactInfo impactInfoDefault;
    public ImpactInfo[] impactInfo;

    public override void MStart()
    {
        base.MStart();
        if (useRandomColor)
        {
            // One index serves the whole object, so every renderer gets the same color.
            int indexColor = SharedUtils.Randomize(0, colors.Length - 1);
            List<Renderer> renderer = gameObject.transform.GetAllComponentsOfType<Renderer>();
            for (int i = 0; i < renderer.Count; i++)
            {
                Renderer r = renderer[i];
                r.material.SetColor("_Color", colors[indexColor]);
            }
        }
    }

    private void SetRigidbody()
    {
        if (_rigidbody == null)
        {
            _rigidbody = gameObject.GetComponent<Rigidbody>();
        }
        else
        {
            if (_rigidbody.IsSleeping())
            {
                _rigidbody.WakeUp();
            }
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();
        SetRigidbody();
        // The default mode is ForceMode.Force, a continuous push of (0, -1, 0) times 1 unless the
        // fields change.
        _rigidbody.AddForce(forceDirection * forceMultiplier);
    }

    void OnCollisionEnter(Collision inCollision)
    {
        SetRigidbody();
        bool impacted = false;
        for (int i = 0; i < impactInfo.Length; i++)
        {
            ImpactInfo info = impactInfo[i];
            // Each entry's mask is tested for the bit of the other object's layer.
            int otherLayer = inCollision.gameObject.layer;
            // Example: layer 8 is bit 256, so a mask of 768 (layers 8 and 9) matches it.
            if ((info.layerImpact.value & (1 << otherLayer)) != 0)
            {
                impacted = true;
                _rigidbody.AddForce(info.layerImpactForceDirection * info.layerImpactForceMultiplier, ForceMode.Acceleration);
                if (info.impactAudioSource) { CoreAudioManager.PlaySound(info.impactAudioSource, inCollision.contacts[0].point, 0f); }
            }
        }
        if(!impacted)
        {
            _rigidbody.AddForce(impactInfoDefault.layerImpactForceDirection * impactInfoDefault.layerImpactForceMultiplier, ForceMode.Acceleration);
            if ((inCollision.contacts.Length > 0) && impactInfoDefault.impactAudioSource)
            {
                CoreAudioManager.PlaySound(impactInfoDefault.impactAudioSource, inCollision.contacts[0].point, 0f);
            }
        }
        
    }
}
