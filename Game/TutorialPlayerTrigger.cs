using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Indiscriminate player trigger. Calls an event when player avatar is entering this trigger
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TutorialPlayerTrigger : ManagedBehaviour
{
    public UnityEvent PlayerEntered;
    public bool oneShot = true;

    /// <summary>
    /// Any collider counts, but only the local player's own object fires the event.
    /// </summary>
    private void OnTriggerEnter(Collider inOther)
    {
        if (Avatar_Local.instance != null)
        {
            if (inOther.gameObject == Avatar_Local.instance.gameObject)
            {
                PlayerEntered.Invoke();

                // Disabling the object makes the trigger fire once.
                if (oneShot)
                    gameObject.SetActive(false);
            }
        }
    }
}
