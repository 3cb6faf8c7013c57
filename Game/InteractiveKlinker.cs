/*
 * Trigger callback that tests whether an entering collider's object name contains "peg".
 */
using UnityEngine;

public class InteractiveKlinker : ManagedBehaviour
{
    public InteractiveKlinker() { }

    void OnTriggerEnter(Collider inCollider)
    {
        if ((inCollider != null) && inCollider.gameObject.name.Contains("peg"))
        {
            
        }
    }
}
