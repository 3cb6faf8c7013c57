/*
 * Shows the assigned load button when the local avatar's object enters this trigger; DisableGate
 * hides the button again, and nothing here hides it on exit.
 */
using UnityEngine;

public class InteractiveGate : Interactive
{
    public UI_ButtonLoadInteractive button;

    public InteractiveGate() { }

    void OnTriggerEnter(Collider inCollider)
    {
        if ((inCollider.gameObject ==  Avatar_Local.instance.gameObject) && (button != null))
        {
            CoreSharedUtils.SetActive(button.gameObject, true);
        }
    }

    public void DisableGate()
    {
        CoreSharedUtils.SetActive(button.gameObject, false);
    }
}
